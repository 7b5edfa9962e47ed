/*
 * Records a stock receipt: the user picks an item and a supplier through picker dialogs, enters a
 * lot number, expiry date and pack quantities, and the dialog saves the entry through the stock
 * repository, optionally rendering a goods receipt afterwards. Whenever the item or lot number
 * changes, a stored lot for the same company, item and lot number is looked up; a match copies its
 * price and pack size, locks those two fields and may fill in the supplier. The shared _lotMatched
 * flag keeps a later item pick from overwriting the locked pack size.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using WPFSklad.Data.Repositories;
using WPFSklad.Services;
using WPFSklad.Views.Items;
using WPFSklad.Views.Partners;
using WPFSklad.Views.Reports;
using Microsoft.Extensions.DependencyInjection;

namespace WPFSklad.Views.Warehouse
{
    public partial class StockEntryDialog : Window
    {
        private readonly StockRepository _stock;
        private readonly UserContext _userCtx;
        private readonly ReportServerClient _reports;
        /// <summary>
        /// Null until chosen in a picker or, for the supplier, taken from a matched lot; saving
        /// stops while either is null.
        /// </summary>
        private int? _itemId;
        private int? _supplierId;
        /// <summary>
        /// True while the current item and lot number match a stored lot; set only through
        /// ApplyLotMatched, so the read-only state of the price and pack-size boxes stays in step.
        /// </summary>
        private bool _lotMatched;

        public StockEntryDialog(StockRepository stock, UserContext userCtx, ReportServerClient reports)
        {
            _stock = stock;
            _userCtx = userCtx;
            _reports = reports;
            InitializeComponent();

            Loaded += (_, _) =>
            {
                // Defaults to one pack of one item, giving a total of 1; UpdateTotal is called
                // explicitly so the total reflects them.
                PacksCountBox.Text = "1";
                ItemsPerPackBox.Text = "1";
                UpdateTotal();
            };
        }

        private void PickItem_Click(object sender, RoutedEventArgs e)
        {
            var dlg = App.Current.Services.GetRequiredService<ItemPickerDialog>();
            dlg.Owner = this;
            if (dlg.ShowDialog() == true && dlg.Selected != null)
            {
                _itemId = dlg.Selected.Id;
                ItemNameText.Text = dlg.Selected.Name;
                // A matched lot's pack size takes precedence over the item's default, and a
                // non-positive item pack size leaves the field as it is.
                if (!_lotMatched && dlg.Selected.PackSize > 0)
                    ItemsPerPackBox.Text = dlg.Selected.PackSize.ToString();
                // The lot lookup depends on the item, so each new pick runs it again, which can
                // set or clear the match.
                CheckExistingLot();
            }
        }

        private void PickSupplier_Click(object sender, RoutedEventArgs e)
        {
            var dlg = App.Current.Services.GetRequiredService<PartnerPickerDialog>();
            dlg.Owner = this;
            if (dlg.ShowDialog() == true && dlg.Selected != null)
            {
                _supplierId = dlg.Selected.Id;
                SupplierNameText.Text = dlg.Selected.Name;
            }
        }

        private void LotNumberBox_LostFocus(object sender, RoutedEventArgs e) => CheckExistingLot();

        private void CheckExistingLot()
        {
            // Without an item or a lot number no lookup is possible, so any earlier match is
            // cleared and the fields are unlocked.
            if (_itemId == null || string.IsNullOrWhiteSpace(LotNumberBox.Text)) { ApplyLotMatched(false); return; }
            var lot = _stock.FindLot(_userCtx.CompanyId, _itemId.Value, LotNumberBox.Text.Trim());
            if (lot == null) { ApplyLotMatched(false); return; }

            // Fixed four decimals in invariant culture, e.g. 2.5 shows as "2.5000", which the save
            // path parses back.
            UnitPriceBox.Text = lot.UnitPrice.ToString("F4", CultureInfo.InvariantCulture);
            ItemsPerPackBox.Text = lot.ItemsPerPack.ToString();
            // A supplier the user already chose is kept; the lot's supplier only fills an empty
            // choice.
            if (_supplierId == null)
            {
                _supplierId = lot.SupplierId;
                SupplierNameText.Text = lot.SupplierName;
            }
            ApplyLotMatched(true);
            UpdateTotal();
        }

        private void ApplyLotMatched(bool matched)
        {
            _lotMatched = matched;
            UnitPriceBox.IsReadOnly = matched;
            ItemsPerPackBox.IsReadOnly = matched;
            LotMatchedBox.Visibility = matched ? Visibility.Visible : Visibility.Collapsed;
        }

        private void QtyInputs_Changed(object sender, TextChangedEventArgs e) => UpdateTotal();

        private void UpdateTotal()
        {
            // Empty or unparseable input counts as 0, so the total shows 0 instead of failing;
            // e.g. 3 packs of 12 shows 36.
            int packs = int.TryParse(PacksCountBox.Text, out var p) ? p : 0;
            int per = int.TryParse(ItemsPerPackBox.Text, out var i) ? i : 0;
            TotalQtyText.Text = (packs * per).ToString();
        }

        private void Save_Click(object sender, RoutedEventArgs e) => _ = DoSaveAsync(issueReceipt: false);

        private void SaveAndIssue_Click(object sender, RoutedEventArgs e) => _ = DoSaveAsync(issueReceipt: true);

        private async Task DoSaveAsync(bool issueReceipt)
        {
            if (_itemId == null) { Warn("Изберете артикул."); return; }
            if (_supplierId == null) { Warn("Изберете доставчик."); return; }
            if (string.IsNullOrWhiteSpace(LotNumberBox.Text)) { Warn("Партиден № е задължителен."); return; }
            if (!ExpiryDatePicker.SelectedDate.HasValue) { Warn("Срок на годност е задължителен."); return; }
            if (!int.TryParse(PacksCountBox.Text, out var packs) || packs <= 0 ||
                !int.TryParse(ItemsPerPackBox.Text, out var per) || per <= 0) { Warn("Количествата трябва да са > 0."); return; }

            // An empty price box saves a price of 0; otherwise a comma is turned into a dot before
            // invariant parsing, e.g. "1,25" becomes 1.25.
            decimal unitPrice = 0;
            if (!string.IsNullOrWhiteSpace(UnitPriceBox.Text) &&
                !decimal.TryParse(UnitPriceBox.Text.Replace(',', '.'),
                                  NumberStyles.Any, CultureInfo.InvariantCulture, out unitPrice)) { Warn("Невалидна единична цена."); return; }

            StockEntryResult result;
            try
            {
                result = _stock.AddEntry(_userCtx.CompanyId, _userCtx.UserId, new StockEntryRequest
                {
                    ItemId = _itemId.Value,
                    SupplierId = _supplierId.Value,
                    LotNumber = LotNumberBox.Text.Trim(),
                    UnitPrice = unitPrice,
                    PacksCount = packs,
                    ItemsPerPack = per,
                    ExpiryDate = ExpiryDatePicker.SelectedDate.Value,
                    Notes = string.IsNullOrWhiteSpace(NotesBox.Text) ? null : NotesBox.Text.Trim()
                });
            }
            catch (Exception ex)
            {
                MessageBox.Show("Грешка: " + ex.Message, "Грешка",
                                MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // The entry is already saved here, so the window is disabled against further clicks
            // while the report loads; a report failure only shows a message, and the dialog still
            // closes with true.
            IsEnabled = false;
            if (issueReceipt)
            {
                try
                {
                    var receipt = _stock.GetGoodsReceipt(_userCtx.CompanyId, result.MovementId);
                    if (receipt == null)
                    {
                        MessageBox.Show("Грешка при зареждане на разписката", "Грешка",
                                        MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    else
                    {
                        // The receipt is fetched by the movement id the save returned and turned
                        // into report data, then sent with the template name to the report server,
                        // whose returned address opens in a preview window.
                        var url = await _reports.CreateSessionAsync(
                            "stokova.frx", ReportBuilders.BuildGoodsReceipt(receipt));
                        new ReportPreviewWindow(url, "Стокова разписка " + receipt.DocNo) { Owner = this }
                            .ShowDialog();
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Грешка при визуализация на разписката: " + ex.Message, "Грешка",
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

            DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e) => DialogResult = false;

        private void Warn(string msg) =>
            MessageBox.Show(msg, "Внимание", MessageBoxButton.OK, MessageBoxImage.Warning);
    }
}
