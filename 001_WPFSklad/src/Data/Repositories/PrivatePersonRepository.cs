/*
 * Lists, searches, looks up and inserts the private persons of one company, using a new context
 * for each call.
 */
using Microsoft.EntityFrameworkCore;
using WPFSklad.Models;

namespace WPFSklad.Data.Repositories;

public class PrivatePersonRepository
{
    public IReadOnlyList<PrivatePerson> GetAll(int companyId)
    {
        using var ctx = new AppDbContext();
        return ctx.PrivatePersons
            .Where(p => p.CompanyId == companyId)
            .OrderBy(p => p.FullName)
            .ToList();
    }

    /// <summary>
    /// The optional fields are null-checked before they are matched. An empty or blank term returns
    /// everyone, ordered by full name.
    /// </summary>
    public IReadOnlyList<PrivatePerson> Search(int companyId, string term)
    {
        using var ctx = new AppDbContext();
        var q = ctx.PrivatePersons.Where(p => p.CompanyId == companyId);
        var t = (term ?? "").Trim().ToLower();
        if (t.Length > 0)
            q = q.Where(p => p.FullName.ToLower().Contains(t)
                          || (p.IdentNo != null  && p.IdentNo.ToLower().Contains(t))
                          || (p.Phone != null    && p.Phone.ToLower().Contains(t))
                          || (p.Address != null  && p.Address.ToLower().Contains(t)));
        return q.OrderBy(p => p.FullName).ToList();
    }

    public PrivatePerson? GetById(int companyId, int id)
    {
        using var ctx = new AppDbContext();
        return ctx.PrivatePersons.FirstOrDefault(p => p.CompanyId == companyId && p.Id == id);
    }

    /// <summary>
    /// Returns the Id that the database assigns during SaveChanges.
    /// </summary>
    public int Insert(PrivatePerson p)
    {
        using var ctx = new AppDbContext();
        ctx.PrivatePersons.Add(p);
        ctx.SaveChanges();
        return p.Id;
    }
}
