/*
 * Registration form that shows placeholder text over empty password boxes and validates input
 * before calling AuthService.Register. The checks run in order: trimmed username required,
 * password required, both password fields equal. Only then is the service called. A null return
 * means success and closes the dialog with a true result; any other return is shown as the error.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Extensions.DependencyInjection;
using WPFSklad.Services;

namespace WPFSklad.Views;

public partial class RegisterWindow : Window
{
    public RegisterWindow()
    {
        InitializeComponent();
    }

    /// <summary>
    /// PasswordBox.Password cannot be bound, so the placeholder is toggled from the change event.
    /// </summary>
    private void PasswordChanged(object sender, RoutedEventArgs e)
    {
        PlaceholderPassword.Visibility = string.IsNullOrEmpty(TxtPassword.Password)
            ? Visibility.Visible
            : Visibility.Collapsed;
    }

    private void PasswordConfirmChanged(object sender, RoutedEventArgs e)
    {
        PlaceholderPasswordConfirm.Visibility = string.IsNullOrEmpty(TxtPasswordConfirm.Password)
            ? Visibility.Visible
            : Visibility.Collapsed;
    }

    private void BtnRegister_Click(object sender, RoutedEventArgs e)
    {
        // The username is trimmed before it is checked and registered, so "  user1 " registers as
        // "user1"; passwords are used exactly as typed.
        var username = TxtUsername.Text.Trim();
        string? error;

        if (string.IsNullOrWhiteSpace(username))
            error = "Korisničko ime je obavezno.";
        else if (string.IsNullOrEmpty(TxtPassword.Password))
            error = "Šifra je obavezna.";
        else if (TxtPassword.Password != TxtPasswordConfirm.Password)
            error = "Šifre se ne poklapaju.";
        else
        {
            var auth = App.Current!.Services.GetRequiredService<AuthService>();
            error = auth.Register(username, TxtPassword.Password);
            if (error == null)
            {
                DialogResult = true;
                Close();
                return;
            }
        }

        // Reached on any failed check or a non-null Register result; success returns earlier.
        ErrorText.Text = error;
    }
}
