/*
 * Shows the company's stock as a tree of items, each with its lots, built from
 * StockRepository.GetTree. The tree is refreshed whenever the search text, search field or zero
 * option changes, or after a dialog or delete succeeds. Reload maps each tree entry to an ItemNode
 * with display strings and a quantity brush. It maps each lot to a LotNode carrying the source lot
 * plus its item's name and unit. Buttons find their target through the Tag of the clicked element,
 * and dialogs are resolved from the application's service provider.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Extensions.DependencyInjection;
using WPFSklad.Data.Repositories;
using WPFSklad.Models;
using WPFSklad.Services;

namespace WPFSklad.Views.Warehouse;

public partial class WarehouseView : UserControl
{
    private readonly StockRepository _stock;
    private readonly UserContext _userCtx;
    private readonly FileService _files;
    /// <summary>
    /// Search field tag chosen in FieldCombo; "ALL" is passed to GetTree as null, and any other tag
    /// is passed as is.
    /// </summary>
    private string _field = "ALL";
    private bool _includeZero;

    public WarehouseView(StockRepository stock, UserContext userCtx, FileService files)
    {
        _stock = stock;
        _userCtx = userCtx;
        _files = files;
        InitializeComponent();
        Loaded += (_, _) => Reload();
    }

    private void Reload()
    {
        // Search_Changed and Field_Changed can fire while the XAML is still loading, before the
        // named elements exist, so Reload exits until all of them are set.
        if (Tree == null || SearchBox == null || EmptyState == null || TreeScroll == null) return;

        var tree = _stock.GetTree(_userCtx.CompanyId, SearchBox.Text,
            _field == "ALL" ? null : _field, _includeZero);

        // An empty item code or manufacturer shows a dash. Quantities format with up to three
        // decimals followed by the unit's ToDisplay text, e.g. 12.5 gives "12.5", 3.000 gives "3"
        // and 1.23456 gives "1.235".
        var nodes = tree.Select(t => new ItemNode
        {
            ItemId = t.ItemId,
            ItemName = t.ItemName,
            ItemCode = string.IsNullOrEmpty(t.ItemCode) ? "—" : t.ItemCode,
            ManufacturerName = string.IsNullOrEmpty(t.ManufacturerName) ? "—" : t.ManufacturerName,
            ThumbPath = _files.ToThumbAbsolutePath(t.PhotoPath),
            Unit = t.Unit,
            TotalQty = t.TotalQty,
            TotalQtyDisplay = $"{t.TotalQty:0.###} {t.Unit.ToDisplay()}",
            TotalQtyBrush = t.TotalQty > 0
                ? new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#059669")!)
                : new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#94A3B8")!),
            Lots = t.Lots.Select(l => new LotNode
            {
                Lot = l,
                LotNumber = l.LotNumber,
                SupplierName = l.SupplierName,
                UnitPrice = l.UnitPrice,
                PacksCount = l.PacksCount,
                ItemsPerPack = l.ItemsPerPack,
                EntryDate = l.EntryDate,
                ExpiryDate = l.ExpiryDate,
                RemainingQty = l.RemainingQty,
                RemainingDisplay = $"{l.RemainingQty:0.###} {t.Unit.ToDisplay()}",
                HasStock = l.RemainingQty > 0,
                ItemName = t.ItemName,
                Unit = t.Unit
            }).ToList()
        }).ToList();

        Tree.ItemsSource = nodes;
        // Exactly one of the empty-state panel and the tree scroller is visible, chosen by whether
        // any item came back.
        EmptyState.Visibility = nodes.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        TreeScroll.Visibility = nodes.Count == 0 ? Visibility.Collapsed : Visibility.Visible;
    }

    private void Search_Changed(object sender, TextChangedEventArgs e) => Reload();

    private void Field_Changed(object sender, SelectionChangedEventArgs e)
    {
        // Only a ComboBoxItem with a string Tag changes the field; other selections leave the
        // filter and tree unchanged.
        if (FieldCombo.SelectedItem is ComboBoxItem item && item.Tag is string tag)
        {
            _field = tag;
            Reload();
        }
    }

    /// <summary>
    /// IsChecked is nullable; only a checked box sets the flag, and null counts as unchecked.
    /// </summary>
    private void IncludeZero_Click(object sender, RoutedEventArgs e) { _includeZero = IncludeZeroChk.IsChecked == true; Reload(); }

    private void AddEntry_Click(object sender, RoutedEventArgs e)
    {
        var dlg = App.Current.Services.GetRequiredService<StockEntryDialog>();
        dlg.Owner = Window.GetWindow(this);
        if (dlg.ShowDialog() == true) Reload();
    }

    /// <summary>
    /// A new Item with only the company set goes through the same dialog path as editing.
    /// </summary>
    private void NewItem_Click(object sender, RoutedEventArgs e) => EditItem(new Item { CompanyId = _userCtx.CompanyId });

    private void NodeEdit_Click(object sender, RoutedEventArgs e)
    {
        if (sender is not FrameworkElement fe || fe.Tag is not ItemNode node) return;
        // The item is loaded again from ItemRepository by company and id rather than built from
        // the node; if none is found, no dialog opens.
        var item = App.Current!.Services.GetRequiredService<ItemRepository>().GetById(_userCtx.CompanyId, node.ItemId);
        if (item != null) EditItem(item);
    }

    private void EditItem(Item item)
    {
        var dlg = App.Current!.Services.GetRequiredService<Items.ItemDialog>();
        dlg.Owner = Window.GetWindow(this);
        dlg.Item = item;
        if (dlg.ShowDialog() == true) Reload();
    }

    private void NodeDelete_Click(object sender, RoutedEventArgs e)
    {
        if (sender is not FrameworkElement fe || fe.Tag is not ItemNode node) return;
        try
        {
            var result = MessageBox.Show(
                $"Изтривате артикул \"{node.ItemName}\" ({node.ItemCode}).\nПроизводител: {node.ManufacturerName}\n\nСигурни ли сте?",
                "Потвърждение за изтриване", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result != MessageBoxResult.Yes) return;

            // Runs only after a Yes; any exception is shown with its message, and the tree is not
            // reloaded.
            App.Current!.Services.GetRequiredService<ItemRepository>().Delete(_userCtx.CompanyId, node.ItemId);
            Reload();
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message, "Грешка", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    private void Out_Click(object sender, RoutedEventArgs e)
    {
        if (sender is not FrameworkElement fe || fe.Tag is not LotNode node) return;
        var dlg = App.Current.Services.GetRequiredService<StockOutDialog>();
        dlg.Owner = Window.GetWindow(this);
        // StockOutDialog gets the original lot along with the item name and unit that Reload
        // copied onto the node.
        dlg.Lot = node.Lot;
        dlg.ItemName = node.ItemName;
        dlg.Unit = node.Unit;
        if (dlg.ShowDialog() == true) Reload();
    }

    private void LotDelete_Click(object sender, RoutedEventArgs e)
    {
        if (sender is not FrameworkElement fe || fe.Tag is not LotNode node) return;
        try
        {
            var result = MessageBox.Show("Изтривате цялата партида на този артикул.\n\nСигурни ли сте?",
                "Потвърждение за изтриване", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result != MessageBoxResult.Yes) return;

            // Deletes by the lot's Id within the current company after confirmation; on failure
            // the tree is left as it was.
            _stock.DeleteLot(_userCtx.CompanyId, node.Lot.Id);
            Reload();
        }
        catch (Exception ex)
        {
            MessageBox.Show($"Грешка при изтриване: {ex.Message}", "Грешка", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    /// <summary>
    /// Item-level tree node whose binding fields are precomputed in Reload, with Lots as its child
    /// nodes.
    /// </summary>
    public class ItemNode
    {
        public int ItemId { get; set; }
        public string ItemName { get; set; } = "";
        public string ItemCode { get; set; } = "";
        public string ManufacturerName { get; set; } = "";
        public string ThumbPath { get; set; } = "";
        public MeasureUnit Unit { get; set; }
        public decimal TotalQty { get; set; }
        public string TotalQtyDisplay { get; set; } = "";
        public System.Windows.Media.Brush TotalQtyBrush { get; set; } = System.Windows.Media.Brushes.Gray;
        public List<LotNode> Lots { get; set; } = new();
    }

    /// <summary>
    /// Lot-level tree node; HasStock is true only for a remaining quantity above zero.
    /// </summary>
    public class LotNode
    {
        public StockLotView Lot { get; set; } = new();
        public string LotNumber { get; set; } = "";
        public string SupplierName { get; set; } = "";
        public decimal UnitPrice { get; set; }
        public int PacksCount { get; set; }
        public int ItemsPerPack { get; set; }
        public DateTime EntryDate { get; set; }
        public DateTime? ExpiryDate { get; set; }
        public decimal RemainingQty { get; set; }
        public string RemainingDisplay { get; set; } = "";
        public bool HasStock { get; set; }
        public string ItemName { get; set; } = "";
        public MeasureUnit Unit { get; set; }
    }
}
