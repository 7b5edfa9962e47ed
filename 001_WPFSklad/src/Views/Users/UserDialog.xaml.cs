/*
 * User edit dialog; its code only loads XAML and exposes AppUser.
 */
using System.Windows;
using WPFSklad.Data.Repositories;
using WPFSklad.Models;

namespace WPFSklad.Views.Users;

public partial class UserDialog : Window
{
    /// <summary>
    /// The edited user is passed in and read back here; it may be null.
    /// </summary>
    public AppUser? AppUser { get; set; }

    public UserDialog()
    {
        InitializeComponent();
    }
}
