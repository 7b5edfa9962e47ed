/*
 * Dialog for choosing a partner from a grid. When shown modally, Select stores the selected row in
 * Selected and closes with a true result; with no selection the click does nothing.
 */
using System.Windows;
using System.Windows.Controls;
using WPFSklad.Data.Repositories;
using WPFSklad.Models;
using WPFSklad.Services;

namespace WPFSklad.Views.Partners;

public partial class PartnerPickerDialog : Window
{
    public Partner? Selected { get; private set; }

    public PartnerPickerDialog()
    {
        InitializeComponent();
    }

    private void Select_Click(object sender, RoutedEventArgs e)
    {
        if (PartnerGrid.SelectedItem is Partner partner)
        {
            Selected = partner;
            DialogResult = true;
        }
    }
}
