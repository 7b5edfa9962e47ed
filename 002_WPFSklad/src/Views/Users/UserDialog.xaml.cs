/*
 * Modal editor for one AppUser. The caller sets AppUser before showing the dialog. On Loaded, Bind
 * fills the fields and treats the user as new when Id is zero. Save validates the input, copies
 * the fields back and inserts or updates through the repository. It closes with a true result only
 * when that call succeeds.
 */
using System.Windows;
using System.Windows.Controls;
using WPFSklad.Data.Repositories;
using WPFSklad.Models;

namespace WPFSklad.Views.Users;

public partial class UserDialog : Window
{
    private readonly UserRepository _repo;
    private bool _isNew;
    public AppUser AppUser { get; set; } = new();

    public UserDialog(UserRepository repo)
    {
        _repo = repo;
        InitializeComponent();
        Loaded += (_, _) => Bind();
    }

    private void Bind()
    {
        // An Id of 0 marks a user not yet stored; this flag picks the title, the password hint and
        // whether saving inserts or updates.
        _isNew = AppUser.Id == 0;
        Title = _isNew ? "Нов потребител" : "Редактиране на потребител";
        UsernameBox.Text = AppUser.Username;
        EmailBox.Text = AppUser.Email;
        FullNameBox.Text = AppUser.FullName;
        IsActiveChk.IsChecked = AppUser.IsActive;
        PasswordHint.Text = _isNew
            ? "Паролата е задължителна за нов потребител."
            : "Оставете празно, ако не искате да сменяте паролата.";
    }

    private void Save_Click(object sender, RoutedEventArgs e)
    {
        if (string.IsNullOrWhiteSpace(UsernameBox.Text)) { Warn("Потребителят е задължителен."); return; }
        if (_isNew && string.IsNullOrEmpty(PasswordBox.Password)) { Warn("Паролата е задължителна за нов потребител."); return; }
        // The duplicate-name check runs before anything is written; a new user passes null, an
        // existing one passes its own Id.
        if (_repo.UsernameExists(UsernameBox.Text.Trim(), _isNew ? null : AppUser.Id)) { Warn("Този потребител вече съществува."); return; }

        try
        {
            AppUser.Username = UsernameBox.Text.Trim();
            AppUser.Email = N(EmailBox.Text);
            AppUser.FullName = N(FullNameBox.Text);
            AppUser.IsActive = IsActiveChk.IsChecked == true;

            // An insert stores the Id the repository returns; on edit an empty password box is
            // sent as null.
            if (_isNew)
                AppUser.Id = _repo.Insert(AppUser, PasswordBox.Password);
            else
                _repo.Update(AppUser, string.IsNullOrEmpty(PasswordBox.Password) ? null : PasswordBox.Password);

            DialogResult = true;
        }
        catch (Exception ex) { MessageBox.Show($"Грешка: {ex.Message}", "Грешка", MessageBoxButton.OK, MessageBoxImage.Error); }
    }

    private void Cancel_Click(object sender, RoutedEventArgs e) => DialogResult = false;
    /// <summary>
    /// Blank or whitespace-only text becomes null, otherwise it is trimmed, e.g. "  x " gives "x".
    /// </summary>
    private static string? N(string s) => string.IsNullOrWhiteSpace(s) ? null : s.Trim();
    private void Warn(string msg) => MessageBox.Show(msg, "Внимание", MessageBoxButton.OK, MessageBoxImage.Warning);
}
