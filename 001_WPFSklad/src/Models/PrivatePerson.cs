/*
 * A private individual who can receive stock issues and belongs to one company.
 */
namespace WPFSklad.Models;

public class PrivatePerson
{
    public int Id { get; set; }
    public int CompanyId { get; set; }
    public string FullName { get; set; } = "";
    public string? IdentNo { get; set; }
    public string? Phone { get; set; }
    public string? Address { get; set; }
    /// <summary>
    /// Set to the current UTC time when the object is constructed.
    /// </summary>
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
}
