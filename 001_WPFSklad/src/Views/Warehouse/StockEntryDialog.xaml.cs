/*
 * Code-behind for the stock entry dialog, which only loads its XAML.
 */
using System.Windows;
using WPFSklad.Data.Repositories;
using WPFSklad.Services;

namespace WPFSklad.Views.Warehouse;

public partial class StockEntryDialog : Window
{
    public StockEntryDialog()
    {
        InitializeComponent();
    }
}
