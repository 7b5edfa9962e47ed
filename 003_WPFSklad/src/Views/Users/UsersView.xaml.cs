/*
 * User list that wraps each AppUser from UserRepository in a UserRow holding display data: first
 * initial, a status for the logged-in user, a status brush and a delete flag. Editing opens
 * UserDialog and reloads on a true result. Deleting blocks the system admin, blocks non-admins
 * from deleting themselves, and asks for confirmation before deleting. If the deleted user was the
 * one logged in, the session is logged out and the login window returns; otherwise the list
 * reloads.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Extensions.DependencyInjection;
using WPFSklad.Models;
using WPFSklad.Services;

namespace WPFSklad.Views.Users;

public partial class UsersView : System.Windows.Controls.UserControl
{
    /// <summary>
    /// Per-row display values computed in LoadData for the grid.
    /// </summary>
    public class UserRow
    {
        public AppUser User { get; set; } = null!;
        public string Initial { get; set; } = string.Empty;
        public string StatusText { get; set; } = string.Empty;
        public Brush StatusBrush { get; set; } = null!;
        public bool CanDelete { get; set; }
    }

    public UsersView()
    {
        InitializeComponent();
        LoadData();
    }

    private void LoadData()
    {
        var auth = App.Current!.Services.GetRequiredService<AuthService>();
        var repo = App.Current!.Services.GetRequiredService<Data.Repositories.UserRepository>();
        var users = repo.GetAll();

        var rows = users.Select(u => new UserRow
        {
            User = u,
            Initial = u.FirstName.Length > 0 ? u.FirstName[..1].ToUpperInvariant() : "?",
            StatusText = u.Id == auth.UserId ? "Trenutno prijavljen" : string.Empty,
            StatusBrush = u.Id == auth.UserId ? Brushes.ForestGreen : Brushes.Gray,
            CanDelete = u.Id != auth.UserId || auth.IsAdmin,
        }).ToList();

        UsersGrid.ItemsSource = rows;
    }

    private void BtnEdit_Click(object sender, RoutedEventArgs e)
    {
        if (UsersGrid.SelectedItem is UserRow row)
        {
            var dialog = new UserDialog { AppUser = row.User };
            if (dialog.ShowDialog() == true)
            {
                LoadData();
            }
        }
    }

    private void BtnDelete_Click(object sender, RoutedEventArgs e)
    {
        if (UsersGrid.SelectedItem is not UserRow row) return;

        if (row.User.IsSystemAdmin)
        {
            MessageBox.Show("Sistemski admin se ne može obrisati.", "Zabranjeno",
                MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        var auth = App.Current!.Services.GetRequiredService<AuthService>();

        if (row.User.Id == auth.UserId && !auth.IsAdmin)
        {
            MessageBox.Show("Ne možete obrisati sebe.", "Zabranjeno",
                MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        // Captured before the delete so the session can be ended if the account just removed was
        // the logged-in one.
        var isLoggedIn = row.User.Id == auth.UserId;

        var result = MessageBox.Show(
            $"Brišete korisnika \"{row.User.Username}\".\n\nDa li ste sigurni?",
            "Potvrdi brisanje",
            MessageBoxButton.YesNo,
            MessageBoxImage.Warning);

        if (result != System.Windows.MessageBoxResult.Yes) return;

        var repo = App.Current!.Services.GetRequiredService<Data.Repositories.UserRepository>();
        repo.Delete(row.User.Id);

        // Deleting oneself, which only an admin gets this far with, ends the session because the
        // current account no longer exists.
        if (isLoggedIn)
        {
            auth.Logout();
            App.Current.ShowLoginAfterLogout();
        }
        else
        {
            LoadData();
        }
    }
}
