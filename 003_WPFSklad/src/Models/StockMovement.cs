/*
 * Entity for one stock movement against a lot, with its type, quantity, acting user and optional
 * recipient. AppDbContext stamps MovedAt on insert when it is unset.
 */
using System;

namespace WPFSklad.Models;

public class StockMovement
{
    public int Id { get; set; }
    public int CompanyId { get; set; }
    public int LotId { get; set; }
    public StockMovementType MovementType { get; set; }
    /// <summary>Винаги положително — тип описва посоката</summary>
    public decimal Qty { get; set; }
    public string? DocNo { get; set; }
    /// <summary>
    /// The recipient is either a Partner or a PrivatePerson. Both keys are optional, and each
    /// blocks deletion of the row it points to.
    /// </summary>
    public RecipientKind? RecipientKind { get; set; }
    public int? PartnerId { get; set; }
    public int? PrivatePersonId { get; set; }
    public int UserId { get; set; }
    public DateTime MovedAt { get; set; }
    public string? Notes { get; set; }

    // navigation
    public StockLot Lot { get; set; } = null!;
    public Partner? Partner { get; set; }
    public PrivatePerson? PrivatePerson { get; set; }
    public AppUser User { get; set; } = null!;
}
