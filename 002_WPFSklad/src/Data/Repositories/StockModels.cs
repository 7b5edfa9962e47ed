/*
 * Plain data carriers passed between the stock repository and its callers. Request objects carry
 * the input for an entry or an issue. Result objects return the generated ids and document
 * numbers. View objects hold flattened rows for the stock tree and movement list, and the entities
 * behind a goods receipt. None of them has behaviour; StockRepository creates and fills them.
 */
using Microsoft.EntityFrameworkCore;
using WPFSklad.Models;

namespace WPFSklad.Data.Repositories;

/// <summary>
/// Обобщение на артикул с неговите партиди.
/// </summary>
public class StockTreeItem
{
    public int    ItemId           { get; set; }
    public string? ItemCode        { get; set; }
    public string ItemName         { get; set; } = "";
    public MeasureUnit Unit        { get; set; }
    public string? ManufacturerName { get; set; }
    public string? PhotoPath       { get; set; }
    /// <summary>
    /// Sum of RemainingQty over the lots kept in Lots after GetTree's filters, not over every lot
    /// of the item.
    /// </summary>
    public decimal TotalQty        { get; set; }
    public List<StockLotView> Lots { get; set; } = new();
}

/// <summary>
/// Данни за конкретна партида.
/// </summary>
public class StockLotView
{
    public int      Id             { get; set; }
    public int      ItemId         { get; set; }
    public string   LotNumber      { get; set; } = "";
    public int      SupplierId     { get; set; }
    public string   SupplierName   { get; set; } = "";
    public decimal  UnitPrice      { get; set; }
    public int      PacksCount     { get; set; }
    public int      ItemsPerPack   { get; set; }
    /// <summary>
    /// Starts as PacksCount times ItemsPerPack and falls with each issue. For example, 3 packs of
    /// 12 start at 36, and issuing 5 leaves 31.
    /// </summary>
    public decimal  RemainingQty   { get; set; }
    public DateTime EntryDate      { get; set; }
    public DateTime ExpiryDate     { get; set; }
}

/// <summary>
/// Заявка за заприходяване.
/// </summary>
public class StockEntryRequest
{
    public int ItemId { get; set; }
    /// <summary>
    /// AddEntry trims this value and compares it case-insensitively with the item's existing lots.
    /// A match tops up that lot instead of creating a new one.
    /// </summary>
    public string LotNumber { get; set; } = "";
    public int SupplierId { get; set; }
    public decimal UnitPrice { get; set; }
    public int PacksCount { get; set; }
    /// <summary>
    /// AddEntry multiplies PacksCount by ItemsPerPack to get the quantity received, so 4 packs of
    /// 25 enter 100 units.
    /// </summary>
    public int ItemsPerPack { get; set; }
    public DateTime ExpiryDate { get; set; }
    public string? Notes { get; set; }
}

/// <summary>Резултат от заприходяване.</summary>
public class StockEntryResult
{
    public int    LotId      { get; set; }
    public int    MovementId { get; set; }
    public string DocNo      { get; set; } = "";
}

/// <summary>Резултат от изписване.</summary>
public class StockOutResult
{
    public int    MovementId { get; set; }
    public string DocNo      { get; set; } = "";
}

/// <summary>
/// Един ред от движенията на склада.
/// </summary>
public class MovementView
{
    public int      Id          { get; set; }
    public DateTime MovedAt     { get; set; }
    public int      ItemId      { get; set; }
    public string   ItemName    { get; set; } = "";
    public MeasureUnit Unit     { get; set; }
    public string?  ItemPhotoPath { get; set; }
    public int      LotId       { get; set; }
    public string   LotNumber   { get; set; } = "";
    public decimal  Qty         { get; set; }
    public StockMovementType MovementType { get; set; }
    public string?  DocNo       { get; set; }
    public string   UserName    { get; set; } = "";
    /// <summary>
    /// Nullable because AddEntry saves entry movements without setting a recipient kind.
    /// </summary>
    public RecipientKind? RecipientKind { get; set; }
    /// <summary>
    /// For private-person movements this is the person's name. For any other kind, including null,
    /// it is the linked partner's name, which for entries is the supplier.
    /// </summary>
    public string?  CounterpartyName    { get; set; }
    /// <summary>
    /// A fixed label for the two recipient kinds, and null when the kind is null.
    /// </summary>
    public string?  CounterpartyKindDisplay { get; set; }
    public string?  Notes               { get; set; }
}

/// <summary>
/// Заявка за изписване. Получателят се обозначава
/// по RecipientKind + (PartnerId ИЛИ PrivatePersonId).
/// </summary>
public class StockOutRequest
{
    public int LotId { get; set; }
    /// <summary>
    /// Must be above zero and no more than the lot's RemainingQty, or AddOut throws.
    /// </summary>
    public decimal Qty { get; set; }
    public RecipientKind RecipientKind { get; set; }
    /// <summary>
    /// AddOut stores both ids exactly as given. GetDispatchNote reads only the one that matches
    /// RecipientKind.
    /// </summary>
    public int? PartnerId { get; set; }
    public int? PrivatePersonId { get; set; }
    /// <summary>
    /// When blank, AddOut generates the next ЕБ/year/ number. Otherwise the trimmed value is
    /// stored.
    /// </summary>
    public string? DocNo { get; set; }
    public string? Notes { get; set; }
}

/// <summary>
/// Приемателен документ — детайли на едно заприходяване.
/// </summary>
public class GoodsReceiptView
{
    /// <summary>
    /// GetGoodsReceipt fills these from untracked queries and returns null instead of a view when
    /// any of them is missing, so the null! initialisers are not left in a returned view.
    /// </summary>
    public Company     Company      { get; set; } = null!;
    public Partner     Supplier     { get; set; } = null!;
    public AppUser     ReceivedBy   { get; set; } = null!;
    public DateTime    MovedAt      { get; set; }
    public decimal     Qty          { get; set; }
    public string      DocNo        { get; set; } = "";
    public string?     Notes        { get; set; }
    public Item        Item         { get; set; } = null!;
    public StockLot    Lot          { get; set; } = null!;

    /// <summary>
    /// Null when the item has no manufacturer id, or when that id matches no partner.
    /// </summary>
    public string? ManufacturerName { get; set; }
}
