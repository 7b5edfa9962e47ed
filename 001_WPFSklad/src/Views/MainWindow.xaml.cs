/*
 * Code-behind for the main window, which only loads its XAML.
 */
using System.Windows;
using WPFSklad.ViewModels;

namespace WPFSklad.Views;

public partial class MainWindow : Window
{
    public MainWindow()
    {
        InitializeComponent();
    }
}
