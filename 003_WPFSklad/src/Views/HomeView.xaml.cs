/*
 * Dashboard control that counts today's outgoing stock movements for the current user's company
 * and shows that number. The count loads when the control is constructed and again on Refresh.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Extensions.DependencyInjection;
using WPFSklad.Data;
using WPFSklad.Data.Repositories;
using WPFSklad.Services;

namespace WPFSklad.Views;

public partial class HomeView : System.Windows.Controls.UserControl
{
    public HomeView()
    {
        InitializeComponent();
        LoadData();
    }

    private void LoadData()
    {
        // Izdavanja danas
        var stock = App.Current!.Services.GetRequiredService<StockRepository>();
        var companyId = App.Current.Services.GetRequiredService<UserContext>().CompanyId;
        // The range runs from midnight today to midnight tomorrow, so a movement at 14:30 today is
        // counted; the company id comes from UserContext.
        var dispatches = stock.GetMovements(companyId, DateTime.Today, DateTime.Today.AddDays(1), Models.StockMovementType.Out, null);
        TxtItemsSold.Text = dispatches.Count.ToString();
    }

    private void Refresh_Click(object sender, RoutedEventArgs e)
    {
        LoadData();
    }
}
