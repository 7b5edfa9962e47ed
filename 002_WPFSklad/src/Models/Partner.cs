using System.ComponentModel.DataAnnotations;

namespace WPFSklad.Models;

/// <summary>
/// A business counterparty. Belongs to one company — Bulgarian input
/// documents (invoices, receipts) require ЕИК identification, so every
/// partner carries ЕИК / ДДС fields.
/// </summary>
public class Partner
{
    public int Id { get; set; }

    /// <summary>
    /// Scopes the partner to a single company.
    /// </summary>
    public int CompanyId { get; set; }

    public string Name { get; set; } = "";

    public string? Code { get; set; }

    public string? VatNo { get; set; }

    /// <summary>
    /// On a dispatch note this fills the identifier printed after the "ЕИК:" label; null prints as
    /// empty.
    /// </summary>
    public string? Eik { get; set; }

    public string? Country { get; set; }

    public string? City { get; set; }

    public string? Address { get; set; }

    public string? PostCode { get; set; }

    /// <summary>
    /// Also fills HandedOver on a goods receipt and ReceivedBy on a partner dispatch note, besides
    /// the printed Mol column.
    /// </summary>
    public string? Mol { get; set; }

    public string? Phone { get; set; }

    public string? Email { get; set; }

    public string? Web { get; set; }

    public string? Bank { get; set; }

    public string? Iban { get; set; }

    public string? Bic { get; set; }

    public DateTime CreatedAt { get; set; }

    // ------------------------------------------------------------------
    // Contact person — stored directly on the partner row.
    // ------------------------------------------------------------------
    public string? ContactName { get; set; }

    public string? ContactPosition { get; set; }

    public string? ContactPhone { get; set; }

    public string? ContactMobile { get; set; }

    public string? ContactEmail { get; set; }
    
    public string? ContactNotes { get; set; }

    public Company? Company { get; set; }
}
