using System.ComponentModel.DataAnnotations;

namespace WPFSklad.Models;

/// <summary>
/// Limited company / trading account. The application is multi-tenant:
/// every user belongs to exactly one company and only ever sees that
/// company's data.
/// </summary>
public class Company
{
    public int Id { get; set; }

    public string Name { get; set; } = "";

    public string? Code { get; set; }

    public string? VatNo { get; set; }

    /// <summary>
    /// Printed on every report header and document; null prints as empty.
    /// </summary>
    public string? Eik { get; set; }

    public string? Country { get; set; }

    public string? City { get; set; }

    public string? Address { get; set; }

    public string? PostCode { get; set; }

    /// <summary>
    /// Printed as-is on receipts and dispatch notes; null becomes empty.
    /// </summary>
    public string? Mol { get; set; }

    public string? Phone { get; set; }

    public string? Email { get; set; }

    public string? Web { get; set; }

    public string? Bank { get; set; }

    public string? Iban { get; set; }

    public string? Bic { get; set; }

    /// <summary>Unique company identifier; each new company gets its own.</summary>
    public string Uuid { get; set; } = Guid.NewGuid().ToString();

    public DateTime CreatedAt { get; set; }

    public ICollection<AppUser> Users { get; set; } = new List<AppUser>();

    public ICollection<Partner> Partners { get; set; } = new List<Partner>();

    public ICollection<Item> Items { get; set; } = new List<Item>();
}
