/*
 * Runs stock operations for one company through Entity Framework: a filtered tree of items and
 * lots, a capped movement log, lot lookup, goods entry, goods issue, lot removal, and gathering
 * the data for receipt and dispatch documents. Every method opens its own context from the factory
 * and disposes it before returning, so any entities it hands back are detached. Entry and issue
 * each run in a transaction that changes a lot, assigns a document number counted per company,
 * movement type and calendar year, and inserts one movement.
 */
using Microsoft.EntityFrameworkCore;
using WPFSklad.Models;

namespace WPFSklad.Data.Repositories;

public class StockRepository
{
    private readonly IDbContextFactory<AppDbContext> _factory;

    public StockRepository(IDbContextFactory<AppDbContext> factory) => _factory = factory;

    /// <summary>
    /// Артикули с техните партиди. field: "Code", "Name", "Lot" или null (код, име и партиден №).
    /// </summary>
    public IReadOnlyList<StockTreeItem> GetTree(int companyId, string? term, string? field, bool includeZeroQty)
    {
        using var ctx = _factory.CreateDbContext();
        // Each item is loaded with its manufacturer and all of its lots and their suppliers. The
        // lot-level filtering further down then works in memory on these collections.
        var q = ctx.Items.AsNoTracking()
            .Where(i => i.CompanyId == companyId)
            .Include(i => i.Manufacturer)
            .Include(i => i.Lots).ThenInclude(l => l.Supplier)
            .AsQueryable();

        // A null term becomes empty, and an empty t adds no query filter. A term combined with a
        // field value other than the four handled ones also adds no filter.
        var t = (term ?? "").Trim().ToLower();
        if (!string.IsNullOrEmpty(t) && field == "Code")
            q = q.Where(i => i.Code!.ToLower().Contains(t));
        else if (!string.IsNullOrEmpty(t) && field == "Name")
            q = q.Where(i => i.Name.ToLower().Contains(t));
        else if (!string.IsNullOrEmpty(t) && field == "Lot")
            q = q.Where(i => i.Lots.Any(l => l.LotNumber.ToLower().Contains(t)));
        else if (!string.IsNullOrEmpty(t) && field == null)
            q = q.Where(i => i.Code!.ToLower().Contains(t) || i.Name.ToLower().Contains(t)
                          || i.Lots.Any(l => l.LotNumber.ToLower().Contains(t)));

        // Items are sorted by code, with name breaking ties.
        var items = q.OrderBy(i => i.Code).ThenBy(i => i.Name).ToList();

        var result = new List<StockTreeItem>();
        foreach (var i in items)
        {
            var lots = i.Lots.ToList();
            // When t is empty this is always true, because every string contains the empty string.
            bool itemMatched = (i.Code ?? "").ToLower().Contains(t) || i.Name.ToLower().Contains(t);
            // Lots are narrowed to matching lot numbers only when searching by lot, or in the
            // all-field search when the item's code and name don't match. For example, the term
            // "a1" on an item named "Bolt" keeps only lots whose number contains "a1", but on an
            // item coded "A1-B" it keeps every lot.
            if (!string.IsNullOrEmpty(t) && (field == "Lot" || (field == null && !itemMatched)))
                lots = lots.Where(l => l.LotNumber.ToLower().Contains(t)).ToList();
            // Lots with zero or negative remaining quantity are dropped unless includeZeroQty is
            // set.
            if (!includeZeroQty)
                lots = lots.Where(l => l.RemainingQty > 0).ToList();
            // Only when there is no search term is an item whose lots sum to zero or less skipped
            // entirely. During a search, an item can still appear with an empty lot list. The sum
            // here is over all of the item's lots, not the filtered ones.
            if (string.IsNullOrEmpty(t) && !includeZeroQty && i.Lots.Sum(l => l.RemainingQty) <= 0)
                continue;

            var treeItem = new StockTreeItem
            {
                ItemId = i.Id,
                ItemName = i.Name,
                ItemCode = i.Code,
                Unit = i.Unit,
                ManufacturerName = i.Manufacturer?.Name,
                PhotoPath = i.PhotoPath,
                TotalQty = lots.Sum(l => l.RemainingQty),
                Lots = lots.Select(l => new StockLotView
                {
                    Id = l.Id,
                    ItemId = l.ItemId,
                    SupplierId = l.SupplierId,
                    SupplierName = l.Supplier.Name,
                    LotNumber = l.LotNumber,
                    UnitPrice = l.UnitPrice,
                    PacksCount = l.PacksCount,
                    ItemsPerPack = l.ItemsPerPack,
                    RemainingQty = l.RemainingQty,
                    EntryDate = l.EntryDate,
                    ExpiryDate = l.ExpiryDate
                }).OrderBy(l => l.LotNumber).ToList()
            };
            result.Add(treeItem);
        }
        return result;
    }

    public IReadOnlyList<MovementView> GetMovements(
        int companyId,
        DateTime? fromInclusive,
        DateTime? toExclusive,
        StockMovementType? type,
        string? term)
    {
        using var ctx = _factory.CreateDbContext();
        var q = ctx.StockMovements.AsNoTracking()
            .Where(m => m.CompanyId == companyId);

        // fromInclusive and toExclusive form a half-open range. Passing the following midnight as
        // toExclusive covers a whole day without overlap.
        if (fromInclusive != null) q = q.Where(m => m.MovedAt >= fromInclusive.Value);
        if (toExclusive != null)   q = q.Where(m => m.MovedAt < toExclusive.Value);
        if (type != null)          q = q.Where(m => m.MovementType == type.Value);

        if (!string.IsNullOrWhiteSpace(term))
        {
            // The term is matched against the item's code and name, the lot number, and the
            // partner or private person, whichever is present.
            var t = term.Trim().ToLower();
            q = q.Where(m => m.Lot.Item.Code!.ToLower().Contains(t)
                          || m.Lot.Item.Name.ToLower().Contains(t)
                          || m.Lot.LotNumber.ToLower().Contains(t)
                          || (m.Partner != null && m.Partner.Name.ToLower().Contains(t))
                          || (m.PrivatePerson != null && m.PrivatePerson.FullName.ToLower().Contains(t)));
        }

        // Returns newest first by Id, capped at 2000 rows. The projection runs in the query, so
        // only the columns needed for the view are read.
        return q.OrderByDescending(m => m.Id).Take(2000).Select(m => new MovementView
        {
            Id = m.Id,
            MovedAt = m.MovedAt,
            MovementType = m.MovementType,
            ItemId = m.Lot.ItemId,
            ItemName = m.Lot.Item.Name,
            Unit = m.Lot.Item.Unit,
            ItemPhotoPath = m.Lot.Item.PhotoPath,
            LotId = m.LotId,
            LotNumber = m.Lot.LotNumber,
            Qty = m.Qty,
            DocNo = m.DocNo,
            RecipientKind = m.RecipientKind,
            CounterpartyName = m.RecipientKind == RecipientKind.PrivatePerson
                ? (m.PrivatePerson != null ? m.PrivatePerson.FullName : null)
                : (m.Partner != null ? m.Partner.Name : null),
            CounterpartyKindDisplay = m.RecipientKind == RecipientKind.PrivatePerson
                ? "Частно лице"
                : (m.RecipientKind == RecipientKind.Partner ? "Партньор" : null),
            UserName = m.User.FullName ?? m.User.Username,
            Notes = m.Notes
        }).ToList();
    }

    public StockLotView? FindLot(int companyId, int itemId, string lotNumber)
    {
        // A blank lot number returns null before any query runs.
        if (string.IsNullOrWhiteSpace(lotNumber)) return null;
        using var ctx = _factory.CreateDbContext();
        // All lots of the item are read, and the comparison runs in memory against the trimmed
        // request, ignoring case. The first match wins.
        var lot = ctx.StockLots
            .AsNoTracking()
            .Where(l => l.CompanyId == companyId && l.ItemId == itemId)
            .Select(l => new
            {
                l.Id,
                l.ItemId,
                l.SupplierId,
                l.LotNumber,
                l.UnitPrice,
                l.PacksCount,
                l.ItemsPerPack,
                l.RemainingQty,
                l.EntryDate,
                l.ExpiryDate
            })
            .ToList()
            .FirstOrDefault(l =>
                string.Equals(l.LotNumber, lotNumber.Trim(), StringComparison.OrdinalIgnoreCase));
        if (lot == null) return null;
        // The supplier name comes from a second query and becomes empty when no partner has that
        // id.
        var supplierName = ctx.Partners
            .AsNoTracking()
            .Where(p => p.Id == lot.SupplierId)
            .Select(p => p.Name)
            .FirstOrDefault() ?? "";
        return new StockLotView
        {
            Id = lot.Id,
            ItemId = lot.ItemId,
            SupplierId = lot.SupplierId,
            SupplierName = supplierName,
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
        using var ctx = _factory.CreateDbContext();
        // The lot change, the document-number lookup and the movement insert share this
        // transaction. If an exception escapes before Commit, disposal rolls everything back.
        using var tx = ctx.Database.BeginTransaction();

        string lotKey = req.LotNumber.Trim();
        // Matches lots the same way as FindLot: all lots of the item are loaded and the trimmed
        // number is compared in memory, ignoring case.
        var existing = ctx.StockLots
            .Where(l => l.CompanyId == companyId && l.ItemId == req.ItemId)
            .ToList()
            .FirstOrDefault(l => string.Equals(l.LotNumber, lotKey, StringComparison.OrdinalIgnoreCase));
        // The cast makes the multiplication decimal rather than int, so a large packs-times-items
        // product does not overflow. For example, 2 packs of 50 give 100.
        decimal totalQty = (decimal)req.PacksCount * req.ItemsPerPack;
        int lotId;

        // Topping up an existing lot adds to its packs and remaining quantity and overwrites its
        // supplier and expiry date. UnitPrice, ItemsPerPack and EntryDate keep the values first
        // recorded.
        if (existing != null)
        {
            var lot = ctx.StockLots.First(l => l.Id == existing.Id);
            lot.PacksCount += req.PacksCount;
            lot.RemainingQty += totalQty;
            lot.SupplierId = req.SupplierId;
            lot.ExpiryDate = req.ExpiryDate;
            // The tracked lot's changes are written by the SaveChanges that also inserts the
            // movement.
            lotId = lot.Id;
        }
        else
        {
            var lot = new StockLot
            {
                CompanyId = companyId,
                ItemId = req.ItemId,
                SupplierId = req.SupplierId,
                LotNumber = req.LotNumber.Trim(),
                UnitPrice = req.UnitPrice,
                PacksCount = req.PacksCount,
                ItemsPerPack = req.ItemsPerPack,
                RemainingQty = totalQty,
                EntryDate = DateTime.Now,
                ExpiryDate = req.ExpiryDate
            };
            ctx.StockLots.Add(lot);
            // Saved immediately so the generated lot Id is available for the movement's LotId.
            ctx.SaveChanges();
            lotId = lot.Id;
        }

        // The document number is one more than the highest numeric suffix among this company's
        // entry documents of the current year that carry the СР/year/ prefix. An empty year gives
        // 0 + 1, and suffixes that fail to parse count as 0. So the first number is 00001, and
        // 00042 follows 00041.
        int year = DateTime.Now.Year;
        DateTime yearStart = new DateTime(year, 1, 1);
        DateTime yearEnd = yearStart.AddYears(1);
        string prefix = $"СР/{year}/";
        int next = ctx.StockMovements.Where(m =>
            m.CompanyId == companyId && m.MovementType == StockMovementType.In
            && m.MovedAt >= yearStart && m.MovedAt < yearEnd && m.DocNo!.StartsWith(prefix))
            .Select(m => m.DocNo!).AsEnumerable()
            .Select(d => int.TryParse(d[prefix.Length..], out var n) ? n : 0)
            .DefaultIfEmpty().Max() + 1;
        // D5 pads with zeros to five digits. Numbers from 100000 upward are simply longer.
        string docNo = $"{prefix}{next:D5}";

        // PartnerId records the supplier, and RecipientKind stays unset. Blank notes are replaced
        // by a fixed default text.
        var movement = new StockMovement
        {
            CompanyId = companyId,
            LotId = lotId,
            MovementType = StockMovementType.In,
            Qty = totalQty,
            DocNo = docNo,
            PartnerId = req.SupplierId,
            UserId = userId,
            MovedAt = DateTime.Now,
            Notes = string.IsNullOrWhiteSpace(req.Notes) ? "Заприходяване" : req.Notes
        };
        ctx.StockMovements.Add(movement);
        ctx.SaveChanges();

        // Committed only after the movement is saved, so the lot and the movement become visible
        // together.
        tx.Commit();
        return new StockEntryResult { LotId = lotId, MovementId = movement.Id, DocNo = docNo };
    }

    public StockOutResult AddOut(int companyId, int userId, StockOutRequest req)
    {
        // Checked before any context is opened, so a zero or negative quantity never reaches the
        // database.
        if (req.Qty <= 0) throw new InvalidOperationException("Количеството трябва да е по-голямо от 0");

        using var ctx = _factory.CreateDbContext();
        using var tx = ctx.Database.BeginTransaction();

        // The company filter means a lot id from another company is treated as not found, and both
        // cases throw.
        var lot = ctx.StockLots.FirstOrDefault(l => l.Id == req.LotId && l.CompanyId == companyId)
                  ?? throw new InvalidOperationException("Партидата не е намерена");

        // Issuing exactly the remaining amount is allowed and leaves the lot at zero. With 10
        // remaining, a Qty of 10 passes, while 10.5 throws with the available amount in the
        // message.
        if (req.Qty > lot.RemainingQty)
            throw new InvalidOperationException($"Недостатъчно количество. Налично: {lot.RemainingQty}");

        lot.RemainingQty -= req.Qty;

        string docNo;
        // A supplied number is stored after trimming. Otherwise the number is counted as in
        // AddEntry, but over issue movements with the ЕБ/year/ prefix.
        if (!string.IsNullOrWhiteSpace(req.DocNo))
        {
            docNo = req.DocNo.Trim();
        }
        else
        {
            int year = DateTime.Now.Year;
            DateTime yearStart = new DateTime(year, 1, 1);
            DateTime yearEnd = yearStart.AddYears(1);
            string prefix = $"ЕБ/{year}/";
            int next = ctx.StockMovements.Where(m =>
                m.CompanyId == companyId && m.MovementType == StockMovementType.Out
                && m.MovedAt >= yearStart && m.MovedAt < yearEnd && m.DocNo!.StartsWith(prefix))
                .Select(m => m.DocNo!).AsEnumerable()
                .Select(d => int.TryParse(d[prefix.Length..], out var n) ? n : 0)
                .DefaultIfEmpty().Max() + 1;
            docNo = $"{prefix}{next:D5}";
        }

        var movement = new StockMovement
        {
            CompanyId = companyId,
            LotId = req.LotId,
            MovementType = StockMovementType.Out,
            Qty = req.Qty,
            DocNo = docNo,
            RecipientKind = req.RecipientKind,
            PartnerId = req.PartnerId,
            PrivatePersonId = req.PrivatePersonId,
            UserId = userId,
            MovedAt = DateTime.Now,
            Notes = req.Notes
        };
        ctx.StockMovements.Add(movement);
        // One SaveChanges writes the reduced RemainingQty and the new movement together, before
        // Commit.
        ctx.SaveChanges();
        tx.Commit();

        return new StockOutResult { MovementId = movement.Id, DocNo = docNo };
    }

    /// <summary>Изтрива цялата партида заедно с движенията ѝ.</summary>
    public void DeleteLot(int companyId, int lotId)
    {
        using var ctx = _factory.CreateDbContext();
        // The company filter makes a lot id from another company behave like an unknown id. Both
        // return without error.
        var lot = ctx.StockLots.FirstOrDefault(l => l.Id == lotId && l.CompanyId == companyId);
        if (lot == null) return;
        ctx.StockLots.Remove(lot);
        ctx.SaveChanges();
    }

    public GoodsReceiptView? GetGoodsReceipt(int companyId, int movementId)
    {
        using var ctx = _factory.CreateDbContext();
        // Only entry movements of this company qualify, so passing the id of an issue movement
        // returns null.
        var movement = ctx.StockMovements.AsNoTracking()
            .FirstOrDefault(x => x.Id == movementId
                              && x.CompanyId == companyId
                              && x.MovementType == StockMovementType.In);
        if (movement == null) return null;

        // Each related row is read in its own untracked query. A missing lot, item, supplier,
        // company or user makes the whole result null rather than partly filled.
        var lot = ctx.StockLots.AsNoTracking().FirstOrDefault(l => l.Id == movement.LotId);
        if (lot == null) return null;

        var item = ctx.Items.AsNoTracking().FirstOrDefault(i => i.Id == lot.ItemId);
        if (item == null) return null;

        // The supplier is taken from the lot's current SupplierId. AddEntry overwrites that value
        // each time it tops up the lot.
        var supplier = ctx.Partners.AsNoTracking().FirstOrDefault(p => p.Id == lot.SupplierId);
        if (supplier == null) return null;

        var company = ctx.Companies.AsNoTracking().FirstOrDefault(co => co.Id == companyId);
        if (company == null) return null;

        var user = ctx.Users.AsNoTracking().FirstOrDefault(u => u.Id == movement.UserId);
        if (user == null) return null;

        string? manufacturerName = null;
        // The manufacturer is looked up in the partners table and stays null when the item has no
        // manufacturer id.
        if (item.ManufacturerId.HasValue)
        {
            manufacturerName = ctx.Partners.AsNoTracking()
                .Where(p => p.Id == item.ManufacturerId.Value)
                .Select(p => p.Name)
                .FirstOrDefault();
        }

        return new GoodsReceiptView
        {
            DocNo = movement.DocNo ?? "",
            MovedAt = movement.MovedAt,
            Company = company,
            Supplier = supplier,
            ReceivedBy = user,
            Item = item,
            Lot = lot,
            Qty = movement.Qty,
            Notes = movement.Notes,
            ManufacturerName = manufacturerName
        };
    }

    public DispatchNoteView? GetDispatchNote(int companyId, int movementId)
    {
        using var ctx = _factory.CreateDbContext();
        // Only issue movements of this company qualify, so passing an entry id returns null.
        var movement = ctx.StockMovements.AsNoTracking()
            .FirstOrDefault(x => x.Id == movementId
                              && x.CompanyId == companyId
                              && x.MovementType == StockMovementType.Out);
        if (movement == null) return null;

        var lot = ctx.StockLots.AsNoTracking().FirstOrDefault(l => l.Id == movement.LotId);
        if (lot == null) return null;

        var item = ctx.Items.AsNoTracking().FirstOrDefault(i => i.Id == lot.ItemId);
        if (item == null) return null;

        var company = ctx.Companies.AsNoTracking().FirstOrDefault(co => co.Id == companyId);
        if (company == null) return null;

        var user = ctx.Users.AsNoTracking().FirstOrDefault(u => u.Id == movement.UserId);
        if (user == null) return null;

        // The recipient is loaded only through the id that matches the movement's kind. A missing
        // id, a kind with no matching branch, or a deleted row leaves both recipients null, while
        // the earlier lookups return null for the whole result.
        Partner? partner = null;
        PrivatePerson? person = null;
        if (movement.RecipientKind == RecipientKind.Partner && movement.PartnerId.HasValue)
        {
            partner = ctx.Partners.AsNoTracking()
                .FirstOrDefault(p => p.Id == movement.PartnerId.Value);
        }
        else if (movement.RecipientKind == RecipientKind.PrivatePerson && movement.PrivatePersonId.HasValue)
        {
            person = ctx.PrivatePersons.AsNoTracking()
                .FirstOrDefault(p => p.Id == movement.PrivatePersonId.Value);
        }

        string? manufacturerName = null;
        if (item.ManufacturerId.HasValue)
        {
            manufacturerName = ctx.Partners.AsNoTracking()
                .Where(p => p.Id == item.ManufacturerId.Value)
                .Select(p => p.Name)
                .FirstOrDefault();
        }

        return new DispatchNoteView
        {
            DocNo = movement.DocNo ?? "",
            MovedAt = movement.MovedAt,
            Company = company,
            IssuedBy = user,
            Item = item,
            Lot = lot,
            Qty = movement.Qty,
            Notes = movement.Notes,
            RecipientKind = movement.RecipientKind.GetValueOrDefault(),
            RecipientPartner = partner,
            RecipientPerson = person,
            ManufacturerName = manufacturerName
        };
    }
}
