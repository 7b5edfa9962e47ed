using System.IO;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using WPFSklad.Data.Repositories;
using WPFSklad.Services;

namespace WPFSklad.Data;

public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Postavke iz appsettings.json, baza (SQLite), repozitoriji i servisi skladišta.
    /// </summary>
    public static IServiceCollection AddWarehouseData(this IServiceCollection services, string? basePath = null)
    {
        basePath ??= AppContext.BaseDirectory;
        IConfiguration cfg = new ConfigurationBuilder()
            .SetBasePath(basePath)
            .AddJsonFile("appsettings.json", optional: false)
            .Build();

        // Relativna putanja baze je uz appsettings.json
        var csb = new SqliteConnectionStringBuilder(cfg.GetConnectionString("Default"));
        csb.DataSource = Path.Combine(basePath, csb.DataSource);
        var cs = csb.ToString();
        AppDbContext.ConnectionString = cs;

        services.AddSingleton(cfg);
        services.AddDbContextFactory<AppDbContext>(o => o.UseSqlite(cs));
        services.AddSingleton<DatabaseInitializer>();
        services.AddSingleton<ItemRepository>();
        services.AddSingleton<PartnerRepository>();
        services.AddSingleton<PrivatePersonRepository>();
        services.AddSingleton<StockRepository>();
        services.AddSingleton<UserRepository>();
        services.AddSingleton<UserContext>();
        services.AddSingleton<AuthService>();
        services.AddSingleton(sp => new ReportServerClient(new HttpClient(), cfg));
        return services;
    }
}
