/*
 * Edits one Partner in a modal window. The caller can assign Partner before showing the dialog,
 * and Bind copies its values into the text boxes once the window has loaded. Save_Click copies the
 * boxes back, turning blank optional fields into null, then inserts or updates through the
 * repository. An Id of 0 marks a new record and decides both the window title and Insert versus
 * Update. The dialog closes with true only after the repository call returns; any exception keeps
 * it open and shows the message.
 */
using System.Windows;
using System.Windows.Controls;
using WPFSklad.Data.Repositories;
using WPFSklad.Models;

namespace WPFSklad.Views.Partners;

public partial class PartnerDialog : Window
{
    /// <summary>
    /// Starts as a fresh instance with Id 0, so a dialog opened without an assigned Partner creates
    /// a new record.
    /// </summary>
    public Partner Partner { get; set; } = new();
    private readonly PartnerRepository _repo;

    public PartnerDialog(PartnerRepository repo)
    {
        _repo = repo;
        InitializeComponent();
        // Binding waits for Loaded, so a Partner assigned after construction but before ShowDialog
        // is the one displayed.
        Loaded += (_, _) => Bind();
    }

    private void Bind()
    {
        Title = Partner.Id == 0 ? "Нов контрагент" : "Редактиране на контрагент";
        NameBox.Text = Partner.Name;
        CodeBox.Text = Partner.Code;
        EikBox.Text = Partner.Eik;
        VatNoBox.Text = Partner.VatNo;
        MolBox.Text = Partner.Mol;
        CountryBox.Text = Partner.Country;
        CityBox.Text = Partner.City;
        PostCodeBox.Text = Partner.PostCode;
        AddressBox.Text = Partner.Address;
        PhoneBox.Text = Partner.Phone;
        EmailBox.Text = Partner.Email;
        WebBox.Text = Partner.Web;
        BankBox.Text = Partner.Bank;
        IbanBox.Text = Partner.Iban;
        BicBox.Text = Partner.Bic;
        ContactNameBox.Text = Partner.ContactName;
        ContactPositionBox.Text = Partner.ContactPosition;
        ContactPhoneBox.Text = Partner.ContactPhone;
        ContactMobileBox.Text = Partner.ContactMobile;
        ContactEmailBox.Text = Partner.ContactEmail;
        ContactNotesBox.Text = Partner.ContactNotes;
    }

    /// <summary>
    /// Normalizes optional text. Null or whitespace-only input gives null, and anything else is
    /// trimmed: "  abc " becomes "abc" and "   " becomes null. This way empty optional fields are
    /// stored as null rather than as blanks.
    /// </summary>
    private static string? N(string? s) => string.IsNullOrWhiteSpace(s) ? null : s.Trim();

    private void Save_Click(object sender, RoutedEventArgs e)
    {
        // Name is the only required field. The check runs before any property of Partner is
        // touched, so a rejected save leaves the object as it was.
        if (string.IsNullOrWhiteSpace(NameBox.Text))
        {
            MessageBox.Show("Името е задължително.", "Внимание", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        try
        {
            Partner.Name = NameBox.Text.Trim();
            Partner.Code = N(CodeBox.Text);
            Partner.Eik = N(EikBox.Text);
            Partner.VatNo = N(VatNoBox.Text);
            Partner.Mol = N(MolBox.Text);
            Partner.Country = N(CountryBox.Text);
            Partner.City = N(CityBox.Text);
            Partner.PostCode = N(PostCodeBox.Text);
            Partner.Address = N(AddressBox.Text);
            Partner.Phone = N(PhoneBox.Text);
            Partner.Email = N(EmailBox.Text);
            Partner.Web = N(WebBox.Text);
            Partner.Bank = N(BankBox.Text);
            Partner.Iban = N(IbanBox.Text);
            Partner.Bic = N(BicBox.Text);
            Partner.ContactName = N(ContactNameBox.Text);
            Partner.ContactPosition = N(ContactPositionBox.Text);
            Partner.ContactPhone = N(ContactPhoneBox.Text);
            Partner.ContactMobile = N(ContactMobileBox.Text);
            Partner.ContactEmail = N(ContactEmailBox.Text);
            Partner.ContactNotes = N(ContactNotesBox.Text);

            // Insert returns the new key, which is written back so the caller sees the saved
            // record's Id.
            if (Partner.Id == 0) Partner.Id = _repo.Insert(Partner);
            else _repo.Update(Partner);

            // Setting DialogResult closes the ShowDialog window and returns true to the caller.
            DialogResult = true;
        }
        catch (Exception ex)
        {
            // The window stays open for a retry, and Partner keeps the edited values assigned
            // above.
            MessageBox.Show("Грешка: " + ex.Message, "Грешка", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    private void Cancel_Click(object sender, RoutedEventArgs e) => DialogResult = false;
}
