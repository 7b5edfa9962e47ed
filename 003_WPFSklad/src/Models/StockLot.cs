using System;

namespace WPFSklad.Models;

/// <summary>
/// One received batch of an item. The STOCK_LOT table requires RemainingQty ≥ 0 and UnitPrice ≥ 0.
/// </summary>
public class StockLot
{
    public int Id { get; set; }
    public int CompanyId { get; set; }
    public int ItemId { get; set; }
    public int SupplierId { get; set; }
    public string LotNumber { get; set; } = null!;
    public decimal UnitPrice { get; set; }
    /// <summary>Брой опаковки при постъпването (като записан)</summary>
    public int PacksCount { get; set; }
    /// <summary>Единици в опаковка (копие от Item.PackSize)</summary>
    public int ItemsPerPack { get; set; }
    /// <summary>Наличност в единици = sum(входове) - sum(изходи)</summary>
    public decimal RemainingQty { get; set; }
    public DateTime EntryDate { get; set; }
    /// <summary>
    /// Required by the table (NOT NULL).
    /// </summary>
    public DateTime ExpiryDate { get; set; }

    // navigation
    public Item Item { get; set; } = null!;
    public Partner Supplier { get; set; } = null!;
}
