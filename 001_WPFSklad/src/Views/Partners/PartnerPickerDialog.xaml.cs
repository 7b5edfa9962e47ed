/*
 * Partner picker window whose code loads XAML and exposes the chosen partner.
 */
using System.Windows;
using Microsoft.Extensions.DependencyInjection;
using WPFSklad.Data.Repositories;
using WPFSklad.Models;
using WPFSklad.ViewModels;
using WPFSklad.ViewModels.Partners;

namespace WPFSklad.Views.Partners;

public partial class PartnerPickerDialog : Window
{
    /// <summary>
    /// Only the dialog sets this; null means no partner was chosen.
    /// </summary>
    public Partner? Selected { get; private set; }

    public PartnerPickerDialog()
    {
        InitializeComponent();
    }
}
