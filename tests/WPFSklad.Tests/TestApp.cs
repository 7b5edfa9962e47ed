/*
 * Builds a test host: each instance writes an appsettings.json into its own new temp directory,
 * registers the warehouse services through AddWarehouseData on that directory, and initializes the
 * database before returning. Helpers then register and sign in a company, and NewItem, NewPartner
 * and Receive take CompanyId and UserId from the UserContext that SignedIn fills. Test
 * parallelization is turned off for the whole assembly.
 */
using Microsoft.Extensions.DependencyInjection;
using WPFSklad.Data;
using WPFSklad.Data.Repositories;
using WPFSklad.Models;
using WPFSklad.Services;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace WPFSklad.Tests;

/// <summary>The program's services as AddWarehouseData builds them, on a fresh SQLite file.</summary>
public sealed class TestApp
{
    public string Dir { get; } = Directory.CreateTempSubdirectory("wpfsklad-").FullName;
    public IServiceProvider Services { get; }

    public TestApp(string reportServerUrl = "http://127.0.0.1:9/")
    {
        // The settings point the database at sklad.db and the report server at the given URL, and
        // AddWarehouseData receives Dir, so each instance works from its own settings file.
        File.WriteAllText(Path.Combine(Dir, "appsettings.json"),
            $$"""{"ConnectionStrings":{"Default":"Data Source=sklad.db"},"ReportServer":{"BaseUrl":"{{reportServerUrl}}"} }""");
        Services = new ServiceCollection().AddWarehouseData(Dir).BuildServiceProvider();
        // Initialization runs inside the constructor, so every helper below works on an already
        // initialized database.
        Get<DatabaseInitializer>().Initialize();
    }

    public T Get<T>() where T : notnull => Services.GetRequiredService<T>();
    public UserContext Ctx => Get<UserContext>();
    public StockRepository Stock => Get<StockRepository>();

    /// <summary>Registers a company with its admin and signs in as it, as RegisterWindow does.</summary>
    public (AppUser, Company) SignedIn(string username = "admin")
    {
        // The company name comes from the username, so "admin" gives "Firma admin".
        var (user, company) = Get<AuthService>().Register(new RegistrationData
            { Username = username, Password = "secret", CompanyName = "Firma " + username, Eik = "123" });
        Ctx.SignIn(user, company);
        return (user, company);
    }

    public int NewItem(string name, string? code = null) =>
        Get<ItemRepository>().Insert(new Item { CompanyId = Ctx.CompanyId, Name = name, Code = code, Unit = MeasureUnit.Kilogram });

    public int NewPartner(string name) =>
        Get<PartnerRepository>().Insert(new Partner { CompanyId = Ctx.CompanyId, Name = name, Eik = "EIK-" + name });

    /// <summary>
    /// Example: Receive(item, supplier, "L1", 3, perPack: 4) asks for 3 packs of 4 at unit price 2,
    /// expiring 100 days from today.
    /// </summary>
    public StockEntryResult Receive(int itemId, int supplierId, string lot, int packs, int perPack = 1,
        int expiresInDays = 100, decimal price = 2m) =>
        Stock.AddEntry(Ctx.CompanyId, Ctx.UserId, new StockEntryRequest
        {
            ItemId = itemId, SupplierId = supplierId, LotNumber = lot, UnitPrice = price,
            PacksCount = packs, ItemsPerPack = perPack, ExpiryDate = DateTime.Today.AddDays(expiresInDays)
        });
}
