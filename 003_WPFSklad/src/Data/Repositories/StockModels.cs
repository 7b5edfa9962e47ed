/*
 * Plain data classes passed between the stock repository and its callers: a tree node per item
 * carrying its lots, a flat lot row, the input and output of a stock entry, and the output of a
 * stock issue. They hold no logic of their own.
 */
using Dapper;
using WPFSklad.Models;

namespace WPFSklad.Data.Repositories;

/// <summary>
/// Read + write model for the tree panel.
/// Each tree node = one Item; child rows = StockLots.
/// </summary>
public class StockTreeItem
{
    public int ItemId { get; set; }
    public string ItemName { get; set; } = null!;
    public string ItemCode { get; set; } = null!;
    public MeasureUnit Unit { get; set; }
    public string? ManufacturerName { get; set; }
    public string? PhotoPath { get; set; }
    /// <summary>
    /// Sum of RemainingQty over the item's lots for the chosen company, or 0 when it has none.
    /// GetTree loads Lots only when this value is positive.
    /// </summary>
    public decimal TotalQty { get; set; }
    /// <summary>
    /// Starts empty, so an item without stock still has a usable list.
    /// </summary>
    public List<StockLotView> Lots { get; set; } = new();
}

public class StockLotView
{
    public int Id { get; set; }
    public int ItemId { get; set; }
    public int SupplierId { get; set; }
    public string SupplierName { get; set; } = null!;
    public string LotNumber { get; set; } = null!;
    public decimal UnitPrice { get; set; }
    public int PacksCount { get; set; }
    public int ItemsPerPack { get; set; }
    public decimal RemainingQty { get; set; }
    public DateTime EntryDate { get; set; }
    public DateTime ExpiryDate { get; set; }
}

// ---------------------------------------------------------------------------
// Stock entry request/result
// ---------------------------------------------------------------------------

public class StockEntryRequest
{
    public int ItemId { get; set; }
    public int SupplierId { get; set; }
    public string LotNumber { get; set; } = null!;
    public decimal UnitPrice { get; set; }
    public int PacksCount { get; set; }
    public int ItemsPerPack { get; set; }
    public DateTime ExpiryDate { get; set; }
    public string? Notes { get; set; }
}

public class StockEntryResult
{
    /// <summary>
    /// Keys of the lot the entry used or created and of the movement recorded for it.
    /// </summary>
    public int LotId { get; set; }
    public int MovementId { get; set; }
    public string DocNo { get; set; } = null!;
}

// ---------------------------------------------------------------------------
// Stock out result
// ---------------------------------------------------------------------------

public class StockOutResult
{
    public int MovementId { get; set; }
    public string DocNo { get; set; } = null!;
}
