/*
 * Plain data holder for one dispatch record, carrying its document, quantity, recipient, company,
 * item and optional lot, with no logic of its own.
 */
using WPFSklad.Models;

namespace WPFSklad.Data.Repositories;

/// <summary>
/// Експедиционна бележка — детайли на едно изписване.
/// </summary>
public class DispatchNoteView
{
    public string DocNo { get; set; } = "";
    public DateTime MovedAt { get; set; }
    public decimal Qty { get; set; }
    public string? Notes { get; set; }

    /// <summary>
    /// Nothing here ties RecipientKind to which recipient property is filled, so readers must check
    /// both for null.
    /// </summary>
    public RecipientKind RecipientKind { get; set; }
    public Partner? RecipientPartner { get; set; }
    public PrivatePerson? RecipientPerson { get; set; }

    /// <summary>
    /// The null! initialisers only silence warnings; Company and Item stay null until assigned.
    /// </summary>
    public Company Company { get; set; } = null!;
    public AppUser? IssuedBy { get; set; }
    public Item Item { get; set; } = null!;

    public StockLot? Lot { get; set; }
    public string? ManufacturerName { get; set; }
}
