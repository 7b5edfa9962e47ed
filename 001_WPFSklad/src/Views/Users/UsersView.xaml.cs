/*
 * Users view whose code loads XAML and declares the row shape used for its user list.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Extensions.DependencyInjection;
using WPFSklad.Data.Repositories;
using WPFSklad.Models;
using WPFSklad.Services;
using WPFSklad.ViewModels;
using WPFSklad.ViewModels.Users;


namespace WPFSklad.Views.Users;

public partial class UsersView : UserControl
{
    /// <summary>
    /// Display row for one user: the source AppUser plus precomputed initial, status text and
    /// brush, and a CanDelete flag the list can bind to.
    /// </summary>
    public class UserRow
    {
        public AppUser User { get; set; } = null!;
        public string Initial { get; set; } = null!;
        public string StatusText { get; set; } = null!;
        public Brush StatusBrush { get; set; } = null!;
        public bool CanDelete { get; set; }
    }

    public UsersView()
    {
        InitializeComponent();
    }
}
