/*
 * Books an outgoing quantity from one stock lot; the caller sets Lot, Unit and ItemName before
 * showing the dialog. The user names as recipient either a partner, chosen through a picker, or a
 * private person typed in place. Saving checks the quantity against the lot's remaining amount,
 * creates the private-person record first when needed, then records the movement through the stock
 * repository, deleting that new person again if the movement fails. Afterwards a dispatch note can
 * be rendered for the movement.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using WPFSklad.Data.Repositories;
using WPFSklad.Models;
using WPFSklad.Services;
using WPFSklad.Views.Partners;
using WPFSklad.Views.Reports;
using Microsoft.Extensions.DependencyInjection;

namespace WPFSklad.Views.Warehouse
{
    public partial class StockOutDialog : Window
    {
        private readonly StockRepository _stock;
        private readonly PrivatePersonRepository _ppRepo;
        private readonly UserContext _userCtx;
        private readonly ReportServerClient _reports;
        /// <summary>
        /// Set only by the partner picker, and used only when the partner radio button is checked.
        /// </summary>
        private int? _partnerId;

        /// <summary>
        /// Set by the caller before the window loads; the header reads these once, on Loaded.
        /// </summary>
        public MeasureUnit Unit { get; set; }
        public StockLotView Lot { get; set; } = new();
        public string ItemName { get; set; } = "";

        public StockOutDialog(StockRepository stock, PrivatePersonRepository ppRepo, UserContext userCtx, ReportServerClient reports)
        {
            _stock = stock;
            _ppRepo = ppRepo;
            _userCtx = userCtx;
            _reports = reports;
            InitializeComponent();

            // Remaining quantity shows up to three decimals without trailing zeros, e.g. 12.5
            // shows as 12.5 and 3 as 3.
            Loaded += (_, _) =>
                HeaderText.Text = $"{ItemName} — партида {Lot.LotNumber}, налично: {Lot.RemainingQty:0.###} {Unit.ToDisplay()}";
        }

        private void Recipient_Changed(object sender, RoutedEventArgs e)
        {
            // Does nothing while either panel is still null, as it is before InitializeComponent
            // assigns the named elements.
            if (PartnerCard == null || PrivatePanel == null) return;
            bool partner = PartnerRadio?.IsChecked == true;
            PartnerCard.Visibility = partner ? Visibility.Visible : Visibility.Collapsed;
            PrivatePanel.Visibility = partner ? Visibility.Collapsed : Visibility.Visible;
        }

        private void PickPartner_Click(object sender, RoutedEventArgs e)
        {
            var dlg = App.Current.Services.GetRequiredService<PartnerPickerDialog>();
            dlg.Owner = this;
            if (dlg.ShowDialog() == true && dlg.Selected != null)
            {
                _partnerId = dlg.Selected.Id;
                PartnerNameText.Text = dlg.Selected.Name;
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e) => _ = DoSaveAsync(issueNote: false);

        private void SaveAndIssue_Click(object sender, RoutedEventArgs e) => _ = DoSaveAsync(issueNote: true);

        private async Task DoSaveAsync(bool issueNote)
        {
            // Commas become dots before invariant parsing, so "2,5" and "2.5" both give 2.5; zero,
            // negative or unparseable input is refused.
            if (!decimal.TryParse(QtyBox.Text.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out var qty) || qty <= 0)
            { Warn("Количеството трябва да е > 0."); return; }
            // Checked against the lot as passed in; e.g. with 5 remaining, 5 passes and 5.5 is
            // refused.
            if (qty > Lot.RemainingQty) { Warn($"Недостатъчно количество. Налично: {Lot.RemainingQty}"); return; }

            int? partnerId = null, ppId = null;
            RecipientKind kind;
            StockOutResult result;
            try
            {
                if (PartnerRadio.IsChecked == true)
                {
                    // Returning here happens before anything is written, so no cleanup is needed.
                    if (_partnerId == null) { Warn("Изберете контрагент."); return; }
                    partnerId = _partnerId; kind = RecipientKind.Partner;
                }
                else
                {
                    if (string.IsNullOrWhiteSpace(PpNameBox.Text)) { Warn("Името е задължително."); return; }
                    // The person is inserted before the movement because the request carries its
                    // id; ppId stays null if Insert itself throws.
                    ppId = _ppRepo.Insert(new PrivatePerson
                    {
                        CompanyId = _userCtx.CompanyId,
                        FullName = PpNameBox.Text.Trim(),
                        IdentNo = N(PpIdentBox.Text),
                        Phone = N(PpPhoneBox.Text),
                        Address = N(PpAddressBox.Text)
                    });
                    kind = RecipientKind.PrivatePerson;
                }

                result = _stock.AddOut(_userCtx.CompanyId, _userCtx.UserId, new StockOutRequest
                {
                    LotId = Lot.Id,
                    Qty = qty,
                    DocNo = N(DocNoBox.Text),
                    RecipientKind = kind,
                    PartnerId = partnerId,
                    PrivatePersonId = ppId,
                    Notes = N(NotesBox.Text)
                });
            }
            catch (Exception ex)
            {
                MessageBox.Show("Грешка: " + ex.Message, "Грешка",
                                MessageBoxButton.OK, MessageBoxImage.Error);
                // Removes the person inserted above when the movement fails, so a failed save
                // leaves no new person record; if the insert itself failed, ppId is null and
                // nothing is deleted.
                if (ppId != null) _ppRepo.Delete(_userCtx.CompanyId, ppId.Value);
                return;
            }

            // The movement is saved by now, so the window is locked against repeated saves, and it
            // closes with true even when the note cannot be loaded or shown.
            IsEnabled = false;
            if (issueNote)
            {
                try
                {
                    var note = _stock.GetDispatchNote(_userCtx.CompanyId, result.MovementId);
                    if (note == null)
                    {
                        MessageBox.Show("Грешка при зареждане на бележката", "Грешка",
                                        MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    else
                    {
                        var url = await _reports.CreateSessionAsync(
                            "ekspedicionna.frx", ReportBuilders.BuildDispatchNote(note));
                        new ReportPreviewWindow(url, "Експедиционна бележка " + note.DocNo) { Owner = this }
                            .ShowDialog();
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Грешка при визуализация на бележката: " + ex.Message, "Грешка",
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

            DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e) => DialogResult = false;
        /// <summary>
        /// Blank input becomes null and other text is trimmed, for the optional fields.
        /// </summary>
        private static string? N(string s) => string.IsNullOrWhiteSpace(s) ? null : s.Trim();
        private void Warn(string msg) =>
            MessageBox.Show(msg, "Внимание", MessageBoxButton.OK, MessageBoxImage.Warning);
    }
}
