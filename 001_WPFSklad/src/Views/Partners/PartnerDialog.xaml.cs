/*
 * Partner edit dialog; its code only loads XAML and exposes Partner.
 */
using System.Windows;
using WPFSklad.Data.Repositories;
using WPFSklad.Models;

namespace WPFSklad.Views.Partners;

public partial class PartnerDialog : Window
{
    /// <summary>
    /// Callers set or read the edited partner here; it may be null.
    /// </summary>
    public Partner? Partner { get; set; }

    public PartnerDialog()
    {
        InitializeComponent();
    }
}
