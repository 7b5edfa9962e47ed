/*
 * Reads and writes a company's partners, using a new context for each call and always scoping by
 * companyId. StockRepository later requires these partners to be flagged as supplier or customer
 * before using them in an entry or an issue.
 */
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

    /// <summary>
    /// A null or blank term returns all partners. Otherwise the lower-cased term is searched in the
    /// name, Eik, email and phone, so "777" matches any phone number that contains it.
    /// </summary>
    public IReadOnlyList<Partner> Search(int companyId, string term)
    {
        using var ctx = new AppDbContext();
        var q = ctx.Partners.Where(p => p.CompanyId == companyId);
        var t = (term ?? "").Trim().ToLower();
        if (t.Length > 0)
            q = q.Where(p => p.Name.ToLower().Contains(t)
                          || p.Eik!.ToLower().Contains(t)
                          || p.Email!.ToLower().Contains(t)
                          || p.Phone!.ToLower().Contains(t));
        return q.OrderBy(p => p.Name).ToList();
    }

    public int Insert(Partner p)
    {
        using var ctx = new AppDbContext();
        ctx.Partners.Add(p);
        ctx.SaveChanges();
        return p.Id;
    }

    /// <summary>
    /// Copies the listed fields onto the tracked row. Any property not assigned here, CompanyId
    /// included, keeps its stored value, and First throws if no matching partner exists.
    /// </summary>
    public void Update(Partner p)
    {
        using var ctx = new AppDbContext();
        var e = ctx.Partners.First(x => x.CompanyId == p.CompanyId && x.Id == p.Id);
        e.Name = p.Name; e.Code = p.Code; e.Eik = p.Eik; e.VatNo = p.VatNo; e.Mol = p.Mol;
        e.Country = p.Country; e.City = p.City; e.PostCode = p.PostCode;
        e.Address = p.Address; e.Email = p.Email; e.Phone = p.Phone; e.Web = p.Web;
        e.Bank = p.Bank; e.Iban = p.Iban; e.Bic = p.Bic; e.ContactName = p.ContactName;
        e.ContactPosition = p.ContactPosition; e.ContactPhone = p.ContactPhone;
        e.ContactMobile = p.ContactMobile; e.ContactEmail = p.ContactEmail; e.ContactNotes = p.ContactNotes;
        ctx.SaveChanges();
    }

    /// <summary>
    /// Missing ids are ignored. For a partner still referenced by a lot or a movement, the Restrict
    /// foreign keys make SaveChanges throw.
    /// </summary>
    public void Delete(int companyId, int id)
    {
        using var ctx = new AppDbContext();
        var p = ctx.Partners.FirstOrDefault(x => x.CompanyId == companyId && x.Id == id);
        if (p != null) { ctx.Partners.Remove(p); ctx.SaveChanges(); }
    }
}
