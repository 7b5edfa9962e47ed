/*
 * Code-behind for the login window, which only loads its XAML.
 */
using System.Windows;
using WPFSklad.ViewModels;

namespace WPFSklad.Views;

public partial class LoginWindow : Window
{
    public LoginWindow()
    {
        InitializeComponent();
    }
}
