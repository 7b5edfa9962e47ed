/*
 * Reads and writes the private-person records of one company. Each call opens its own short-lived
 * context from the factory, so no tracked state is shared between calls. Search reuses GetAll and
 * filters the loaded list in memory rather than in the query.
 */
using Microsoft.EntityFrameworkCore;
using WPFSklad.Models;

namespace WPFSklad.Data.Repositories;

public class PrivatePersonRepository
{
    private readonly IDbContextFactory<AppDbContext> _factory;
    public PrivatePersonRepository(IDbContextFactory<AppDbContext> factory) => _factory = factory;

    /// <summary>
    /// Returns untracked records of the given company, ordered by full name. A company with no
    /// records gives an empty list.
    /// </summary>
    public IReadOnlyList<PrivatePerson> GetAll(int companyId)
    {
        using var db = _factory.CreateDbContext();
        return db.PrivatePersons.AsNoTracking()
            .Where(p => p.CompanyId == companyId)
            .OrderBy(p => p.FullName)
            .ToList();
    }

    public IReadOnlyList<PrivatePerson> Search(int companyId, string term)
    {
        // The whole company list is loaded first. A blank or whitespace term returns it
        // unfiltered.
        var all = GetAll(companyId);
        if (string.IsNullOrWhiteSpace(term)) return all;
        var t = term.Trim();
        // Null or empty fields never match. Otherwise the trimmed term is tested as a
        // case-insensitive substring, so " main " matches an Address of "Main St".
        bool C(string? v) => !string.IsNullOrEmpty(v) && v.Contains(t, StringComparison.OrdinalIgnoreCase);
        return all.Where(p =>
            C(p.FullName) || C(p.IdentNo) || C(p.Phone) || C(p.Address))
            .ToList();
    }

    public PrivatePerson? GetById(int companyId, int id)
    {
        using var db = _factory.CreateDbContext();
        return db.PrivatePersons.AsNoTracking()
            .FirstOrDefault(p => p.CompanyId == companyId && p.Id == id);
    }

    /// <summary>
    /// Uses a fresh context and returns the key that SaveChanges writes back into p.Id.
    /// </summary>
    public int Insert(PrivatePerson p)
    {
        using var db = _factory.CreateDbContext();
        db.PrivatePersons.Add(p);
        db.SaveChanges();
        return p.Id;
    }

    public void Delete(int companyId, int id)
    {
        using var db = _factory.CreateDbContext();
        var ex = db.PrivatePersons.FirstOrDefault(p => p.CompanyId == companyId && p.Id == id);
        // An unknown id, or one belonging to another company, is ignored without error.
        if (ex is null) return;
        db.PrivatePersons.Remove(ex); db.SaveChanges();
    }
}
