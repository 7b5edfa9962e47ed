/*
 * Login window that checks the entered username and password through AuthService. On success it
 * asks App to open the main window and then closes itself; on failure it shows a red message.
 * Registration opens RegisterWindow as a modal child, and a successful registration clears the
 * password box and shows a green message.
 */
using System.Windows;
using Microsoft.Extensions.DependencyInjection;
using WPFSklad.Services;
using WPFSklad.Views;

namespace WPFSklad.Views;

public partial class LoginWindow : Window
{
    public LoginWindow()
    {
        InitializeComponent();
        // The watermark is set on Loaded, after the XAML elements exist, and shows the database
        // connection string.
        Loaded += (_, _) => LoginWatermark.Text = string.Join("  ", "SQLite", Data.AppDbContext.ConnectionString);
    }

    private void BtnLogin_Click(object sender, RoutedEventArgs e)
    {
        CheckLogin();
    }

    private void BtnRegister_Click(object sender, RoutedEventArgs e)
    {
        var w = App.Current!.Services.GetRequiredService<RegisterWindow>();
        w.Owner = this;
        if (w.ShowDialog() == true)
        {
            // Only the password is cleared, so the username field keeps its text for the next
            // login attempt.
            TxtPassword.Password = string.Empty;
            StatusText.Text = "Registracija uspješna. Sada se možete prijaviti.";
            StatusText.Foreground = System.Windows.Media.Brushes.Green;
            TxtUsername.Focus();
        }
    }

    private void CheckLogin()
    {
        var auth = App.Current!.Services.GetRequiredService<AuthService>();
        if (auth.Login(TxtUsername.Text, TxtPassword.Password))
        {
            // The main window is opened and made MainWindow before this window closes.
            App.Current.ShowMainAfterLogin();
            Close();
        }
        else
        {
            StatusText.Text = "Neispravno korisničko ime ili šifra.";
            StatusText.Foreground = System.Windows.Media.Brushes.Red;
        }
    }
}
