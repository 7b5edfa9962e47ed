using System.Data;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using WPFSklad.Data.Repositories;
using WPFSklad.Models;
using WPFSklad.ReportServer;
using WPFSklad.Services;
using Xunit;

namespace WPFSklad.Tests;

public class ReportTests
{
    [Fact]
    public void GoodsReceiptAndDispatchNote_AreBuiltIntoTheirDataSets()
    {
        var app = new TestApp();
        app.SignedIn();
        var item = app.NewItem("Мляко", "M-1");
        var partner = app.NewPartner("Клиент");
        var entry = app.Receive(item, partner, "L-01", packs: 2, perPack: 5);
        var personId = app.Get<PrivatePersonRepository>().Insert(new PrivatePerson
            { CompanyId = app.Ctx.CompanyId, FullName = "Иван Петров", IdentNo = "800101" });
        var outMv = app.Stock.AddOut(app.Ctx.CompanyId, app.Ctx.UserId, new StockOutRequest
            { LotId = entry.LotId, Qty = 3, RecipientKind = RecipientKind.PrivatePerson, PrivatePersonId = personId });

        var receipt = ReportBuilders.BuildGoodsReceipt(app.Stock.GetGoodsReceipt(app.Ctx.CompanyId, entry.MovementId)!);
        var r = receipt.Tables["Receipt"]!.Rows[0];
        Assert.Equal((entry.DocNo, "Firma admin", "10 кг.", "2"), (r["DocNo"], r["RcvName"], r["Qty"], r["PacksCount"]));
        var second = app.Receive(item, partner, "L-01", packs: 3, perPack: 5);     // into the same lot
        var r2 = ReportBuilders.BuildGoodsReceipt(app.Stock.GetGoodsReceipt(app.Ctx.CompanyId, second.MovementId)!)
            .Tables["Receipt"]!.Rows[0];
        Assert.Equal(("15 кг.", "3"), (r2["Qty"], r2["PacksCount"]));

        var note = ReportBuilders.BuildDispatchNote(app.Stock.GetDispatchNote(app.Ctx.CompanyId, outMv.MovementId)!);
        var d = note.Tables["Dispatch"]!.Rows[0];
        Assert.Equal((outMv.DocNo, "Частно лице", "Иван Петров", "800101"), (d["DocNo"], d["RcvKind"], d["RcvName"], d["RcvIdent"]));

        Assert.Null(app.Stock.GetGoodsReceipt(app.Ctx.CompanyId, outMv.MovementId));   // a dispatch is no receipt
        Assert.Null(app.Stock.GetDispatchNote(app.Ctx.CompanyId, entry.MovementId));
    }

    [Fact]
    public void ExpiringLots_WindowStatusAndOrder()
    {
        var app = new TestApp();
        var (_, company) = app.SignedIn();
        var s = app.NewPartner("S");
        var item = app.NewItem("Мляко");
        app.Receive(item, s, "FAR", 1, expiresInDays: 31);
        app.Receive(item, s, "SOON", 1, expiresInDays: 20);
        app.Receive(item, s, "OLD", 1, expiresInDays: -2);
        app.Receive(item, s, "WEEK", 1, expiresInDays: 7);
        var tree = app.Stock.GetTree(app.Ctx.CompanyId, null, null, false);   // as ReportsView reads it

        var ds = ReportBuilders.BuildExpiringLots(company, tree, daysAhead: 30, includeExpired: true);
        var rows = ds.Tables["Lots"]!.Rows.Cast<DataRow>().Select(x => $"{x["LotNumber"]} {x["Status"]}");
        Assert.Equal(new[] { "OLD ● Изтекъл", "WEEK ● Критичен", "SOON ● Изтичащ" }, rows);
        Assert.Equal(("1", "2"), (ds.Tables["Header"]!.Rows[0]["ExpiredLots"], ds.Tables["Header"]!.Rows[0]["ExpiringLots"]));

        var withoutExpired = ReportBuilders.BuildExpiringLots(company, tree, daysAhead: 30, includeExpired: false);
        Assert.Equal(2, withoutExpired.Tables["Lots"]!.Rows.Count);
    }

    [Fact]
    public async Task ReportServerClient_AgainstTheStandIn_ReturnsRenderUrl_AndRefusalRaises()
    {
        await using var server = ReportServerApp.Build(["--urls", "http://127.0.0.1:0"]);
        await server.StartAsync();
        var address = server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
        var app = new TestApp(address + "/");
        var (_, company) = app.SignedIn();
        var s = app.NewPartner("Доставчик");
        app.Receive(app.NewItem("Мляко", "M-1"), s, "L-01", 4);
        var client = app.Get<ReportServerClient>();

        var data = ReportBuilders.BuildCurrentStock(company, app.Stock.GetTree(app.Ctx.CompanyId, null, null, false));
        var url = await client.CreateSessionAsync("tekushti.frx", data);

        Assert.StartsWith(address, url.ToString());
        var page = await new HttpClient().GetStringAsync(url);
        Assert.Contains("tekushti.frx", page);
        Assert.Contains("<h2>Stock</h2>", page);
        Assert.Contains("Мляко", page);
        Assert.Contains("L-01", page);

        var refused = await Assert.ThrowsAsync<InvalidOperationException>(() => client.CreateSessionAsync("", data));
        Assert.Contains("400", refused.Message);
    }
}
