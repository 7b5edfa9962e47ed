/*
 * Lists the current company's users in a grid, wrapping each in a UserRow with display-only
 * fields, and reloads after any dialog or delete succeeds. Add and edit both resolve a UserDialog
 * from the service provider. Edit hands the dialog a copy of the row's user, so a failed or
 * cancelled save leaves the listed object untouched. Deleting the signed-in user is blocked both
 * by the row's CanDelete and by a check in the handler.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Extensions.DependencyInjection;
using WPFSklad.Data.Repositories;
using WPFSklad.Models;
using WPFSklad.Services;

namespace WPFSklad.Views.Users;

public partial class UsersView : UserControl
{
    private readonly UserRepository _repo;
    private readonly UserContext _userCtx;

    public UsersView(UserRepository repo, UserContext userCtx)
    {
        _repo = repo;
        _userCtx = userCtx;
        InitializeComponent();
        Loaded += (_, _) => Reload();
    }

    private void Reload()
    {
        var data = _repo.GetByCompany(_userCtx.CompanyId);
        // Initial falls back to "?" for an empty username, e.g. "admin" gives "A". StatusBrush
        // uses one colour for active users and another for inactive ones.
        Grid.ItemsSource = data.Select(u => new UserRow
        {
            User = u,
            Initial = u.Username.Length > 0 ? u.Username[0].ToString().ToUpper() : "?",
            StatusText = u.IsActive ? "Активен" : "Неактивен",
            StatusBrush = new System.Windows.Media.SolidColorBrush(
                (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(u.IsActive ? "#059669" : "#94A3B8")!),
            CanDelete = u.Id != _userCtx.UserId
        }).ToList();
    }

    private void Add_Click(object sender, RoutedEventArgs e)
    {
        var dlg = App.Current.Services.GetRequiredService<UserDialog>();
        dlg.Owner = Window.GetWindow(this);
        dlg.AppUser = new AppUser { CompanyId = _userCtx.CompanyId, IsActive = true };
        if (dlg.ShowDialog() == true) Reload();
    }

    private void Edit_Click(object sender, RoutedEventArgs e)
    {
        if (sender is FrameworkElement fe && fe.Tag is AppUser u) Edit(u);
    }

    private void Grid_DoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        if (Grid.SelectedItem is UserRow r) Edit(r.User);
    }

    private void Edit(AppUser u)
    {
        var dlg = App.Current.Services.GetRequiredService<UserDialog>();
        dlg.Owner = Window.GetWindow(this);
        // The dialog writes fields back before the repository call, which may throw. Passing a
        // copy keeps the grid's object unchanged unless Reload runs.
        dlg.AppUser = CloneOf(u);
        if (dlg.ShowDialog() == true) Reload();
    }

    private void Delete_Click(object sender, RoutedEventArgs e)
    {
        if (sender is not FrameworkElement fe || fe.Tag is not AppUser u) return;
        // Repeats the row's CanDelete rule here, so deleting the signed-in user is refused even if
        // this handler is reached.
        if (u.Id == _userCtx.UserId) { MessageBox.Show("Не може да изтриете себе си.", "Внимание", MessageBoxButton.OK, MessageBoxImage.Warning); return; }
        if (MessageBox.Show($"Изтриване на „{u.Username}“?", "Потвърждение", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes) return;
        try { _repo.Delete(_userCtx.CompanyId, u.Id); Reload(); }
        catch (Exception ex) { MessageBox.Show($"Грешка: {ex.Message}", "Грешка", MessageBoxButton.OK, MessageBoxImage.Error); }
    }

    private static AppUser CloneOf(AppUser u) => new()
    {
        Id = u.Id, CompanyId = u.CompanyId, Username = u.Username, PasswordHash = u.PasswordHash,
        FullName = u.FullName, Email = u.Email, IsActive = u.IsActive, CreatedAt = u.CreatedAt
    };

    /// <summary>
    /// Grid row wrapper holding the AppUser plus precomputed text, brush and delete permission for
    /// binding.
    /// </summary>
    public class UserRow
    {
        public AppUser User { get; set; } = new();
        public string Initial { get; set; } = "";
        public string StatusText { get; set; } = "";
        public System.Windows.Media.Brush StatusBrush { get; set; } = System.Windows.Media.Brushes.Gray;
        public bool CanDelete { get; set; }
    }
}
