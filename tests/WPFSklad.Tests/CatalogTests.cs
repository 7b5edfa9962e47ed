using WPFSklad.Data.Repositories;
using WPFSklad.Models;
using Xunit;

namespace WPFSklad.Tests;

public class CatalogTests
{
    [Fact]
    public void Items_InsertWithoutCode_Update_Search_Delete()
    {
        var app = new TestApp();
        app.SignedIn();
        var items = app.Get<ItemRepository>();
        var maker = app.NewPartner("Maker");
        var id = app.NewItem("Брашно");                  // ItemDialog saves a blank code as null
        app.NewItem("Захар", "Z-1");

        var it = items.GetById(app.Ctx.CompanyId, id)!;
        it.Code = "BR-1"; it.Name = "Брашно тип 500"; it.Unit = MeasureUnit.Package; it.PackSize = 10;
        it.ManufacturerId = maker; it.Description = "desc"; it.PhotoPath = "photos/a.jpg";
        items.Update(it);

        var saved = items.GetById(app.Ctx.CompanyId, id)!;
        Assert.Equal(("BR-1", "Брашно тип 500", MeasureUnit.Package, 10, maker, "desc", "photos/a.jpg"),
            (saved.Code, saved.Name, saved.Unit, saved.PackSize, saved.ManufacturerId, saved.Description, saved.PhotoPath));

        Assert.Equal("Брашно тип 500", Assert.Single(items.Search(app.Ctx.CompanyId, "br-")).Name);
        Assert.Equal("Z-1", Assert.Single(items.Search(app.Ctx.CompanyId, "ЗАХ")).Code);
        Assert.Equal(2, items.Search(app.Ctx.CompanyId, "").Count);

        items.Delete(app.Ctx.CompanyId, id);
        Assert.Null(items.GetById(app.Ctx.CompanyId, id));
    }

    [Fact]
    public void Partners_InsertUpdateAllFields_SearchWithTwoArguments_GetAll_Delete()
    {
        var app = new TestApp();
        app.SignedIn();
        var partners = app.Get<PartnerRepository>();
        var id = app.NewPartner("Alfa");
        app.NewPartner("Beta");

        var edited = new Partner
        {
            Id = id, CompanyId = app.Ctx.CompanyId, Name = "Alfa OOD", Code = "C1", Eik = "999", VatNo = "BG999",
            Mol = "Mol", Country = "BG", City = "Sofia", PostCode = "1000", Address = "Str 1", Phone = "0888",
            Email = "x@alfa.bg", Web = "alfa.bg", Bank = "Bank", Iban = "IBAN", Bic = "BIC", ContactName = "Petar",
            ContactPosition = "Boss", ContactPhone = "02", ContactMobile = "089", ContactEmail = "p@alfa.bg", ContactNotes = "n"
        };
        partners.Update(edited);

        var saved = partners.GetById(app.Ctx.CompanyId, id)!;
        foreach (var prop in typeof(Partner).GetProperties().Where(p => p.PropertyType == typeof(string)))
            Assert.Equal(prop.GetValue(edited), prop.GetValue(saved));

        Assert.Equal(id, Assert.Single(partners.Search(app.Ctx.CompanyId, "x@ALFA")).Id);
        Assert.Equal(id, Assert.Single(partners.Search(app.Ctx.CompanyId, "999")).Id);
        Assert.Equal(2, partners.Search(app.Ctx.CompanyId, " ").Count);
        Assert.Equal(new[] { "Alfa OOD", "Beta" }, partners.GetAll(app.Ctx.CompanyId).Select(p => p.Name));

        partners.Delete(app.Ctx.CompanyId, id);
        Assert.Equal("Beta", Assert.Single(partners.GetAll(app.Ctx.CompanyId)).Name);
    }

    [Fact]
    public void Catalog_IsSeparatedByCompany()
    {
        var app = new TestApp();
        app.SignedIn("first");
        app.NewItem("Own item");
        app.NewPartner("Own partner");
        app.SignedIn("second");

        Assert.Empty(app.Get<ItemRepository>().Search(app.Ctx.CompanyId, "own"));
        Assert.Empty(app.Get<PartnerRepository>().GetAll(app.Ctx.CompanyId));
        Assert.Empty(app.Stock.GetTree(app.Ctx.CompanyId, null, null, true));
    }
}
