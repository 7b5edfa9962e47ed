/*
 * Manages a company's user accounts. Insert and Update never store a password as given;
 * HashPassword turns it into a salted PBKDF2 string first.
 */
using Microsoft.EntityFrameworkCore;
using WPFSklad.Models;

namespace WPFSklad.Data.Repositories;

public class UserRepository
{
    /// <summary>
    /// Lists active users first, then orders by username.
    /// </summary>
    public IReadOnlyList<AppUser> GetByCompany(int companyId)
    {
        using var ctx = new AppDbContext();
        return ctx.Users.Where(u => u.CompanyId == companyId)
            .OrderByDescending(u => u.IsActive).ThenBy(u => u.Username).ToList();
    }

    public AppUser? GetById(int companyId, int id)
    {
        using var ctx = new AppDbContext();
        return ctx.Users.FirstOrDefault(u => u.CompanyId == companyId && u.Id == id);
    }

    /// <summary>
    /// Builds a new entity from the input, so only the listed fields are saved and any Id or hash
    /// set on u is ignored.
    /// </summary>
    public int Insert(AppUser u, string password)
    {
        using var ctx = new AppDbContext();
        var u2 = new AppUser
        {
            CompanyId = u.CompanyId, Username = u.Username,
            PasswordHash = HashPassword(password),
            LongPersonnelName = u.LongPersonnelName, ShortPersonnelName = u.ShortPersonnelName,
            Phone = u.Phone, Email = u.Email, IsAdmin = u.IsAdmin,
            RoleName = u.RoleName, IsActive = u.IsActive
        };
        ctx.Users.Add(u2);
        ctx.SaveChanges();
        return u2.Id;
    }

    /// <summary>
    /// Username and CompanyId are not changed here. A null or blank newPassword keeps the stored
    /// hash.
    /// </summary>
    public void Update(AppUser u, string? newPassword)
    {
        using var ctx = new AppDbContext();
        var e = ctx.Users.First(x => x.CompanyId == u.CompanyId && x.Id == u.Id);
        e.LongPersonnelName = u.LongPersonnelName; e.ShortPersonnelName = u.ShortPersonnelName;
        e.Phone = u.Phone; e.Email = u.Email;
        e.IsAdmin = u.IsAdmin; e.RoleName = u.RoleName; e.IsActive = u.IsActive;
        e.UpdatedAt = DateTime.UtcNow;
        if (!string.IsNullOrWhiteSpace(newPassword))
            e.PasswordHash = HashPassword(newPassword);
        ctx.SaveChanges();
    }

    public void Delete(int companyId, int id)
    {
        using var ctx = new AppDbContext();
        var u = ctx.Users.FirstOrDefault(x => x.CompanyId == companyId && x.Id == id);
        if (u != null) { ctx.Users.Remove(u); ctx.SaveChanges(); }
    }

    /// <summary>
    /// Checks usernames across all companies. excludeId lets a user being edited skip matching
    /// against its own row.
    /// </summary>
    public bool UsernameExists(string username, int? excludeId = null)
    {
        using var ctx = new AppDbContext();
        var q = ctx.Users.AsQueryable();
        if (excludeId != null) q = q.Where(u => u.Id != excludeId.Value);
        return q.Any(u => u.Username == username);
    }

    /// <summary>
    /// Each call draws a new 16-byte salt, so the same password gives a different string each time.
    /// The result is pbkdf2$100000$ followed by the base64 salt, a $ and the base64 32-byte SHA-256
    /// hash; a null password is hashed as the empty string.
    /// </summary>
    private static string HashPassword(string plain)
    {
        var salt = System.Security.Cryptography.RandomNumberGenerator.GetBytes(16);
        var hash = System.Security.Cryptography.Rfc2898DeriveBytes.Pbkdf2(
            plain ?? "", salt, 100_000, System.Security.Cryptography.HashAlgorithmName.SHA256, 32);
        return "pbkdf2$100000$" + Convert.ToBase64String(salt) + "$" + Convert.ToBase64String(hash);
    }
}
