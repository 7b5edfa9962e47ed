/*
 * Modal dialog that saves a partner from PartnerWidget's fields. With Partner null it adds a new
 * record; otherwise it updates the record whose id is Partner.Id. It then closes with a true
 * result. If the widget reports invalid input, a warning is shown and the dialog stays open.
 */
using System.Windows;
using Microsoft.Extensions.DependencyInjection;
using WPFSklad.Data.Repositories;
using WPFSklad.Models;
using WPFSklad.Services;

namespace WPFSklad.Views.Partners;

public partial class PartnerDialog : Window
{
    public Partner? Partner { get; set; }

    public PartnerDialog()
    {
        InitializeComponent();
    }

    private void Save_Click(object sender, RoutedEventArgs e)
    {
        if (PartnerWidget.IsValid())
        {
            var repo = App.Current!.Services.GetRequiredService<PartnerRepository>();
            if (Partner is null)
                repo.Add(PartnerWidget.PartnerName, PartnerWidget.PartnerPhone, PartnerWidget.PartnerAddress);
            else
                repo.Update(Partner.Id, PartnerWidget.PartnerName, PartnerWidget.PartnerPhone, PartnerWidget.PartnerAddress);
            DialogResult = true;
            Close();
        }
        else
        {
            MessageBox.Show("Ime partnera je obavezno.", "Greška", MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }
}
