/*
 * Partner list for the current user's company. The grid loads on construction and reloads after
 * Refresh, after an add or edit dialog returns true, and after a delete. Edit, delete and
 * copy-email act on the selected row and do nothing when no row is selected. Deletion asks for
 * confirmation and shows any repository error in a message box rather than letting it escape.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Extensions.DependencyInjection;
using WPFSklad.Models;
using WPFSklad.Services;

namespace WPFSklad.Views.Partners;

public partial class PartnersView : System.Windows.Controls.UserControl
{
    public PartnersView()
    {
        InitializeComponent();
        LoadPartners();
    }

    private void LoadPartners()
    {
        var repo = App.Current!.Services.GetRequiredService<Data.Repositories.PartnerRepository>();
        // GetAll is given the current company id taken from UserContext.
        PartnersGrid.ItemsSource = repo.GetAll(App.Current.Services.GetRequiredService<UserContext>().CompanyId);
    }

    private void Refresh_Click(object sender, RoutedEventArgs e)
    {
        LoadPartners();
    }

    private void CopyEmail_Click(object sender, RoutedEventArgs e)
    {
        if (PartnersGrid.SelectedItem is Partner partner)
        {
            // A null Email copies an empty string, because Clipboard.SetText rejects null; the
            // message box still shows the raw value.
            System.Windows.Clipboard.SetText(partner.Email ?? string.Empty);
            MessageBox.Show($"Email \"{partner.Email}\" je kopiran u clipboard.", "Kopiran",
                MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }

    private void Add_Click(object sender, RoutedEventArgs e)
    {
        var dlg = App.Current!.Services.GetRequiredService<PartnerDialog>();
        dlg.Partner = new Partner { CompanyId = App.Current.Services.GetRequiredService<UserContext>().CompanyId };
        // The grid reloads only when the dialog reports a save.
        if (dlg.ShowDialog() == true)
            LoadPartners();
    }

    private void Edit_Click(object sender, RoutedEventArgs e)
    {
        if (PartnersGrid.SelectedItem is Partner partner)
        {
            var dlg = App.Current!.Services.GetRequiredService<PartnerDialog>();
            // The selected grid object itself is handed to the dialog, which updates the record by
            // its Id.
            dlg.Partner = partner;
            if (dlg.ShowDialog() == true)
                LoadPartners();
        }
    }

    private void Delete_Click(object sender, RoutedEventArgs e)
    {
        if (PartnersGrid.SelectedItem is not Partner partner) return;

        var result = MessageBox.Show(
            $"Brišete partnera zajedno sa svim svojim zapisima.\n\nPartner: {partner.Name}\n\nDa li ste sigurni?",
            "Brisanje partnera",
            MessageBoxButton.YesNo,
            MessageBoxImage.Warning);

        // Any answer other than Yes, including closing the box, cancels the delete.
        if (result != MessageBoxResult.Yes) return;

        try
        {
            var repo = App.Current!.Services.GetRequiredService<Data.Repositories.PartnerRepository>();
            // Both the company id and the partner id go to Delete; any exception it throws is
            // caught below and shown.
            repo.Delete(partner.CompanyId, partner.Id);
            LoadPartners();
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message, "Greška", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
