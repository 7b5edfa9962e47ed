/*
 * Maps the warehouse entities to tables and sets how deletes spread between them, with every
 * entity except Company tied to a company. The repositories shown create a new context for each
 * call, so the SaveChanges overrides below run on every write they make. When a stock lot is first
 * inserted, its remaining quantity is recomputed from its packs, whatever value the caller set.
 */
using Microsoft.EntityFrameworkCore;
using WPFSklad.Models;

namespace WPFSklad.Data;

public class AppDbContext : DbContext
{
    public DbSet<Company> Companies => Set<Company>();
    public DbSet<AppUser> Users => Set<AppUser>();
    public DbSet<Partner> Partners => Set<Partner>();
    public DbSet<Item> Items => Set<Item>();
    public DbSet<StockLot> StockLots => Set<StockLot>();
    public DbSet<StockMovement> StockMovements => Set<StockMovement>();
    public DbSet<PrivatePerson> PrivatePersons => Set<PrivatePerson>();

    /// <summary>
    /// Only lots in state Added are touched, so a modified lot keeps the RemainingQty that AddEntry
    /// or AddOut computed. For a new lot of 3 packs × 12 items, RemainingQty becomes 36.
    /// </summary>
    public override int SaveChanges()
    {
        foreach (var e in ChangeTracker.Entries<StockLot>())
        {
            if (e.State is EntityState.Added)
                e.Entity.RemainingQty = e.Entity.PacksCount * e.Entity.ItemsPerPack;
        }
        return base.SaveChanges();
    }

    /// <summary>
    /// Repeats the SaveChanges rule, so async saves give new lots the same RemainingQty.
    /// </summary>
    public override Task<int> SaveChangesAsync(CancellationToken cancellationToken = default)
    {
        foreach (var e in ChangeTracker.Entries<StockLot>())
        {
            if (e.State is EntityState.Added)
                e.Entity.RemainingQty = e.Entity.PacksCount * e.Entity.ItemsPerPack;
        }
        return base.SaveChangesAsync(cancellationToken);
    }

    protected override void OnModelCreating(ModelBuilder mb)
    {
        mb.Entity<Company>(e =>
        {
            // Only one company may have a given Ico; a second insert with the same value fails in
            // the database.
            e.HasIndex(c => c.Ico).IsUnique();
        });

        mb.Entity<AppUser>(e =>
        {
            // Deleting a company cascades to its users here, and below to its partners, items,
            // private persons, lots and movements.
            e.HasOne(u => u.Company)
             .WithMany(c => c.Users)
             .HasForeignKey(u => u.CompanyId)
             .OnDelete(DeleteBehavior.Cascade);
            // Usernames are unique only within a company, so two companies may each have the same
            // username.
            e.HasIndex(u => new { u.CompanyId, u.Username }).IsUnique();
        });

        mb.Entity<Partner>(e =>
        {
            e.HasOne(p => p.Company)
             .WithMany(c => c.Partners)
             .HasForeignKey(p => p.CompanyId)
             .OnDelete(DeleteBehavior.Cascade);
            e.HasIndex(p => new { p.CompanyId, p.Name });
        });

        mb.Entity<Item>(e =>
        {
            e.HasOne(i => i.Company)
             .WithMany(c => c.Items)
             .HasForeignKey(i => i.CompanyId)
             .OnDelete(DeleteBehavior.Cascade);
            // Deleting the referenced manufacturer sets ManufacturerId to null on its items and
            // keeps the items.
            e.HasOne(i => i.Manufacturer)
             .WithMany()
             .HasForeignKey(i => i.ManufacturerId)
             .OnDelete(DeleteBehavior.SetNull);
            e.HasIndex(i => new { i.CompanyId, i.ItemCode }).IsUnique();
        });

        mb.Entity<PrivatePerson>(e =>
        {
            e.HasOne<Company>()
             .WithMany()
             .HasForeignKey(p => p.CompanyId)
             .OnDelete(DeleteBehavior.Cascade);
            e.HasIndex(p => new { p.CompanyId, p.FullName });
        });

        mb.Entity<StockLot>(e =>
        {
            e.HasOne(l => l.Company)
             .WithMany(c => c.StockLots)
             .HasForeignKey(l => l.CompanyId)
             .OnDelete(DeleteBehavior.Cascade);
            // Restrict: the database rejects deleting an item that still has lots, so SaveChanges
            // throws in ItemRepository.Delete for such an item.
            e.HasOne(l => l.Item)
             .WithMany(i => i.StockLots)
             .HasForeignKey(l => l.ItemId)
             .OnDelete(DeleteBehavior.Restrict);
            e.HasOne(l => l.Supplier)
             .WithMany()
             .HasForeignKey(l => l.SupplierId)
             .OnDelete(DeleteBehavior.Restrict);
            e.HasOne(l => l.User)
             .WithMany()
             .HasForeignKey(l => l.UserId)
             .OnDelete(DeleteBehavior.Restrict);
            // Lot numbers are unique per company and item, and AddEntry uses this same key to
            // decide whether to top up a lot or create one.
            e.HasIndex(l => new { l.CompanyId, l.ItemId, l.LotNumber }).IsUnique();
        });

        mb.Entity<StockMovement>(e =>
        {
            e.HasOne<Company>()
             .WithMany(c => c.StockMovements)
             .HasForeignKey(m => m.CompanyId)
             .OnDelete(DeleteBehavior.Cascade);
            // Deleting a lot also deletes its movement history.
            e.HasOne(m => m.Lot)
             .WithMany(l => l.StockMovements)
             .HasForeignKey(m => m.LotId)
             .OnDelete(DeleteBehavior.Cascade);
            // A partner, private person or user named on a movement cannot be deleted while that
            // movement exists.
            e.HasOne(m => m.Partner)
             .WithMany()
             .HasForeignKey(m => m.PartnerId)
             .OnDelete(DeleteBehavior.Restrict);
            e.HasOne(m => m.PrivatePerson)
             .WithMany()
             .HasForeignKey(m => m.PrivatePersonId)
             .OnDelete(DeleteBehavior.Restrict);
            e.HasOne(m => m.User).WithMany()
             .HasForeignKey(m => m.UserId)
             .OnDelete(DeleteBehavior.Restrict);
            e.HasIndex(m => new { m.CompanyId, m.DocNo });
        });
    }
}
