/*
 * Records stock receipts and issues against lots and builds the views behind the receipt and
 * dispatch cards. A receipt finds or creates the lot keyed by company, item and lot number, adds
 * quantity to it and writes an In movement. An issue checks the recipient, reduces the lot's
 * remaining quantity and writes an Out movement. Each operation uses its own context and saves the
 * lot change and the movement in one SaveChanges. The card builders reload a movement with its
 * lot, item, people and company and copy them into a view object.
 */
using Microsoft.EntityFrameworkCore;
using WPFSklad.Models;

namespace WPFSklad.Data.Repositories;

// Strom Itemy → Lots pro UI.
public class StockTreeItem
{
    public int ItemId { get; set; }
    public string ItemName { get; set; } = "";
    public string ItemCode { get; set; } = "";
    public MeasureUnit Unit { get; set; }
    public string? ManufacturerName { get; set; }
    public string? PhotoPath { get; set; }
    public decimal TotalQty { get; set; }
    public List<StockLotView> Lots { get; set; } = new();
}

/// <summary>
/// A flat copy of a lot that carries its supplier's name, as FindLot returns it, so callers need no
/// navigation properties.
/// </summary>
public class StockLotView
{
    public int Id { get; set; }
    public int ItemId { get; set; }
    public int SupplierId { get; set; }
    public string SupplierName { get; set; } = "";
    public string LotNumber { get; set; } = "";
    public decimal UnitPrice { get; set; }
    public int PacksCount { get; set; }
    public int ItemsPerPack { get; set; }
    /// <summary>
    /// This is decimal while the pack counts are integers, because AddOut may issue fractional
    /// quantities.
    /// </summary>
    public decimal RemainingQty { get; set; }
    public DateTime EntryDate { get; set; }
    public DateTime ExpiryDate { get; set; }
}

/// <summary>
/// Input to AddEntry. PacksCount and ItemsPerPack must both be positive, and their product is the
/// quantity received.
/// </summary>
public class StockEntryRequest
{
    public int ItemId { get; set; }
    public int SupplierId { get; set; }
    public string LotNumber { get; set; } = "";
    public decimal UnitPrice { get; set; }
    public int PacksCount { get; set; }
    public int ItemsPerPack { get; set; }
    public DateTime ExpiryDate { get; set; }
    public string? Notes { get; set; }
}

/// <summary>
/// LotId and MovementId are database ids, read only after AddEntry has saved.
/// </summary>
public class StockEntryResult
{
    public int LotId { get; set; }
    public int MovementId { get; set; }
    public string DocNo { get; set; } = "";
}

public class StockOutResult
{
    public int MovementId { get; set; }
    public string DocNo { get; set; } = "";
}

public class MovementView
{
    public int Id { get; set; }
    public DateTime MovedAt { get; set; }
    public StockMovementType MovementType { get; set; }
    public int ItemId { get; set; }
    public string ItemName { get; set; } = "";
    public MeasureUnit Unit { get; set; }
    public string? ItemPhotoPath { get; set; }
    public int LotId { get; set; }
    public string LotNumber { get; set; } = "";
    public decimal Qty { get; set; }
    public string DocNo { get; set; } = "";
    public RecipientKind? RecipientKind { get; set; }
    public string? CounterpartyName { get; set; }
    public string? CounterpartyKindDisplay { get; set; }
    public string UserName { get; set; } = "";
    public string? Notes { get; set; }
}

/// <summary>
/// Input to AddOut. Only the id that matches RecipientKind is stored; the other one is saved as
/// null.
/// </summary>
public class StockOutRequest
{
    public int LotId { get; set; }
    public decimal Qty { get; set; }
    /// <summary>
    /// Defaults to a partner recipient, so PartnerId must be set unless RecipientKind is changed.
    /// </summary>
    public RecipientKind RecipientKind { get; set; } = WPFSklad.Models.RecipientKind.Partner;
    public int? PartnerId { get; set; }
    public int? PrivatePersonId { get; set; }
    public string DocNo { get; set; } = "";
    public string? Notes { get; set; }
}

// Otočná karta - Příjemka
public class GoodsReceiptView
{
    public string DocNo { get; set; } = "";
    public DateTime MovedAt { get; set; }
    /// <summary>
    /// GetGoodsReceipt loads the company separately, and all entity fields hold objects detached
    /// from that call's context.
    /// </summary>
    public Company Company { get; set; } = null!;
    public Partner Supplier { get; set; } = null!;
    public AppUser ReceivedBy { get; set; } = null!;
    public Item Item { get; set; } = null!;
    public StockLot Lot { get; set; } = null!;
    public decimal Qty { get; set; }
    public string? Notes { get; set; }
    public string? ManufacturerName { get; set; }
}

// Otočná karta - Výdejka
public class DispatchNoteView
{
    public string DocNo { get; set; } = "";
    public DateTime MovedAt { get; set; }
    public Company Company { get; set; } = null!;
    public AppUser IssuedBy { get; set; } = null!;
    public Item Item { get; set; } = null!;
    public StockLot Lot { get; set; } = null!;
    public decimal Qty { get; set; }
    public string? Notes { get; set; }
    public RecipientKind RecipientKind { get; set; }
    public Partner? RecipientPartner { get; set; }
    public PrivatePerson? RecipientPerson { get; set; }
    public string? ManufacturerName { get; set; }
}

public class StockRepository
{
    /// <summary>
    /// Looks up a lot by the same company, item and lot-number key that AddEntry uses, and returns
    /// null when no such lot exists.
    /// </summary>
    public StockLotView? FindLot(int companyId, int itemId, string lotNumber)
    {
        using var ctx = new AppDbContext();
        var lot = ctx.StockLots.Include(l => l.Item).Include(l => l.Supplier)
            .FirstOrDefault(l => l.CompanyId == companyId && l.ItemId == itemId && l.LotNumber == lotNumber);
        if (lot == null) return null;
        return new StockLotView
        {
            Id = lot.Id,
            ItemId = lot.ItemId,
            SupplierId = lot.SupplierId,
            SupplierName = lot.Supplier.Name,
            LotNumber = lot.LotNumber,
            UnitPrice = lot.UnitPrice,
            PacksCount = lot.PacksCount,
            ItemsPerPack = lot.ItemsPerPack,
            RemainingQty = lot.RemainingQty,
            EntryDate = lot.EntryDate,
            ExpiryDate = lot.ExpiryDate
        };
    }

    public StockEntryResult AddEntry(int companyId, int userId, StockEntryRequest req)
    {
        // Both counts are checked before any database work, so a zero or negative entry never
        // opens a context.
        if (req.PacksCount <= 0) throw new ArgumentException("Počet balení musí být kladný.");
        if (req.ItemsPerPack <= 0) throw new ArgumentException("Počet kusů v balení musí být kladný.");

        using var ctx = new AppDbContext();

        // The supplier must belong to the company and be flagged IsSupplier; otherwise the entry
        // is rejected before anything changes.
        var supplier = ctx.Partners.FirstOrDefault(p => p.CompanyId == companyId && p.Id == req.SupplierId)
            ?? throw new InvalidOperationException("Dodavatel nenalezen.");
        if (!supplier.IsSupplier)
            throw new InvalidOperationException($"Partner '{supplier.Name}' není označen jako dodavatel.");

        var item = ctx.Items.FirstOrDefault(i => i.CompanyId == companyId && i.Id == req.ItemId)
            ?? throw new InvalidOperationException("Položka nenalezena.");

        var now = DateTime.UtcNow;
        // An existing lot with the same number is topped up instead of being duplicated, in line
        // with the unique index on CompanyId, ItemId and LotNumber.
        var lot = ctx.StockLots.FirstOrDefault(l => l.CompanyId == companyId && l.ItemId == req.ItemId
                                                  && l.LotNumber == req.LotNumber);
        if (lot == null)
        {
            // New lot: the SaveChanges override recomputes the same RemainingQty for added lots,
            // so 2 packs × 50 gives 100 either way.
            lot = new StockLot
            {
                CompanyId = companyId,
                ItemId = req.ItemId,
                SupplierId = req.SupplierId,
                LotNumber = req.LotNumber,
                UnitPrice = req.UnitPrice,
                PacksCount = req.PacksCount,
                ItemsPerPack = req.ItemsPerPack,
                RemainingQty = req.PacksCount * req.ItemsPerPack,
                EntryDate = now,
                ExpiryDate = req.ExpiryDate,
                UserId = userId
            };
            ctx.StockLots.Add(lot);
        }
        else
        {
            // Top-up: the packs are added, and the supplier, price, pack size, expiry and user
            // take the values of this entry. A lot with 2 packs of 10 and 15 remaining that
            // receives 3 packs of 10 ends with 5 packs and 45 remaining.
            lot.SupplierId = req.SupplierId;
            lot.UnitPrice = req.UnitPrice;
            lot.PacksCount += req.PacksCount;
            lot.ItemsPerPack = req.ItemsPerPack;
            lot.RemainingQty += req.PacksCount * req.ItemsPerPack;
            lot.ExpiryDate = req.ExpiryDate;
            lot.UserId = userId;
        }

        // The number has the form I-{item code}-{lot}-{n}, where n is one more than the In
        // movements already on the lot, so item B12, lot L7 with two earlier receipts gives
        // I-B12-L7-3. The count runs before SaveChanges, so for a new lot it uses the lot's
        // unsaved Id.
        var docNo = $"I-{item.ItemCode}-{req.LotNumber}-{ctx.StockMovements.Count(m => m.LotId == lot.Id && m.MovementType == StockMovementType.In) + 1}";
        // Lot is set through the navigation property instead of LotId, so EF inserts a new lot
        // first and fills in the movement's LotId in the same save.
        var mv = new StockMovement
        {
            CompanyId = companyId,
            Lot = lot,
            MovementType = StockMovementType.In,
            Qty = req.PacksCount * req.ItemsPerPack,
            DocNo = docNo,
            UserId = userId,
            MovedAt = now,
            Notes = req.Notes
        };
        ctx.StockMovements.Add(mv);
        ctx.SaveChanges();

        return new StockEntryResult { LotId = lot.Id, MovementId = mv.Id, DocNo = docNo };
    }

    public StockOutResult AddOut(int companyId, int userId, StockOutRequest req)
    {
        // Only positive quantities are accepted; zero or a negative value throws before any
        // lookup.
        if (req.Qty <= 0) throw new ArgumentException("Množství musí být kladné.");

        using var ctx = new AppDbContext();

        // The recipient must exist in the company: for Partner it must be a partner flagged
        // IsCustomer, and for any other kind it must be a private person.
        if (req.RecipientKind == WPFSklad.Models.RecipientKind.Partner)
        {
            if (req.PartnerId == null) throw new InvalidOperationException("Vyberte odběratele.");
            var partner = ctx.Partners.FirstOrDefault(p => p.CompanyId == companyId && p.Id == req.PartnerId)
                ?? throw new InvalidOperationException("Partner nenalezen.");
            if (!partner.IsCustomer)
                throw new InvalidOperationException($"Partner '{partner.Name}' není označen jako odběratel.");
        }
        else
        {
            if (req.PrivatePersonId == null) throw new InvalidOperationException("Vyberte fyzickou osobu.");
            var person = ctx.PrivatePersons.FirstOrDefault(p => p.CompanyId == companyId && p.Id == req.PrivatePersonId)
                ?? throw new InvalidOperationException("Fyzická osoba nenalezena.");
        }

        // Item is included so that the shortage message can show its unit.
        var lot = ctx.StockLots.Include(l => l.Item).FirstOrDefault(l => l.CompanyId == companyId && l.Id == req.LotId)
            ?? throw new InvalidOperationException("Šarže nenalezena.");

        // An issue may not exceed what is left: with 10 remaining, a request for 12 throws and a
        // request for 4 leaves 6.
        if (lot.RemainingQty < req.Qty)
            throw new InvalidOperationException(
                $"Na skladě je pouze {lot.RemainingQty} {lot.Item.Unit.ToDisplay()}, " +
                $"výdej {req.Qty} ti nelze.");

        lot.RemainingQty -= req.Qty;
        lot.UserId = userId;

        // DocNo is taken from the request unchanged, unlike AddEntry, which builds its own.
        var mv = new StockMovement
        {
            CompanyId = companyId,
            LotId = lot.Id,
            MovementType = StockMovementType.Out,
            Qty = req.Qty,
            DocNo = req.DocNo,
            RecipientKind = req.RecipientKind,
            PartnerId = req.RecipientKind == WPFSklad.Models.RecipientKind.Partner ? req.PartnerId : null,
            PrivatePersonId = req.RecipientKind == WPFSklad.Models.RecipientKind.PrivatePerson ? req.PrivatePersonId : null,
            UserId = userId,
            MovedAt = DateTime.UtcNow,
            Notes = req.Notes
        };
        ctx.StockMovements.Add(mv);
        // The decrement of the lot and the new movement are written in one SaveChanges call.
        ctx.SaveChanges();

        return new StockOutResult { MovementId = mv.Id, DocNo = req.DocNo };
    }

    /// <summary>
    /// Returns null for a missing id, for another company's movement and for any movement that is
    /// not of type In.
    /// </summary>
    public GoodsReceiptView? GetGoodsReceipt(int companyId, int movementId)
    {
        using var ctx = new AppDbContext();
        var m = ctx.StockMovements
            .Include(m => m.Lot).ThenInclude(l => l.Item).ThenInclude(i => i.Manufacturer)
            .Include(m => m.Lot).ThenInclude(l => l.Supplier)
            .Include(m => m.User)
            .FirstOrDefault(m => m.Id == movementId && m.CompanyId == companyId && m.MovementType == StockMovementType.In);
        if (m == null) return null;
        // The company is read separately, and First throws if companyId has no company row.
        var c = ctx.Companies.First(c => c.Id == companyId);
        return new GoodsReceiptView
        {
            DocNo = m.DocNo,
            MovedAt = m.MovedAt,
            Company = c,
            Supplier = m.Lot.Supplier,
            ReceivedBy = m.User,
            Item = m.Lot.Item,
            Lot = m.Lot,
            Qty = m.Qty,
            Notes = m.Notes,
            ManufacturerName = m.Lot.Item.Manufacturer?.Name
        };
    }

    /// <summary>
    /// Mirrors GetGoodsReceipt for Out movements and loads the partner and private-person
    /// recipients instead of the supplier.
    /// </summary>
    public DispatchNoteView? GetDispatchNote(int companyId, int movementId)
    {
        using var ctx = new AppDbContext();
        var m = ctx.StockMovements
            .Include(m => m.Lot).ThenInclude(l => l.Item).ThenInclude(i => i.Manufacturer)
            .Include(m => m.User)
            .Include(m => m.Partner)
            .Include(m => m.PrivatePerson)
            .FirstOrDefault(m => m.Id == movementId && m.CompanyId == companyId && m.MovementType == StockMovementType.Out);
        if (m == null) return null;
        var c = ctx.Companies.First(c => c.Id == companyId);
        // A movement stored without a recipient kind is shown as having a partner recipient.
        return new DispatchNoteView
        {
            DocNo = m.DocNo,
            MovedAt = m.MovedAt,
            Company = c,
            IssuedBy = m.User,
            Item = m.Lot.Item,
            Lot = m.Lot,
            Qty = m.Qty,
            Notes = m.Notes,
            RecipientKind = m.RecipientKind ?? WPFSklad.Models.RecipientKind.Partner,
            RecipientPartner = m.Partner,
            RecipientPerson = m.PrivatePerson,
            ManufacturerName = m.Lot.Item.Manufacturer?.Name
        };
    }
}
