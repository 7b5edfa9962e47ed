/*
 * Reads and writes a company's items, opening and disposing a new context in each call, so the
 * items it returns are detached from tracking. Every query filters by companyId, so an id that
 * belongs to another company behaves as not found.
 */
using Microsoft.EntityFrameworkCore;
using WPFSklad.Models;

namespace WPFSklad.Data.Repositories;

public class ItemRepository
{
    public IReadOnlyList<Item> GetAll(int companyId)
    {
        using var ctx = new AppDbContext();
        return ctx.Items
            .Where(i => i.CompanyId == companyId)
            .Include(i => i.Manufacturer)
            .OrderBy(i => i.Code).ThenBy(i => i.Name)
            .ToList();
    }

    public Item? GetById(int companyId, int id)
    {
        using var ctx = new AppDbContext();
        return ctx.Items.FirstOrDefault(i => i.CompanyId == companyId && i.Id == id);
    }

    /// <summary>
    /// A null or blank term returns every item of the company. Otherwise the trimmed, lower-cased
    /// term is matched as a substring of the code or the name, so "bol" finds "Bolt M5".
    /// </summary>
    public IReadOnlyList<Item> Search(int companyId, string term)
    {
        using var ctx = new AppDbContext();
        var q = ctx.Items.Where(i => i.CompanyId == companyId);
        var t = (term ?? "").Trim().ToLower();
        if (t.Length > 0)
            q = q.Where(i => i.Code!.ToLower().Contains(t)
                          || i.Name.ToLower().Contains(t));
        return q.OrderBy(i => i.Code).ThenBy(i => i.Name).ToList();
    }

    public int Insert(Item it)
    {
        using var ctx = new AppDbContext();
        ctx.Items.Add(it);
        ctx.SaveChanges();
        return it.Id;
    }

    /// <summary>
    /// Loads the stored row and copies only the editable fields onto it, so CompanyId keeps its
    /// stored value. First throws if no such item exists.
    /// </summary>
    public void Update(Item it)
    {
        using var ctx = new AppDbContext();
        var e = ctx.Items.First(i => i.CompanyId == it.CompanyId && i.Id == it.Id);
        e.Code = it.Code;
        e.Name = it.Name;
        e.Unit = it.Unit;
        e.PackSize = it.PackSize;
        e.ManufacturerId = it.ManufacturerId;
        e.PhotoPath = it.PhotoPath;
        e.Description = it.Description;
        ctx.SaveChanges();
    }

    public void Delete(int companyId, int id)
    {
        using var ctx = new AppDbContext();
        var it = ctx.Items.FirstOrDefault(i => i.CompanyId == companyId && i.Id == id);
        // A missing id is ignored without error.
        if (it != null) { ctx.Items.Remove(it); ctx.SaveChanges(); }
    }
}
