namespace WPFSklad.Models;

/// <summary>
/// Номенклатурна единица (артикул) в каталога на склада.
/// </summary>
public class Item
{
    public int Id { get; set; }

    /// <summary>
    /// Owning company; the Company navigation below refers to this key.
    /// </summary>
    public int CompanyId { get; set; }

    /// <summary>Код на номенклатурата.</summary>
    public string? Code { get; set; }

    /// <summary>Име/описание на артикула.</summary>
    public string Name { get; set; } = "";

    /// <summary>Измерителна единица.</summary>
    public MeasureUnit Unit { get; set; }

    /// <summary>Брой основни единици в една опаковка.</summary>
    public int PackSize { get; set; } = 1;

    /// <summary>Препратка към производителя; NULL, ако няма посочен производител.</summary>
    public int? ManufacturerId { get; set; }

    /// <summary>Допълнително описание.</summary>
    public string? Description { get; set; }

    /// <summary>Относителен път до снимката на артикула. NULL = артикулът още няма снимка.</summary>
    public string? PhotoPath { get; set; }

    public DateTime CreatedAt { get; set; }

    public Company? Company { get; set; }
    /// <summary>
    /// Navigation for ManufacturerId. A manufacturer is stored as a Partner, not as a separate
    /// type.
    /// </summary>
    public Partner? Manufacturer { get; set; }

    /// <summary>
    /// Starts as an empty collection rather than null, so lots can be added to a new item straight
    /// away.
    /// </summary>
    public ICollection<StockLot> Lots { get; set; } = [];
}
