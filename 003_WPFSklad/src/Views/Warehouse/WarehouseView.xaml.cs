/*
 * Warehouse screen that loads all stock lots from StockLotRepository and groups them by item into
 * ItemNode objects with a summed quantity. The nodes are shown as ItemCard controls, ten per page.
 * _allNodes holds the full grouped list, _filtered the subset whose name matches the keyword box,
 * and _pageIndex the zero-based page within _filtered. Every reload or keyword change returns to
 * the first page. Card buttons carry an item id or goods receipt id in their Uid; the click
 * handlers parse it to find the node or lot, then open an editor or delete it and reload on
 * success.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Extensions.DependencyInjection;
using WPFSklad.Data;
using WPFSklad.Data.Repositories;
using WPFSklad.Models;
using WPFSklad.Services;
using WPFSklad.Views.Partners;

namespace WPFSklad.Views.Warehouse;

public partial class WarehouseView : System.Windows.Controls.UserControl
{
    /// <summary>
    /// Rebuilt in place by ReloadData; FilterList copies from it into _filtered.
    /// </summary>
    private readonly List<ItemNode> _allNodes = [];
    /// <summary>
    /// FilterList always assigns a new list here, never the _allNodes instance itself.
    /// </summary>
    private List<ItemNode> _filtered = [];
    private int _pageIndex;
    /// <summary>
    /// Loaded can fire more than once for the same control, so only the first time loads data;
    /// later times only recompute the button states.
    /// </summary>
    private bool _initialized;

    // ─── View models ───
    public class ItemNode
    {
        public int ItemId { get; set; }
        public string ItemName { get; set; } = string.Empty;
        public string ItemCode { get; set; } = string.Empty;
        public string ManufacturerName { get; set; } = string.Empty;
        public string? ThumbPath { get; set; }
        public MeasureUnit Unit { get; set; } = MeasureUnit.Piece;
        public decimal TotalQty { get; set; }
        public string TotalQtyDisplay { get; set; } = "0";
        public System.Windows.Media.Brush TotalQtyBrush { get; set; } = System.Windows.Media.Brushes.Black;
        public List<LotNode> Lots { get; set; } = [];
    }

    /// <summary>
    /// Flat copy of a StockLotView's display fields, with the source lot kept in Lot for the edit
    /// and delete handlers.
    /// </summary>
    public class LotNode
    {
        public StockLotView Lot { get; set; } = null!;
        public string ItemName { get; set; } = string.Empty;
        public string LotNumber { get; set; } = string.Empty;
        public string SupplierName { get; set; } = string.Empty;
        public MeasureUnit Unit { get; set; } = MeasureUnit.Piece;
        public decimal UnitPrice { get; set; }
        public int PacksCount { get; set; }
        public int ItemsPerPack { get; set; }
        public DateTime EntryDate { get; set; }
        public DateTime? ExpiryDate { get; set; }
        public decimal RemainingQty { get; set; }
        public string RemainingDisplay { get; set; } = "0";
        /// <summary>
        /// True when RemainingQty is above 0, so a fully issued lot has false.
        /// </summary>
        public bool HasStock { get; set; }
    }

    public WarehouseView()
    {
        InitializeComponent();
        Loaded += (_, _) =>
        {
            // The paging buttons stay disabled until UpdateButtonStates sets them from the current
            // page.
            button_minus.IsEnabled = false;
            button_plus.IsEnabled = false;
            if (_initialized) { UpdateButtonStates(); return; }
            _initialized = true;
            ReloadData();
        };
    }

    private void ReloadData()
    {
        try
        {
            var lotRepo = App.Current!.Services.GetRequiredService<StockLotRepository>();
            _allNodes.Clear();
            // Lots are grouped by Item.Id with a linear search per lot, so items appear in the
            // order their first lot comes from GetAll.
            foreach (var lot in lotRepo.GetAll())
            {
                var existing = _allNodes.Find(n => n.ItemId == lot.Item.Id);
                if (existing == null)
                {
                    // Item fields and Unit come from the item's first lot; later lots only add to
                    // the total and to Lots.
                    existing = new ItemNode
                    {
                        ItemId = lot.Item.Id,
                        ItemName = lot.ItemName,
                        ItemCode = lot.Item.ItemCode,
                        ManufacturerName = lot.Item.ManufacturerName,
                        ThumbPath = lot.Item.ThumbPath,
                        Unit = lot.Unit,
                    };
                    _allNodes.Add(existing);
                }

                // Sum of RemainingQty over the item's lots: lots with 5, 0 and 2.5 remaining give
                // 7.5.
                existing.TotalQty += lot.RemainingQty;
                existing.Lots.Add(new LotNode
                {
                    Lot = lot,
                    ItemName = lot.ItemName,
                    LotNumber = lot.LotNumber,
                    SupplierName = lot.SupplierName,
                    Unit = lot.Unit,
                    UnitPrice = lot.UnitPrice,
                    PacksCount = lot.PacksCount,
                    ItemsPerPack = lot.ItemsPerPack,
                    EntryDate = lot.EntryDate,
                    ExpiryDate = lot.ExpiryDate,
                    RemainingQty = lot.RemainingQty,
                    RemainingDisplay = lot.RemainingDisplay,
                    HasStock = lot.RemainingQty > 0,
                });
            }

            foreach (var node in _allNodes)
            {
                // Up to two decimals with invariant culture, so 10 shows "10" and 7.5 shows "7.5".
                // A total of exactly 0 or below is red; above 0 is green.
                node.TotalQtyDisplay = node.TotalQty.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
                node.TotalQtyBrush = node.TotalQty > 0
                    ? System.Windows.Media.Brushes.Green
                    : System.Windows.Media.Brushes.Red;
            }

            // Reapplies the current keyword, so a reload keeps the filter but returns to page one.
            FilterList(KeywordTextBox.Text.ToLower());
        }
        catch (Exception ex)
        {
            MessageBox.Show($"DB greška: {ex.Message}", "Greška", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    private void FilterList(string keyword)
    {
        // An empty or whitespace keyword keeps every node; otherwise ItemName must contain the
        // keyword, ignoring case, so the callers' ToLower does not change the result.
        _filtered = string.IsNullOrWhiteSpace(keyword)
            ? [.. _allNodes]
            : [.. _allNodes.Where(n => n.ItemName.Contains(keyword, StringComparison.OrdinalIgnoreCase))];

        // Resets to the first page because the old index may lie past the end of the new list.
        _pageIndex = 0;
        DisplayCurrentPage();
    }

    private void DisplayCurrentPage()
    {
        ItemsContainer.Children.Clear();
        // Page p covers positions p*10 to p*10+9, so index 2 shows items 20 to 29; past the end,
        // Skip and Take return fewer items or none.
        var display = _filtered.Skip(_pageIndex * 10).Take(10).ToList();

        foreach (var node in display)
        {
            var card = new ItemCard(node);
            ItemsContainer.Children.Add(card);
        }

        // The label shows the page number starting at 1.
        LabelPage.Content = $"{_pageIndex + 1}";
        UpdateButtonStates();
    }

    private void UpdateButtonStates()
    {
        bool hasPrev = _pageIndex > 0;
        // A next page exists while more than (page+1)*10 items remain: with 25 items, pages 0 and
        // 1 have a next and page 2 (items 20 to 24) does not; with exactly 20, page 1 has none.
        bool hasNext = _filtered.Count - (_pageIndex + 1) * 10 > 0;
        button_minus.IsEnabled = hasPrev;
        button_plus.IsEnabled = hasNext;
        SetButtonOpacity(button_minus, hasPrev ? 1.0 : 0.7);
        SetButtonOpacity(button_plus, hasNext ? 1.0 : 0.7);
        // NextPage only gets its opacity changed, not IsEnabled; its click handler repeats the
        // bound check instead.
        SetButtonOpacity(NextPage, hasNext ? 1.0 : 0.7);
        // Refresh is enabled only while the current page shows no cards.
        button_refresh.IsEnabled = ItemsContainer.Children.Count == 0;
        SetButtonOpacity(button_refresh, button_refresh.IsEnabled ? 1.0 : 0.7);
    }

    private static void SetButtonOpacity(System.Windows.Controls.Button btn, double opacity)
    {
        btn.Opacity = opacity;
    }

    // ─── UI events ───

    private void KeywordTextBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        FilterList(KeywordTextBox.Text.ToLower());
    }

    // ─── Akcije na karticama ───

    private void NodeEdit_Click(object sender, RoutedEventArgs e)
    {
        // Uid holds the item id as text; a sender that is not a Button, or a Uid that does not
        // parse, is ignored and the event is left unhandled.
        if (sender is not System.Windows.Controls.Button btn || btn.Uid is not { } s || !int.TryParse(s, out var itemId)) return;
        var node = _allNodes.Find(n => n.ItemId == itemId);
        if (node == null) return;

        var dialog = new ArticleDialog(node);
        if (dialog.ShowDialog() == true)
            ReloadData();
        // Marking the routed click handled stops it bubbling to ancestor handlers; the early
        // returns above skip this.
        e.Handled = true;
    }

    private void NodeDelete_Click(object sender, RoutedEventArgs e)
    {
        if (sender is not System.Windows.Controls.Button btn || btn.Uid is not { } s || !int.TryParse(s, out var itemId)) return;
        var node = _allNodes.Find(n => n.ItemId == itemId);
        if (node == null) return;

        try
        {
            var result = MessageBox.Show(
                $"Brišete artikl \"{node.ItemName}\" ({node.ItemCode}).\nProizvođač: {node.ManufacturerName}\n\nDa li ste sigurni?",
                "Potvrdi brisanje", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result != System.Windows.MessageBoxResult.Yes) return;

            // Deletes the item by id; any exception the repository throws is shown rather than
            // rethrown.
            App.Current!.Services.GetRequiredService<ItemRepository>().Delete(node.ItemId);
            ReloadData();
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message, "Greška", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        e.Handled = true;
    }

    private void LotEdit_Click(object sender, RoutedEventArgs e)
    {
        if (sender is not System.Windows.Controls.Button btn || btn.Uid is not { } s || !int.TryParse(s, out var grId)) return;
        // Here Uid holds the goods receipt id. The owning item node is found first, then the lot
        // within it.
        var node = _allNodes.Find(n => n.Lots.Any(l => l.Lot.GoodsReceiptId == grId));
        if (node == null) return;
        var lot = node.Lots.Find(l => l.Lot.GoodsReceiptId == grId);
        if (lot == null) return;

        // Source.ItemId is set from Item.Id before SetExistingEntry receives Source, so Source
        // carries the item id.
        lot.Lot.Source.ItemId = lot.Lot.Item.Id;

        // Created with new rather than from the container, and EntryWidget is prefilled before
        // ShowDialog.
        var dialog = new StockEntryDialog();
        dialog.EntryWidget.SetExistingEntry(lot.Lot.Item, lot.Lot.Source);
        if (dialog.ShowDialog() == true)
            ReloadData();
        e.Handled = true;
    }

    private void LotDelete_Click(object sender, RoutedEventArgs e)
    {
        if (sender is not System.Windows.Controls.Button btn || btn.Uid is not { } s || !int.TryParse(s, out var grId)) return;

        try
        {
            var result = MessageBox.Show("Brišete cijelu šaržu sa ovog artikla.\n\nDa li ste sigurni?",
                "Potvrdi brisanje", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result != System.Windows.MessageBoxResult.Yes) return;

            var repo = App.Current!.Services.GetRequiredService<StockMovementRepository>();
            // The lot is deleted through the stock movement repository by goods receipt id, after
            // only the confirmation; _allNodes is not consulted first.
            repo.DeleteByGoodsReceipt(grId);
            ReloadData();
        }
        catch (Exception ex)
        {
            MessageBox.Show($"Greška pri brisanju: {ex.Message}", "Greška",
                MessageBoxButton.OK, MessageBoxImage.Error);
        }
        e.Handled = true;
    }

    private void Refresh_Click(object sender, RoutedEventArgs e)
    {
        ReloadData();
    }

    private void ButtonMinus_Click(object sender, RoutedEventArgs e)
    {
        // Moves back only from an index above 0.
        if (_pageIndex > 0) { _pageIndex--; DisplayCurrentPage(); }
    }

    private void ButtonPlus_Click(object sender, RoutedEventArgs e)
    {
        // Same bound as hasNext in UpdateButtonStates, so the index never moves past the last
        // page.
        if (_filtered.Count - (_pageIndex + 1) * 10 > 0) { _pageIndex++; DisplayCurrentPage(); }
    }

    private void ButtonNext_Click(object sender, RoutedEventArgs e)
    {
        // Repeats the plus button's check, so NextPage cannot go past the last page even though it
        // is never disabled.
        if (_filtered.Count - (_pageIndex + 1) * 10 > 0) { _pageIndex++; DisplayCurrentPage(); }
    }
}
