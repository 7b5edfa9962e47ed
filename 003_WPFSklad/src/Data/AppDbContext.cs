/*
 * Sets up the Entity Framework Core context for the program's SQLite database. It exposes a set
 * for each of seven model types, declares indexes and delete rules in OnModelCreating, and stamps
 * creation times on newly added entities just before each save. Contexts created without a
 * configured provider fall back to the static ConnectionString. Every context registers an
 * interceptor that replaces SQL lower() on each opened connection, so ToLower() comparisons in
 * queries also fold non-ASCII letters.
 */
using System.Data.Common;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using WPFSklad.Models;

namespace WPFSklad.Data;

public class AppDbContext : DbContext
{
    /// <summary>SQLite connection string of the program's database (set from appsettings.json by AddWarehouseData).</summary>
    public static string ConnectionString { get; set; } = "Data Source=wpfsklad.db";

    public AppDbContext() { }

    public AppDbContext(DbContextOptions<AppDbContext> options) : base(options) { }

    protected override void OnConfiguring(DbContextOptionsBuilder options)
    {
        if (!options.IsConfigured) options.UseSqlite(ConnectionString);
        // Added even when options were passed in, so every context gets the Unicode lower()
        // however it was built.
        options.AddInterceptors(UnicodeLower.Instance);
    }

    /// <summary>SQLite's lower() folds only ASCII; searches by ToLower() need it for every letter.</summary>
    private sealed class UnicodeLower : DbConnectionInterceptor
    {
        public static readonly UnicodeLower Instance = new();

        /// <summary>
        /// A function made with CreateFunction exists only on that connection, so it is registered
        /// again after every open and overrides the built-in lower() by name. For example 'ÄBC'
        /// becomes 'äbc', where SQLite's own lower() gives 'Äbc'. A NULL argument stays NULL.
        /// </summary>
        public override void ConnectionOpened(DbConnection connection, ConnectionEndEventData eventData) =>
            ((SqliteConnection)connection).CreateFunction("lower", (string? s) => s?.ToLowerInvariant());

        /// <summary>
        /// The base async callback does not call the sync one. Without this override, connections
        /// opened asynchronously would keep SQLite's ASCII-only lower().
        /// </summary>
        public override Task ConnectionOpenedAsync(DbConnection connection, ConnectionEndEventData eventData,
            CancellationToken cancellationToken = default)
        {
            ConnectionOpened(connection, eventData);
            return Task.CompletedTask;
        }
    }

    public DbSet<Company> Companies => Set<Company>();
    public DbSet<AppUser> Users => Set<AppUser>();
    public DbSet<Partner> Partners => Set<Partner>();
    public DbSet<Item> Items => Set<Item>();
    public DbSet<StockLot> StockLots => Set<StockLot>();
    public DbSet<StockMovement> StockMovements => Set<StockMovement>();
    public DbSet<PrivatePerson> PrivatePersons => Set<PrivatePerson>();

    /// <summary>
    /// Timestamps are filled before the base save so the values end up in the generated INSERT. The
    /// async overload below does the same.
    /// </summary>
    public override int SaveChanges()
    {
        StampTimestamps();
        return base.SaveChanges();
    }

    public override Task<int> SaveChangesAsync(CancellationToken cancellationToken = default)
    {
        StampTimestamps();
        return base.SaveChangesAsync(cancellationToken);
    }

    /// <summary>
    /// Looks only at entries in the Added state whose stamp is still default(DateTime), so a time
    /// the caller set is kept and updates never touch it. All entities added in one save get the
    /// same local time. Types without a case, such as StockLot, are left as they are.
    /// </summary>
    private void StampTimestamps()
    {
        var now = DateTime.Now;
        foreach (var entry in ChangeTracker.Entries())
        {
            if (entry.State != EntityState.Added) continue;

            switch (entry.Entity)
            {
                case Company c when c.CreatedAt == default:         c.CreatedAt = now; break;
                case AppUser u when u.CreatedAt == default:         u.CreatedAt = now; break;
                case Partner p when p.CreatedAt == default:         p.CreatedAt = now; break;
                case Item i when i.CreatedAt == default:            i.CreatedAt = now; break;
                case StockMovement m when m.MovedAt == default:     m.MovedAt   = now; break;
                case PrivatePerson pp when pp.CreatedAt == default: pp.CreatedAt = now; break;
            }
        }
    }

    /// <summary>
    /// Only the partner name index is unique; the code, EIK, item code and private person name
    /// indexes allow duplicates. Deleting a company cascades to its partners and items, and
    /// deleting a manufacturer clears Item.ManufacturerId. Restrict blocks deleting an item that
    /// still has lots, or a user, partner or private person still named in a movement.
    /// </summary>
    protected override void OnModelCreating(ModelBuilder mb)
    {
        // Partner unique per company
        mb.Entity<Partner>()
          .HasIndex(p => new { p.CompanyId, p.Name })
          .IsUnique()
          .HasDatabaseName("UX_partner_name");

        mb.Entity<Partner>()
          .HasIndex(p => new { p.CompanyId, p.Code })
          .HasDatabaseName("UX_partner_code");

        mb.Entity<Partner>()
          .HasIndex(p => new { p.CompanyId, p.Eik })
          .HasDatabaseName("UX_partner_eik");

        mb.Entity<Item>()
          .HasIndex(i => new { i.CompanyId, i.Code })
          .HasDatabaseName("UX_item_code");

        mb.Entity<Partner>()
          .HasOne(p => p.Company)
          .WithMany(c => c.Partners)
          .HasForeignKey(p => p.CompanyId)
          .OnDelete(DeleteBehavior.Cascade);

        mb.Entity<Item>()
          .HasOne(i => i.Company)
          .WithMany(c => c.Items)
          .HasForeignKey(i => i.CompanyId)
          .OnDelete(DeleteBehavior.Cascade);

        mb.Entity<Item>()
          .HasOne(i => i.Manufacturer)
          .WithMany()
          .HasForeignKey(i => i.ManufacturerId)
          .OnDelete(DeleteBehavior.SetNull);

        mb.Entity<StockLot>()
          .HasOne(l => l.Item)
          .WithMany(i => i.Lots)
          .HasForeignKey(l => l.ItemId)
          .OnDelete(DeleteBehavior.Restrict);

        mb.Entity<StockMovement>()
          .HasOne(m => m.User)
          .WithMany()
          .HasForeignKey(m => m.UserId)
          .OnDelete(DeleteBehavior.Restrict);

        // StockMovement: two optional recipient FKs — use explicit FK properties, not shadow props
        mb.Entity<StockMovement>()
          .HasOne(m => m.Partner)
          .WithMany()
          .HasForeignKey(m => m.PartnerId)
          .OnDelete(DeleteBehavior.Restrict);

        mb.Entity<StockMovement>()
          .HasOne(m => m.PrivatePerson)
          .WithMany()
          .HasForeignKey(m => m.PrivatePersonId)
          .OnDelete(DeleteBehavior.Restrict);

        // PrivatePerson unique name
        mb.Entity<PrivatePerson>()
          .HasIndex(pp => new { pp.CompanyId, pp.FullName })
          .HasDatabaseName("UX_private_person_name");
    }
}
