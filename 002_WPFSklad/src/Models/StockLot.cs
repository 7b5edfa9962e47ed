namespace WPFSklad.Models;

/// <summary>
/// Партида: прием на един артикул от един доставчик, с единична цена и брой опаковки.
/// </summary>
public class StockLot
{
    public int Id { get; set; }

    public int CompanyId { get; set; }

    public int ItemId { get; set; }

    /// <summary>Доставчикът на партидата.</summary>
    public int SupplierId { get; set; }

    public string LotNumber { get; set; } = "";

    /// <summary>Цена на една основна единица.</summary>
    public decimal UnitPrice { get; set; }

    /// <summary>
    /// A pack count and size recorded per lot, separate from Item.PackSize. For example, 4 packs of
    /// 12 make 48 base units.
    /// </summary>
    public int PacksCount { get; set; }
    public int ItemsPerPack { get; set; }

    /// <summary>Текущо оставаща наличност, в основни единици.</summary>
    public decimal RemainingQty { get; set; }

    public DateTime EntryDate { get; set; }

    /// <summary>Срок на годност.</summary>
    public DateTime ExpiryDate { get; set; }

    /// <summary>
    /// The null! initializers leave these null on a new instance until they are assigned.
    /// </summary>
    public Item Item { get; set; } = null!;
    public Partner Supplier { get; set; } = null!;
}
