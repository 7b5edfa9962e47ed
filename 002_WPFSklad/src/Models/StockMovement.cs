namespace WPFSklad.Models;

/// <summary>
/// Складово движение по партида. Qty е в основни единици.
/// </summary>
public class StockMovement
{
    public int Id { get; set; }

    public int CompanyId { get; set; }

    /// <summary>
    /// A movement points to a lot, not an item; the item is reached through Lot.Item.
    /// </summary>
    public int LotId { get; set; }

    public StockMovementType MovementType { get; set; }

    /// <summary>В основни единици.</summary>
    public decimal Qty { get; set; }

    /// <summary>Номер на документ, свободен текст.</summary>
    public string? DocNo { get; set; }

    /// <summary>
    /// All recipient fields are nullable, so a movement may have no recipient.
    /// </summary>
    public RecipientKind? RecipientKind { get; set; }
    public int? PartnerId { get; set; }
    public int? PrivatePersonId { get; set; }

    /// <summary>Кой е извършил движението.</summary>
    public int UserId { get; set; }

    public DateTime MovedAt { get; set; }

    /// <summary>Бележки към движението.</summary>
    public string? Notes { get; set; }

    /// <summary>
    /// The null! initializers leave these null until they are assigned.
    /// </summary>
    public StockLot Lot { get; set; } = null!;
    public Partner? Partner { get; set; }
    public PrivatePerson? PrivatePerson { get; set; }
    public AppUser User { get; set; } = null!;
}
