/*
 * Dialog window that receives the user to edit through its AppUser property, which callers set
 * after construction.
 */
using System.Windows;
using WPFSklad.Models;

namespace WPFSklad.Views.Users;

public partial class UserDialog : Window
{
    public AppUser AppUser { get; set; } = null!;

    public UserDialog()
    {
        InitializeComponent();
    }
}
