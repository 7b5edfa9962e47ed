using System.ComponentModel.DataAnnotations;

namespace WPFSklad.Models;

/// <summary>
/// An employee — operates within exactly one company.
/// </summary>
public class AppUser
{
    public int Id { get; set; }

    /// <summary>
    /// The only company link on a user, so a user belongs to exactly one company.
    /// </summary>
    public int CompanyId { get; set; }

    public string Username { get; set; } = "";

    public string PasswordHash { get; set; } = "";

    /// <summary>
    /// Optional; reports print Username instead whenever this is null, empty or whitespace.
    /// </summary>
    public string? FullName { get; set; }

    public string? Email { get; set; }

    public bool IsActive { get; set; } = true;

    /// <summary>Administrator of the company (the user who registered it).</summary>
    public bool IsAdmin { get; set; }

    public DateTime CreatedAt { get; set; }

    public Company? Company { get; set; }
}
