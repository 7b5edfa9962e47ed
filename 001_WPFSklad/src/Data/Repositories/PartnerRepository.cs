using Microsoft.EntityFrameworkCore;
using WPFSklad.Models;

namespace WPFSklad.Data.Repositories;

public class PartnerRepository
{
    public IReadOnlyList<Partner> GetAll(int companyId)
    {
        using var ctx = new AppDbContext();
        return ctx.Partners.Where(p => p.CompanyId == companyId).OrderBy(p => p.Name).ToList();
    }

    public Partner? GetById(int companyId, int id)
    {
        using var ctx = new AppDbContext();
        return ctx.Partners.FirstOrDefault(p => p.CompanyId == companyId && p.Id == id);
    }

    public IReadOnlyList<Partner> Search(int companyId, string term, string field)
    {
        using var ctx = new AppDbContext();
        var q = ctx.Partners.Where(p => p.CompanyId == companyId);
        var t = (term ?? "").Trim().ToLower();
        if (field.Contains("Dodavatel")) q = q.Where(p => p.IsSupplier);
        if (field.Contains("Odběratel")) q = q.Where(p => p.IsCustomer);
        if (t.Length > 0)
            q = q.Where(p => p.Name.ToLower().Contains(t)
                          || p.Ico.ToLower().Contains(t)
                          || p.Email.ToLower().Contains(t)
                          || p.Phone.ToLower().Contains(t));
        return q.OrderBy(p => p.Name).ToList();
    }

    public int Insert(Partner p)
    {
        using var ctx = new AppDbContext();
        ctx.Partners.Add(p);
        ctx.SaveChanges();
        return p.Id;
    }

    public void Update(Partner p)
    {
        using var ctx = new AppDbContext();
        var e = ctx.Partners.First(x => x.CompanyId == p.CompanyId && x.Id == p.Id);
        e.Name = p.Name; e.Ico = p.Ico; e.Dic = p.Dic;
        e.Address = p.Address; e.Email = p.Email; e.Phone = p.Phone; e.Contact = p.Contact;
        e.IsSupplier = p.IsSupplier; e.IsCustomer = p.IsCustomer;
        ctx.SaveChanges();
    }

    public void Delete(int companyId, int id)
    {
        using var ctx = new AppDbContext();
        var p = ctx.Partners.FirstOrDefault(x => x.CompanyId == companyId && x.Id == id);
        if (p != null) { ctx.Partners.Remove(p); ctx.SaveChanges(); }
    }
}
