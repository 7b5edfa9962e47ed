using Microsoft.EntityFrameworkCore;
using WPFSklad.Data;
using WPFSklad.Data.Repositories;
using WPFSklad.Models;
using Xunit;

namespace WPFSklad.Tests;

public class StockTests
{
    [Fact]
    public void Receive_IntoNewLot_ThenSameLotTypedInOtherCase_AddsUp()
    {
        var app = new TestApp();
        app.SignedIn();
        var item = app.NewItem("Мляко");
        var supplier = app.NewPartner("Доставчик");
        var year = DateTime.Now.Year;

        var first = app.Receive(item, supplier, "L-01", packs: 2, perPack: 6);
        Assert.Null(app.Stock.FindLot(app.Ctx.CompanyId, item, "L-02"));
        var found = app.Stock.FindLot(app.Ctx.CompanyId, item, "l-01")!;   // StockEntryDialog finds the lot
        var second = app.Receive(item, supplier, "l-01", packs: 3, perPack: 6);

        Assert.Equal($"СР/{year}/00001", first.DocNo);
        Assert.Equal($"СР/{year}/00002", second.DocNo);
        Assert.Equal(first.LotId, found.Id);
        Assert.Equal(first.LotId, second.LotId);
        var lot = app.Stock.FindLot(app.Ctx.CompanyId, item, "L-01")!;
        Assert.Equal((5, 30m, "Доставчик"), (lot.PacksCount, lot.RemainingQty, lot.SupplierName));
        Assert.Equal(DateTime.Today, lot.EntryDate.Date);
    }

    [Fact]
    public void Dispatch_ToPartnerAndToNewPrivatePerson_NeverMoreThanLeft()
    {
        var app = new TestApp();
        app.SignedIn();
        var item = app.NewItem("Мляко");
        var partner = app.NewPartner("Клиент");
        var lotId = app.Receive(item, partner, "L-01", packs: 10).LotId;
        var year = DateTime.Now.Year;

        var toPartner = app.Stock.AddOut(app.Ctx.CompanyId, app.Ctx.UserId, new StockOutRequest
            { LotId = lotId, Qty = 4, RecipientKind = RecipientKind.Partner, PartnerId = partner });
        var personId = app.Get<PrivatePersonRepository>().Insert(new PrivatePerson
            { CompanyId = app.Ctx.CompanyId, FullName = "Иван Петров", IdentNo = "8001010000" });
        var toPerson = app.Stock.AddOut(app.Ctx.CompanyId, app.Ctx.UserId, new StockOutRequest
            { LotId = lotId, Qty = 1.5m, RecipientKind = RecipientKind.PrivatePerson, PrivatePersonId = personId, DocNo = " F-77 " });

        Assert.Equal($"ЕБ/{year}/00001", toPartner.DocNo);
        Assert.Equal("F-77", toPerson.DocNo);
        Assert.Throws<InvalidOperationException>(() => app.Stock.AddOut(app.Ctx.CompanyId, app.Ctx.UserId,
            new StockOutRequest { LotId = lotId, Qty = 4.6m, RecipientKind = RecipientKind.Partner, PartnerId = partner }));
        Assert.Throws<InvalidOperationException>(() => app.Stock.AddOut(app.Ctx.CompanyId, app.Ctx.UserId,
            new StockOutRequest { LotId = lotId, Qty = 0, RecipientKind = RecipientKind.Partner, PartnerId = partner }));
        Assert.Equal(4.5m, app.Stock.FindLot(app.Ctx.CompanyId, item, "L-01")!.RemainingQty);

        var note = app.Stock.GetDispatchNote(app.Ctx.CompanyId, toPerson.MovementId)!;
        Assert.Equal(("Иван Петров", RecipientKind.PrivatePerson), (note.RecipientPerson!.FullName, note.RecipientKind));
        Assert.Equal("Клиент", app.Stock.GetDispatchNote(app.Ctx.CompanyId, toPartner.MovementId)!.RecipientPartner!.Name);
    }

    [Fact]
    public void Tree_SearchesByEachField_WithAndWithoutEmptyLots()
    {
        var app = new TestApp();
        app.SignedIn();
        var s = app.NewPartner("S");
        var milk = app.NewItem("Мляко", "M-1");
        var cheese = app.NewItem("Сирене", "S-1");
        app.NewItem("Празен", "E-1");
        app.Receive(milk, s, "AB-1", 5);
        var emptyLot = app.Receive(milk, s, "CD-2", 1).LotId;
        app.Receive(cheese, s, "CD-3", 2);
        app.Stock.AddOut(app.Ctx.CompanyId, app.Ctx.UserId, new StockOutRequest
            { LotId = emptyLot, Qty = 1, RecipientKind = RecipientKind.Partner, PartnerId = s });
        string Tree(string? term, string? field, bool zero) => string.Join(" | ", app.Stock
            .GetTree(app.Ctx.CompanyId, term, field, zero)
            .Select(t => t.ItemName + ":" + string.Join(",", t.Lots.Select(l => l.LotNumber)) + "=" + t.TotalQty.ToString("0.###")));

        Assert.Equal("Мляко:AB-1=5 | Сирене:CD-3=2", Tree(null, null, false));
        Assert.Equal("Празен:=0 | Мляко:AB-1,CD-2=5 | Сирене:CD-3=2", Tree("", null, true));
        Assert.Equal("Сирене:CD-3=2", Tree("s-", "Code", false));
        Assert.Equal("Мляко:AB-1=5", Tree("мляк", "Name", false));
        Assert.Equal("Мляко:CD-2=0 | Сирене:CD-3=2", Tree("cd", "Lot", true));
        Assert.Equal("Мляко:=0 | Сирене:CD-3=2", Tree("cd", "Lot", false));
        Assert.Equal("Мляко:AB-1,CD-2=5", Tree("m-1", null, true));          // no field: code …
        Assert.Equal("Сирене:CD-3=2", Tree("сир", null, false));             // … name …
        Assert.Equal("Мляко:AB-1=5", Tree("ab", null, false));               // … and lot number
    }

    [Fact]
    public void MovementsByDay_FilterByDatesAndType_NewestFirst()
    {
        var app = new TestApp();
        var (user, _) = app.SignedIn();
        var s = app.NewPartner("S");
        var item = app.NewItem("Мляко");
        var old = app.Receive(item, s, "L1", 3);
        var lotId = app.Receive(item, s, "L2", 3).LotId;
        var outMv = app.Stock.AddOut(app.Ctx.CompanyId, app.Ctx.UserId, new StockOutRequest
            { LotId = lotId, Qty = 1, RecipientKind = RecipientKind.Partner, PartnerId = s });
        using (var db = new AppDbContext())
        {
            db.StockMovements.Single(m => m.Id == old.MovementId).MovedAt = DateTime.Today.AddDays(-3);
            db.SaveChanges();
        }
        var today = DateTime.Today;

        var all = app.Stock.GetMovements(app.Ctx.CompanyId, null, null, null, null);
        Assert.Equal(new[] { outMv.MovementId, outMv.MovementId - 1, old.MovementId }, all.Select(m => m.Id));
        Assert.Equal(2, app.Stock.GetMovements(app.Ctx.CompanyId, today, today.AddDays(1), null, null).Count);
        Assert.Equal(old.MovementId, Assert.Single(app.Stock.GetMovements(app.Ctx.CompanyId, null, today, null, null)).Id);
        var outs = app.Stock.GetMovements(app.Ctx.CompanyId, null, null, StockMovementType.Out, null);
        Assert.Equal(("S", "Партньор", user.Username), (outs.Single().CounterpartyName, outs.Single().CounterpartyKindDisplay, outs.Single().UserName));
        Assert.Equal(2, app.Stock.GetMovements(app.Ctx.CompanyId, null, null, StockMovementType.In, "мля").Count);
        Assert.Empty(app.Stock.GetMovements(app.Ctx.CompanyId, null, null, null, "няма"));
    }

    [Fact]
    public void Home_CountsTodaysDispatchesOnly()
    {
        var app = new TestApp();
        app.SignedIn();
        var s = app.NewPartner("S");
        var lotId = app.Receive(app.NewItem("Мляко"), s, "L1", 10).LotId;
        StockOutResult Out() => app.Stock.AddOut(app.Ctx.CompanyId, app.Ctx.UserId, new StockOutRequest
            { LotId = lotId, Qty = 1, RecipientKind = RecipientKind.Partner, PartnerId = s });
        var yesterday = Out();
        Out();
        Out();
        using (var db = new AppDbContext())
        {
            db.StockMovements.Single(m => m.Id == yesterday.MovementId).MovedAt = DateTime.Today.AddSeconds(-1);
            db.SaveChanges();
        }

        // HomeView: GetMovements of type Out for today
        var today = app.Stock.GetMovements(app.Ctx.CompanyId, DateTime.Today, DateTime.Today.AddDays(1), StockMovementType.Out, null);
        Assert.Equal(2, today.Count);
    }

    [Fact]
    public void Delete_RefusedWhileStockHistoryUsesIt_DeleteLotTakesItsMovements_NumbersGoOn()
    {
        var app = new TestApp();
        var (_, company) = app.SignedIn();
        var users = app.Get<UserRepository>();
        var items = app.Get<ItemRepository>();
        var clerk = users.Insert(new AppUser { CompanyId = company.Id, Username = "clerk", IsActive = true }, "pw");
        var supplier = app.NewPartner("Доставчик");
        var item = app.NewItem("Олио");
        var lot = app.Receive(item, supplier, "L-1", packs: 4).LotId;
        app.Stock.AddOut(company.Id, clerk, new StockOutRequest
            { LotId = lot, Qty = 1, RecipientKind = RecipientKind.Partner, PartnerId = supplier });
        int Movements() => app.Stock.GetMovements(company.Id, null, null, null, null).Count;

        Assert.Throws<DbUpdateException>(() => users.Delete(company.Id, clerk));
        Assert.Equal(2, Movements());
        Assert.Throws<DbUpdateException>(() => items.Delete(company.Id, item));
        Assert.Throws<DbUpdateException>(() => app.Get<PartnerRepository>().Delete(company.Id, supplier));

        app.Stock.DeleteLot(company.Id, lot);
        Assert.Equal(0, Movements());
        items.Delete(company.Id, item);
        Assert.Null(items.GetById(company.Id, item));

        var sugar = app.NewItem("Захар");
        var z1 = app.Receive(sugar, supplier, "Z-1", packs: 2).LotId;
        var z2 = app.Receive(sugar, supplier, "Z-2", packs: 2).LotId;
        StockOutResult Out(int lotId) => app.Stock.AddOut(company.Id, app.Ctx.UserId, new StockOutRequest
            { LotId = lotId, Qty = 1, RecipientKind = RecipientKind.Partner, PartnerId = supplier });
        Out(z1);
        Out(z2);
        app.Stock.DeleteLot(company.Id, z1);                 // СР and ЕБ numbers go on from the highest left
        var year = DateTime.Now.Year;
        Assert.Equal($"СР/{year}/00003", app.Receive(sugar, supplier, "Z-3", packs: 1).DocNo);
        Assert.Equal($"ЕБ/{year}/00003", Out(z2).DocNo);
    }
}
