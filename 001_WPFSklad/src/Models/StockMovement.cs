/*
 * One stock movement against a lot, with its type, quantity, document number, user and optional
 * recipient.
 */
namespace WPFSklad.Models;

public enum StockMovementType
{
    In,
    Out,
    Adjust
}

public enum RecipientKind
{
    Partner,
    PrivatePerson
}

public class StockMovement
{
    public int Id { get; set; }
    public int CompanyId { get; set; }
    public int LotId { get; set; }
    public StockMovementType MovementType { get; set; }
    public decimal Qty { get; set; }
    public string DocNo { get; set; } = "";
    /// <summary>
    /// Null on receipts. AddOut sets it, together with exactly one of PartnerId or PrivatePersonId
    /// to match.
    /// </summary>
    public RecipientKind? RecipientKind { get; set; }
    public int? PartnerId { get; set; }
    public int? PrivatePersonId { get; set; }
    public int UserId { get; set; }
    public DateTime MovedAt { get; set; }
    public string? Notes { get; set; }

    public StockLot Lot { get; set; } = null!;
    public Partner? Partner { get; set; }
    public PrivatePerson? PrivatePerson { get; set; }
    public AppUser User { get; set; } = null!;
}
