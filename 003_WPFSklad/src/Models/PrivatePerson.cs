/*
 * Entity for an individual recipient of stock issues, referenced by StockMovement.PrivatePersonId;
 * CreatedAt is stamped when it is added.
 */
using System;

namespace WPFSklad.Models;

public class PrivatePerson
{
    public int Id { get; set; }
    public int CompanyId { get; set; }
    public string FullName { get; set; } = null!;
    public string? IdentNo { get; set; }
    public string? Phone { get; set; }
    public string? Address { get; set; }
    public DateTime CreatedAt { get; set; }
}
