using Microsoft.EntityFrameworkCore;

namespace WPFSklad.Data;

/// <summary>
/// Vytvoří DB a provede jednorázové změny pro existující tabulky.
/// Všechny migrace jsou idempotentní (znovu-spustitelné).
/// </summary>
public class DatabaseInitializer
{
    /// <summary>
    /// Safe to run on every start: each step either does nothing on a second run or is guarded.
    /// </summary>
    public void Initialize()
    {
        using var ctx = new AppDbContext();
        ctx.Database.EnsureCreated();

        // Firma UUID — auto-generuje se pro existující firmy bez UUIDu
        try { ctx.Database.ExecuteSqlRaw("ALTER TABLE companies ADD COLUMN uuid TEXT NOT NULL DEFAULT ''"); }
        catch { }
        // Backfill runs before the unique index is created. Every existing row starts with the ''
        // default, and the index would reject those duplicates.
        foreach (var id in ctx.Database.SqlQueryRaw<int>(
            "SELECT Id AS Value FROM companies WHERE Uuid = '' OR Uuid IS NULL").ToList())
        {
            ctx.Database.ExecuteSqlRaw(
                "UPDATE companies SET Uuid = {0} WHERE Id = {1}",
                Guid.NewGuid().ToString(), id);
        }
        ctx.Database.ExecuteSqlRaw(
            "CREATE UNIQUE INDEX IF NOT EXISTS ux_companies_uuid ON companies (Uuid)");
    }
}
