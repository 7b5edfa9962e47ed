/*
 * Collects a new user's login and company details, validates them, then registers both through the
 * auth service and signs the result into the shared user context before closing with a true dialog
 * result. Any failure keeps the window open and shows a message in the error box.
 */
using System;
using System.Windows;
using WPFSklad.Services;

namespace WPFSklad.Views
{
    public partial class RegisterWindow : Window
    {
        private readonly AuthService _auth;
        private readonly UserContext _userCtx;

        public RegisterWindow(AuthService auth, UserContext userCtx)
        {
            _auth = auth;
            _userCtx = userCtx;
            InitializeComponent();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e) => DialogResult = false;

        private void Register_Click(object sender, RoutedEventArgs e)
        {
            // Hides any message left from an earlier attempt, so only the current result is shown.
            ErrorBox.Visibility = Visibility.Collapsed;

            var username = UsernameBox.Text?.Trim() ?? "";
            var pwd = PasswordBox.Password;
            var pwd2 = PasswordConfirmBox.Password;
            var companyName = CompanyNameBox.Text?.Trim() ?? "";

            if (string.IsNullOrWhiteSpace(username) || string.IsNullOrWhiteSpace(pwd) ||
                string.IsNullOrWhiteSpace(companyName))
            {
                ShowError("Потребител, парола и име на компанията са задължителни.");
                return;
            }
            // Checks stop at the first failure, so a short password is reported even when the
            // confirmation also differs; e.g. "abc" fails here before the match check.
            if (pwd.Length < 4) { ShowError("Паролата трябва да е поне 4 символа."); return; }
            if (pwd != pwd2) { ShowError("Паролите не съвпадат."); return; }
            // Checking for an existing username first lets a taken name be reported without
            // calling Register.
            if (_auth.UsernameExists(username)) { ShowError("Този потребител вече съществува."); return; }

            try
            {
                var data = new RegistrationData
                {
                    Username = username, Password = pwd,
                    FullName = N(FullNameBox.Text), UserEmail = N(UserEmailBox.Text),
                    CompanyName = companyName,
                    Code = N(CodeBox.Text), Eik = N(EikBox.Text), VatNo = N(VatNoBox.Text),
                    Mol = N(MolBox.Text), Country = N(CountryBox.Text), City = N(CityBox.Text),
                    PostCode = N(PostCodeBox.Text), Address = N(AddressBox.Text),
                    Phone = N(PhoneBox.Text), CompanyEmail = N(CompanyEmailBox.Text),
                    Web = N(WebBox.Text), Bank = N(BankBox.Text), Iban = N(IbanBox.Text), Bic = N(BicBox.Text)
                };

                // Sign-in happens only after Register returns; if either call throws, the
                // exception text is shown and the dialog result stays unset, so the window remains
                // open.
                var (user, company) = _auth.Register(data);
                _userCtx.SignIn(user, company);
                DialogResult = true;
            }
            catch (Exception ex)
            {
                ShowError("Грешка: " + ex.Message);
            }
        }

        /// <summary>
        /// Turns blank or whitespace-only input into null and trims the rest, e.g. "  Sofia "
        /// becomes "Sofia" and "   " becomes null.
        /// </summary>
        private static string? N(string s) => string.IsNullOrWhiteSpace(s) ? null : s.Trim();

        private void ShowError(string message)
        {
            ErrorText.Text = message;
            ErrorBox.Visibility = Visibility.Visible;
        }
    }
}
