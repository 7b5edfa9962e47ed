/*
 * Reads and writes AppUser rows for one company at a time, opening a fresh context from the
 * factory on each call so no tracked entities carry over between methods. Reads use no-tracking
 * queries, Update loads the stored row and copies only chosen fields onto it, and passwords are
 * always turned into a hash by PasswordHasher before saving.
 */
using Microsoft.EntityFrameworkCore;
using WPFSklad.Models;
using WPFSklad.Services;

namespace WPFSklad.Data.Repositories;

public class UserRepository
{
    private readonly IDbContextFactory<AppDbContext> _factory;
    public UserRepository(IDbContextFactory<AppDbContext> factory) => _factory = factory;

    public IReadOnlyList<AppUser> GetByCompany(int companyId)
    {
        using var db = _factory.CreateDbContext();
        return db.Users.AsNoTracking().Where(u => u.CompanyId == companyId).OrderBy(u => u.Username).ToList();
    }

    public AppUser? GetById(int companyId, int id)
    {
        using var db = _factory.CreateDbContext();
        return db.Users.AsNoTracking().FirstOrDefault(u => u.CompanyId == companyId && u.Id == id);
    }

    public int Insert(AppUser u, string password)
    {
        using var db = _factory.CreateDbContext();
        u.PasswordHash = PasswordHasher.Hash(password);
        db.Users.Add(u);
        db.SaveChanges();
        // The Id is set on the entity by SaveChanges, so it is read only afterwards.
        return u.Id;
    }

    public void Update(AppUser u, string newPassword)
    {
        using var db = _factory.CreateDbContext();
        // Matching on both Id and CompanyId means a user belonging to another company counts as
        // not found and throws.
        var ex = db.Users.FirstOrDefault(x => x.Id == u.Id && x.CompanyId == u.CompanyId)
            ?? throw new InvalidOperationException("Потребителят не е намерен");
        ex.Username = u.Username; ex.FullName = u.FullName; ex.Email = u.Email; ex.IsActive = u.IsActive;
        // A null or empty password keeps the stored hash unchanged.
        if (!string.IsNullOrEmpty(newPassword))
            ex.PasswordHash = PasswordHasher.Hash(newPassword);
        db.SaveChanges();
    }

    public void Delete(int companyId, int id)
    {
        using var db = _factory.CreateDbContext();
        var ex = db.Users.FirstOrDefault(x => x.Id == id && x.CompanyId == companyId);
        // Deleting a user that does not exist simply returns.
        if (ex is null) return;
        db.Users.Remove(ex); db.SaveChanges();
    }

    public bool UsernameExists(string username, int? excludeId = null)
    {
        using var db = _factory.CreateDbContext();
        // The check spans every company; excludeId lets an edit skip the user's own row.
        return excludeId is null
            ? db.Users.Count(u => u.Username == username) > 0
            : db.Users.Count(u => u.Username == username && u.Id != excludeId.Value) > 0;
    }
}
