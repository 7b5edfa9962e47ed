/*
 * Code-behind for the registration window, which only loads its XAML.
 */
using System.Windows;
using WPFSklad.ViewModels;

namespace WPFSklad.Views;

public partial class RegisterWindow : Window
{
    public RegisterWindow()
    {
        InitializeComponent();
    }
}
