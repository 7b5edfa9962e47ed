/*
 * Turns company, stock-tree, movement and single-document data into DataSets named "DataSource"
 * whose table and column names the printable report templates bind to. The three list builders
 * (current stock, movements journal, expiring lots) each add a one-row "Header" table first, then
 * a row table. The receipt and dispatch builders return a single one-row table that carries the
 * company, the counterparty, the item and the lot. Every column is a string, because money,
 * quantities and dates are formatted here. The builders keep no state between calls and share only
 * the FormatAddress and DisplayName helpers.
 */
using System.Data;
using System.Linq;
using WPFSklad.Data.Repositories;
using WPFSklad.Models;

namespace WPFSklad.Services;

/// <summary>
/// Builds DataSets for the printable reports. Each builder returns a DataSet
/// named "DataSource" whose tables the report templates bind to by name.
///
/// Keeping the builders separate from the printing code keeps the column mapping
/// in one place and lets any caller reuse the exact same projection.
///
/// Conventions shared by the builders:
///   • The list reports (stock, journal, expiring lots) put a company header table
///     named "Header" first, followed by the row table.
///   • Free-form text fields that come from user input (item names, partner names,
///     notes) are passed through unchanged.
///   • Decimals and dates are pre-formatted to display strings here (date / money / qty)
///     so the templates stay format-agnostic.
/// </summary>
public static class ReportBuilders
{
    /// <summary>
    /// Joins post/city/address into one display line per BG document convention.
    /// Used by both the seller and the buyer header columns so the printed top-left
    /// block has a single, predictable shape. Empty fragments are skipped so a partner
    /// who only filled PostCode doesn't end up with a dangling "  Address" hole.
    /// </summary>
    private static string FormatAddress(string? post, string? city, string? address)
    {
        // Collects at most two fragments: the joined post+city line, and the street address.
        // Example: post "P", city blank, address "A" gives line "P" and result "P, A". If all
        // three are blank, the result is "".
        var parts = new List<string>();
        // Whitespace-only fragments are filtered out before the join, so post " " with city "C"
        // yields "C" rather than " C".
        var line  = string.Join(" ", new[] { post, city }.Where(s => !string.IsNullOrWhiteSpace(s)));
        if (!string.IsNullOrWhiteSpace(line))    parts.Add(line);
        if (!string.IsNullOrWhiteSpace(address)) parts.Add(address);
        // The ", " separator only appears when both fragments survive, so there is never a leading
        // or trailing comma.
        return string.Join(", ", parts);
    }

    /// <summary>Resolves the "displayed name" of an AppUser: full name, or the username when it is blank.</summary>
    private static string DisplayName(AppUser u)
        => string.IsNullOrWhiteSpace(u.FullName) ? u.Username : u.FullName;

    // ----------------------------------------------------------------------
    // Report 1 — Налична наличност по артикули (Current stock by item)
    // ----------------------------------------------------------------------
    public static DataSet BuildCurrentStock(Company company, IReadOnlyList<StockTreeItem> tree)
    {
        // The "DataSource" name and the "Header"/"Stock" table names are the binding keys for the
        // template, so renaming any of them breaks the printout.
        var ds = new DataSet("DataSource");

        // Header holds exactly one row, and it is filled only after the lot loop because its
        // totals come from that loop.
        var header = new DataTable("Header");
        header.Columns.Add("CompanyName",      typeof(string));
        header.Columns.Add("CompanyEik",       typeof(string));
        header.Columns.Add("GeneratedAt",      typeof(string));
        header.Columns.Add("TotalItems",       typeof(string));
        header.Columns.Add("TotalLots",        typeof(string));
        header.Columns.Add("TotalValueDisplay",typeof(string));

        // One output row per lot, not per item: the item code, name, unit and manufacturer are
        // repeated on every lot row of that item.
        var rows = new DataTable("Stock");
        rows.Columns.Add("ItemCode",          typeof(string));
        rows.Columns.Add("ItemName",          typeof(string));
        rows.Columns.Add("Unit",              typeof(string));
        rows.Columns.Add("ManufacturerName",  typeof(string));
        rows.Columns.Add("LotNumber",         typeof(string));
        rows.Columns.Add("SupplierName",      typeof(string));
        rows.Columns.Add("RemainingQtyDisplay",typeof(string));
        rows.Columns.Add("UnitPriceDisplay",  typeof(string));
        rows.Columns.Add("TotalValueDisplay", typeof(string));
        rows.Columns.Add("EntryDate",         typeof(string));
        rows.Columns.Add("ExpiryDate",        typeof(string));

        // Running sums over every lot of every item, accumulated inside the nested loop below.
        decimal grandTotal = 0m;
        int totalLots = 0;

        foreach (var row in tree)
        {
            foreach (var lot in row.Lots)
            {
                // Line value is remaining quantity times unit price, e.g. 2.5 × 4.00 = 10.00,
                // printed as "10.00 €" with N2 in the current culture's separators.
                decimal value = lot.RemainingQty * lot.UnitPrice;
                grandTotal += value;
                totalLots++;

                var dr = rows.NewRow();
                dr["ItemCode"]          = row.ItemCode ?? "";
                dr["ItemName"]          = row.ItemName;
                // ToDisplay is called once for the Unit column and again inside the quantity text,
                // so both show the same unit label.
                dr["Unit"]              = row.Unit.ToDisplay();
                dr["ManufacturerName"]  = row.ManufacturerName ?? "";
                dr["LotNumber"]         = lot.LotNumber;
                dr["SupplierName"]      = lot.SupplierName;
                // "0.###" keeps up to three decimals and drops trailing zeros: 2.500 becomes
                // "2.5", and 3 becomes "3".
                dr["RemainingQtyDisplay"]= $"{lot.RemainingQty:0.###} {row.Unit.ToDisplay()}";
                dr["UnitPriceDisplay"]  = $"{lot.UnitPrice:N2} €";
                dr["TotalValueDisplay"] = $"{value:N2} €";
                // Dates use the ISO-like yyyy-MM-dd form, independent of culture, so list reports
                // sort and read the same everywhere.
                dr["EntryDate"]         = lot.EntryDate.ToString("yyyy-MM-dd");
                dr["ExpiryDate"]        = lot.ExpiryDate.ToString("yyyy-MM-dd");
                rows.Rows.Add(dr);
            }
        }

        // Totals are known only now; the header row is built after the loop for that reason.
        var h = header.NewRow();
        h["CompanyName"]        = company.Name;
        h["CompanyEik"]         = company.Eik ?? "";
        // GeneratedAt uses local machine time, formatted to the minute.
        h["GeneratedAt"]        = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
        // TotalItems counts tree entries, including items whose Lots list is empty. Such an item
        // adds 1 here and 0 to TotalLots, so the two counts can differ in either direction.
        h["TotalItems"]         = tree.Count.ToString();
        h["TotalLots"]          = totalLots.ToString();
        h["TotalValueDisplay"]  = $"{grandTotal:N2} €";
        header.Rows.Add(h);

        // Header is added before the row table, following the list-report convention that the
        // templates rely on.
        ds.Tables.Add(header);
        ds.Tables.Add(rows);
        return ds;
    }

    // ----------------------------------------------------------------------
    // Report 2 — Журнал движения (Movements journal)
    // ----------------------------------------------------------------------
    public static DataSet BuildMovementsJournal(
        Company company,
        IReadOnlyList<MovementView> movements,
        DateTime? fromDate,
        DateTime? toDate,
        string typeFilter)
    {
        // Same DataSet name and Header-first layout as the stock report, with a "Movements" row
        // table.
        var ds = new DataSet("DataSource");

        var header = new DataTable("Header");
        header.Columns.Add("CompanyName", typeof(string));
        header.Columns.Add("CompanyEik",  typeof(string));
        header.Columns.Add("GeneratedAt", typeof(string));
        header.Columns.Add("FromDate",    typeof(string));
        header.Columns.Add("ToDate",      typeof(string));
        header.Columns.Add("Period",      typeof(string));
        header.Columns.Add("TypeFilter",  typeof(string));
        header.Columns.Add("TotalCount",  typeof(string));
        header.Columns.Add("InCount",     typeof(string));
        header.Columns.Add("OutCount",    typeof(string));

        var rows = new DataTable("Movements");
        rows.Columns.Add("Date",             typeof(string));
        rows.Columns.Add("Time",             typeof(string));
        rows.Columns.Add("TypeDisplay",      typeof(string));
        rows.Columns.Add("ItemName",         typeof(string));
        rows.Columns.Add("LotNumber",        typeof(string));
        rows.Columns.Add("QtySigned",        typeof(string));
        rows.Columns.Add("CounterpartyName", typeof(string));
        rows.Columns.Add("CounterpartyKind", typeof(string));
        rows.Columns.Add("DocNo",            typeof(string));
        rows.Columns.Add("UserName",         typeof(string));
        rows.Columns.Add("Notes",            typeof(string));

        // Rows are written in the order the caller supplied; this builder neither sorts nor
        // filters.
        foreach (var m in movements)
        {
            // Maps each movement type to a Bulgarian label with an arrow glyph; any other enum
            // value falls to "—".
            string typeDisplay = m.MovementType switch
            {
                StockMovementType.In     => "▼ Заприходяване",
                StockMovementType.Out    => "▲ Изписване",
                StockMovementType.Adjust => "± Корекция",
                _                        => "—"
            };

            // Sign convention: "+" for receipts, "−" for dispatches, no sign for
            // anything else (e.g. adjustments).
            string sign = m.MovementType == StockMovementType.In ? "+"
                        : (m.MovementType == StockMovementType.Out ? "−" : "");

            // One row per movement; Date and Time are split from MovedAt into two columns.
            var dr = rows.NewRow();
            dr["Date"]             = m.MovedAt.ToString("yyyy-MM-dd");
            dr["Time"]             = m.MovedAt.ToString("HH:mm");
            dr["TypeDisplay"]      = typeDisplay;
            dr["ItemName"]         = m.ItemName;
            dr["LotNumber"]        = m.LotNumber;
            // Examples: In 5 gives "+5 <unit>", Out 2.25 gives "−2.25 <unit>", and Adjust 1 gives
            // "1 <unit>". The minus is the typographic "−" sign, not a hyphen.
            dr["QtySigned"]        = $"{sign}{m.Qty:0.###} {m.Unit.ToDisplay()}";
            // Optional movement fields collapse null to "" so every column holds a string.
            dr["CounterpartyName"] = m.CounterpartyName ?? "";
            dr["CounterpartyKind"] = m.CounterpartyKindDisplay ?? "";
            dr["DocNo"]            = m.DocNo ?? "";
            dr["UserName"]         = m.UserName;
            dr["Notes"]            = m.Notes ?? "";
            rows.Rows.Add(dr);
        }

        // A missing bound prints as "—". With no fromDate, Period becomes "— — " followed by the
        // to date.
        string fromStr = fromDate?.ToString("yyyy-MM-dd") ?? "—";
        string toStr   = toDate?.ToString("yyyy-MM-dd")   ?? "—";
        var h = header.NewRow();
        h["CompanyName"] = company.Name;
        h["CompanyEik"]  = company.Eik ?? "";
        h["GeneratedAt"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
        h["FromDate"]    = fromStr;
        h["ToDate"]      = toStr;
        h["Period"]      = $"{fromStr} — {toStr}";
        // typeFilter is only echoed into the header; it has no effect on which rows appear.
        h["TypeFilter"]  = typeFilter;
        // Counts are taken from the list as passed, so they reflect whatever filtering the caller
        // already applied. Adjust and unknown types count toward TotalCount but toward neither In
        // nor Out.
        h["TotalCount"]  = movements.Count.ToString();
        h["InCount"]     = movements.Count(m => m.MovementType == StockMovementType.In).ToString();
        h["OutCount"]    = movements.Count(m => m.MovementType == StockMovementType.Out).ToString();
        header.Rows.Add(h);

        ds.Tables.Add(header);
        ds.Tables.Add(rows);
        return ds;
    }

    // ----------------------------------------------------------------------
    // Report 3 — Изтичащи / просрочени партиди (Expiring / expired lots)
    // ----------------------------------------------------------------------
    public static DataSet BuildExpiringLots(
        Company company,
        IReadOnlyList<StockTreeItem> tree,
        int daysAhead,
        bool includeExpired)
    {
        // today is captured once, so every lot is compared against the same date even if the run
        // crosses midnight. The threshold is today plus daysAhead and is inclusive.
        var today = DateTime.Today;
        var threshold = today.AddDays(daysAhead);

        // Uses the same DataSet name and Header-first layout; the row table ends up named "Lots".
        var ds = new DataSet("DataSource");

        var header = new DataTable("Header");
        header.Columns.Add("CompanyName", typeof(string));
        header.Columns.Add("CompanyEik",  typeof(string));
        header.Columns.Add("GeneratedAt", typeof(string));
        header.Columns.Add("DaysAhead",   typeof(string));
        header.Columns.Add("ThresholdDate", typeof(string));
        header.Columns.Add("IncludeExpired", typeof(string));
        header.Columns.Add("TotalLots",   typeof(string));
        header.Columns.Add("ExpiredLots", typeof(string));
        header.Columns.Add("ExpiringLots",typeof(string));

        // Build the underlying unsorted staging table first (we keep DaysLeft as an
        // int column so DataTable.Select can sort by it), then create the final
        // "Lots" table WITHOUT the DaysLeft column and push only the visible fields,
        // so the template doesn't see a numeric helper that's only used for ordering.
        var staging = new DataTable("Staging");
        // DaysLeft is an int column so that the Select sort below orders rows numerically rather
        // than as text.
        staging.Columns.Add("DaysLeft",            typeof(int));     // hidden, used only for ordering
        staging.Columns.Add("ItemCode",            typeof(string));
        staging.Columns.Add("ItemName",            typeof(string));
        staging.Columns.Add("ManufacturerName",    typeof(string));
        staging.Columns.Add("Unit",                typeof(string));
        staging.Columns.Add("LotNumber",           typeof(string));
        staging.Columns.Add("SupplierName",        typeof(string));
        staging.Columns.Add("RemainingQtyDisplay", typeof(string));
        staging.Columns.Add("UnitPriceDisplay",    typeof(string));
        staging.Columns.Add("TotalValueDisplay",   typeof(string));
        staging.Columns.Add("EntryDate",           typeof(string));
        staging.Columns.Add("ExpiryDate",          typeof(string));
        staging.Columns.Add("DaysLeftDisplay",     typeof(string));
        staging.Columns.Add("Status",              typeof(string));

        // Counters feed the header totals. Only lots that pass the filter below are counted.
        int expiredCount = 0;
        int expiringCount = 0;

        foreach (var row in tree)
        {
            foreach (var lot in row.Lots)
            {
                // Taking .Date strips the time, so a lot expiring later today counts as due "днес"
                // (today), not as expired.
                var expiry = lot.ExpiryDate.Date;
                bool isExpired = expiry < today;
                // Example with daysAhead 30: expiry from today through today+30, inclusive, is in
                // the window. A negative daysAhead puts the threshold before today, so the window
                // is empty and only expired lots can appear, and only when includeExpired is true.
                bool inWindow  = expiry >= today && expiry <= threshold;

                // Skip lots that have nothing to do with the user's filter:
                // - inside the threshold window → always
                // - past today's date AND user asked to include expired → also
                //   surface, otherwise hide.
                if (!inWindow && !(isExpired && includeExpired)) continue;

                // Both values are whole dates, so TotalDays is an exact integer and the cast loses
                // nothing. Expiry 4 days ago gives −4.
                int daysLeft = (int)(expiry - today).TotalDays;
                // Status examples: daysLeft −4 gives "Изтекъл" (expired); 0 to 7 gives "Критичен"
                // (critical); 8 or more gives "Изтичащ" (expiring).
                string statusText =
                    isExpired ? "● Изтекъл" :
                    daysLeft <= 7 ? "● Критичен" :
                    "● Изтичащ";

                // Display text examples: −4 gives "−4 дн.", 0 gives "днес", and 12 gives "12 дн.".
                // The negation prints the magnitude after a typographic minus.
                string daysLeftText =
                    daysLeft < 0 ? $"−{-daysLeft} дн." :
                    daysLeft == 0 ? "днес" :
                    $"{daysLeft} дн.";

                // Each surviving lot increments exactly one counter, so ExpiredLots plus
                // ExpiringLots always equals the number of rows.
                if (isExpired) expiredCount++; else expiringCount++;

                // The staging row receives every column, including DaysLeft; the hidden column is
                // dropped only when rows are copied to "Lots".
                var dr = staging.NewRow();
                dr["DaysLeft"]            = daysLeft;
                dr["ItemCode"]            = row.ItemCode ?? "";
                dr["ItemName"]            = row.ItemName;
                dr["ManufacturerName"]    = row.ManufacturerName ?? "";
                dr["Unit"]                = row.Unit.ToDisplay();
                dr["LotNumber"]           = lot.LotNumber;
                dr["SupplierName"]        = lot.SupplierName;
                dr["RemainingQtyDisplay"] = $"{lot.RemainingQty:0.###} {row.Unit.ToDisplay()}";
                dr["UnitPriceDisplay"]    = $"{lot.UnitPrice:N2} €";
                // Line value is computed inline with the same remaining × unit price formula as
                // the stock report.
                dr["TotalValueDisplay"]   = $"{lot.RemainingQty * lot.UnitPrice:N2} €";
                dr["EntryDate"]           = lot.EntryDate.ToString("yyyy-MM-dd");
                dr["ExpiryDate"]          = expiry.ToString("yyyy-MM-dd");
                dr["DaysLeftDisplay"]     = daysLeftText;
                dr["Status"]              = statusText;
                staging.Rows.Add(dr);
            }
        }

        // ASC by DaysLeft: the most overdue lots come first, then the soonest
        // expiring, then progressively further-out ones.
        //
        // The staging rows are read in that order and copied into the "Lots" table
        // the template binds to, which carries every staging column except DaysLeft.
        var visible = new DataTable("Lots");
        // Rebuilds the schema from staging, so a column added to staging later appears in "Lots"
        // automatically unless it is named DaysLeft.
        foreach (DataColumn c in staging.Columns)
        {
            if (c.ColumnName == "DaysLeft") continue; // helper column, not surfaced
            visible.Columns.Add(c.ColumnName, c.DataType);
        }
        // An empty filter selects all rows, and the sort string orders them by DaysLeft from most
        // overdue to furthest out. Example: −4, 0, 3, 12.
        foreach (var src in staging.Select("", "DaysLeft ASC"))
        {
            var dst = visible.NewRow();
            // Values are copied by column name; this works because "Lots" was built from the
            // staging columns.
            foreach (DataColumn c in visible.Columns)
                dst[c.ColumnName] = src[c.ColumnName];
            visible.Rows.Add(dst);
        }

        // Header is filled last because its three counts come from the loop.
        var h = header.NewRow();
        h["CompanyName"]    = company.Name;
        h["CompanyEik"]     = company.Eik ?? "";
        h["GeneratedAt"]    = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
        h["DaysAhead"]      = daysAhead.ToString();
        h["ThresholdDate"]  = threshold.ToString("yyyy-MM-dd");
        // IncludeExpired is printed as Bulgarian "Да" (yes) or "Не" (no).
        h["IncludeExpired"] = includeExpired ? "Да" : "Не";
        // TotalLots is derived as the sum of the two counters, so it matches the rows in "Lots".
        h["TotalLots"]      = (expiredCount + expiringCount).ToString();
        h["ExpiredLots"]    = expiredCount.ToString();
        h["ExpiringLots"]   = expiringCount.ToString();
        header.Rows.Add(h);

        ds.Tables.Add(header);
        ds.Tables.Add(visible);
        return ds;
    }

    // ----------------------------------------------------------------------
    // Report 4 — Стокова разписка (Goods Receipt slip)
    // ----------------------------------------------------------------------
    public static DataSet BuildGoodsReceipt(GoodsReceiptView r)
    {
        // A single-row "Receipt" table with no Header; the company appears in the row as the
        // receiving side ("Rcv" columns) and the supplier as "Sup".
        var ds = new DataSet("DataSource");

        var rows = new DataTable("Receipt");
        rows.Columns.Add("DocNo",         typeof(string));
        rows.Columns.Add("Date",          typeof(string));
        rows.Columns.Add("RcvName",       typeof(string));
        rows.Columns.Add("RcvEik",        typeof(string));
        rows.Columns.Add("RcvVat",        typeof(string));
        rows.Columns.Add("RcvAddress",    typeof(string));
        rows.Columns.Add("RcvMol",        typeof(string));
        rows.Columns.Add("RcvPhone",      typeof(string));
        rows.Columns.Add("RcvEmail",      typeof(string));
        rows.Columns.Add("SupName",       typeof(string));
        rows.Columns.Add("SupEik",        typeof(string));
        rows.Columns.Add("SupVat",        typeof(string));
        rows.Columns.Add("SupAddress",    typeof(string));
        rows.Columns.Add("SupMol",        typeof(string));
        rows.Columns.Add("SupPhone",      typeof(string));
        rows.Columns.Add("SupEmail",      typeof(string));
        rows.Columns.Add("ItemCode",      typeof(string));
        rows.Columns.Add("ItemName",      typeof(string));
        rows.Columns.Add("Manufacturer",  typeof(string));
        rows.Columns.Add("Unit",          typeof(string));
        rows.Columns.Add("LotNumber",     typeof(string));
        rows.Columns.Add("ExpiryDate",    typeof(string));
        rows.Columns.Add("PacksCount",    typeof(string));
        rows.Columns.Add("ItemsPerPack",  typeof(string));
        rows.Columns.Add("Qty",           typeof(string));
        rows.Columns.Add("UnitPrice",     typeof(string));
        rows.Columns.Add("TotalValue",    typeof(string));
        rows.Columns.Add("HandedOver",    typeof(string));
        rows.Columns.Add("ReceivedBy",    typeof(string));
        rows.Columns.Add("Notes",         typeof(string));

        // Document total is quantity times the lot's unit price, e.g. 12 × 1.50 = 18.00, printed
        // as "18.00 €".
        decimal total = r.Qty * r.Lot.UnitPrice;

        var dr = rows.NewRow();
        dr["DocNo"]        = r.DocNo;
        // Printed documents use dd.MM.yyyy, unlike the yyyy-MM-dd used in the list reports.
        dr["Date"]         = r.MovedAt.ToString("dd.MM.yyyy");
        dr["RcvName"]      = r.Company.Name;
        dr["RcvEik"]       = r.Company.Eik ?? "";
        dr["RcvVat"]       = r.Company.VatNo ?? "";
        // Receiver and supplier addresses go through the same FormatAddress, so both header blocks
        // have the same shape.
        dr["RcvAddress"]   = FormatAddress(r.Company.PostCode, r.Company.City, r.Company.Address);
        dr["RcvMol"]       = r.Company.Mol ?? "";
        dr["RcvPhone"]     = r.Company.Phone ?? "";
        dr["RcvEmail"]     = r.Company.Email ?? "";
        dr["SupName"]      = r.Supplier.Name;
        dr["SupEik"]       = r.Supplier.Eik ?? "";
        dr["SupVat"]       = r.Supplier.VatNo ?? "";
        dr["SupAddress"]   = FormatAddress(r.Supplier.PostCode, r.Supplier.City, r.Supplier.Address);
        dr["SupMol"]       = r.Supplier.Mol ?? "";
        dr["SupPhone"]     = r.Supplier.Phone ?? "";
        dr["SupEmail"]     = r.Supplier.Email ?? "";
        dr["ItemCode"]     = r.Item.Code ?? "";
        dr["ItemName"]     = r.Item.Name;
        dr["Manufacturer"] = r.ManufacturerName ?? "";
        dr["Unit"]         = r.Item.Unit.ToDisplay();
        dr["LotNumber"]    = r.Lot.LotNumber;
        dr["ExpiryDate"]   = r.Lot.ExpiryDate.ToString("dd.MM.yyyy");
        // Packs is the received quantity divided by items per pack, shown with up to three
        // decimals and no trailing zeros.
        dr["PacksCount"]   = $"{r.Qty / r.Lot.ItemsPerPack:0.###}";
        dr["ItemsPerPack"] = r.Lot.ItemsPerPack.ToString();
        dr["Qty"]          = $"{r.Qty:0.###} {r.Item.Unit.ToDisplay()}";
        dr["UnitPrice"]    = $"{r.Lot.UnitPrice:N2} €";
        dr["TotalValue"]   = $"{total:N2} €";
        // HandedOver is the supplier's МОЛ (responsible person); it is blank when the supplier has
        // none.
        dr["HandedOver"]   = r.Supplier.Mol ?? "";
        // ReceivedBy is the user's full name, or the username when the full name is blank.
        dr["ReceivedBy"]   = DisplayName(r.ReceivedBy);
        dr["Notes"]        = r.Notes ?? "";
        rows.Rows.Add(dr);

        ds.Tables.Add(rows);
        return ds;
    }

    // ----------------------------------------------------------------------
    // Report 5 — Разходен документ (Dispatch note)
    // ----------------------------------------------------------------------
    public static DataSet BuildDispatchNote(DispatchNoteView r)
    {
        // A single-row "Dispatch" table; the company is the issuer ("Isr" columns), and the
        // recipient columns are filled from whichever recipient source matches RecipientKind.
        var ds = new DataSet("DataSource");

        var rows = new DataTable("Dispatch");
        rows.Columns.Add("DocNo",          typeof(string));
        rows.Columns.Add("Date",           typeof(string));
        rows.Columns.Add("IsrName",        typeof(string));
        rows.Columns.Add("IsrEik",         typeof(string));
        rows.Columns.Add("IsrVat",         typeof(string));
        rows.Columns.Add("IsrAddress",     typeof(string));
        rows.Columns.Add("IsrMol",         typeof(string));
        rows.Columns.Add("IsrPhone",       typeof(string));
        rows.Columns.Add("IsrEmail",       typeof(string));
        rows.Columns.Add("RcvKind",        typeof(string));
        rows.Columns.Add("RcvName",        typeof(string));
        rows.Columns.Add("RcvIdent",       typeof(string));
        rows.Columns.Add("RcvIdentLabel",  typeof(string));
        rows.Columns.Add("RcvVat",         typeof(string));
        rows.Columns.Add("RcvAddress",     typeof(string));
        rows.Columns.Add("RcvMol",         typeof(string));
        rows.Columns.Add("RcvPhone",       typeof(string));
        rows.Columns.Add("RcvEmail",       typeof(string));
        rows.Columns.Add("ItemCode",       typeof(string));
        rows.Columns.Add("ItemName",       typeof(string));
        rows.Columns.Add("Manufacturer",   typeof(string));
        rows.Columns.Add("Unit",           typeof(string));
        rows.Columns.Add("LotNumber",      typeof(string));
        rows.Columns.Add("ExpiryDate",     typeof(string));
        rows.Columns.Add("Qty",            typeof(string));
        rows.Columns.Add("UnitPrice",      typeof(string));
        rows.Columns.Add("TotalValue",     typeof(string));
        rows.Columns.Add("HandedOver",     typeof(string));
        rows.Columns.Add("ReceivedBy",     typeof(string));
        rows.Columns.Add("Notes",          typeof(string));

        // Same total formula as the receipt: quantity times the lot's unit price.
        decimal total = r.Qty * r.Lot.UnitPrice;

        var dr = rows.NewRow();
        dr["DocNo"]      = r.DocNo;
        dr["Date"]       = r.MovedAt.ToString("dd.MM.yyyy");
        dr["IsrName"]    = r.Company.Name;
        dr["IsrEik"]     = r.Company.Eik ?? "";
        dr["IsrVat"]     = r.Company.VatNo ?? "";
        // The issuer address is built the same way as the receiver address on the receipt.
        dr["IsrAddress"] = FormatAddress(r.Company.PostCode, r.Company.City, r.Company.Address);
        dr["IsrMol"]     = r.Company.Mol ?? "";
        dr["IsrPhone"]   = r.Company.Phone ?? "";
        dr["IsrEmail"]   = r.Company.Email ?? "";

        // Recipient comes from one of two possible sources. We surface every column
        // unconditionally so the template can bind uniformly; the inactive source is left
        // empty rather than omitted, which lets the template stay branch-free.
        if (r.RecipientKind == RecipientKind.Partner && r.RecipientPartner != null)
        {
            // A partner recipient is identified by its ЕИК; the label text goes in its own column
            // so the template prints whichever label applies.
            var p = r.RecipientPartner;
            dr["RcvKind"]       = "Контрагент";
            dr["RcvName"]       = p.Name;
            dr["RcvIdentLabel"] = "ЕИК:";
            dr["RcvIdent"]      = p.Eik ?? "";
            dr["RcvVat"]        = p.VatNo ?? "";
            dr["RcvAddress"]    = FormatAddress(p.PostCode, p.City, p.Address);
            dr["RcvMol"]        = p.Mol ?? "";
            dr["RcvPhone"]      = p.Phone ?? "";
            dr["RcvEmail"]      = p.Email ?? "";
        }
        else if (r.RecipientKind == RecipientKind.PrivatePerson && r.RecipientPerson != null)
        {
            // A private person has no VAT number, МОЛ or email here, so those columns are set to
            // "" and the identifier is labelled "ЕГН/ИД:".
            var pp = r.RecipientPerson;
            dr["RcvKind"]       = "Частно лице";
            dr["RcvName"]       = pp.FullName;
            dr["RcvIdentLabel"] = "ЕГН/ИД:";
            dr["RcvIdent"]      = pp.IdentNo ?? "";
            dr["RcvVat"]        = "";
            dr["RcvAddress"]    = pp.Address ?? "";
            dr["RcvMol"]        = "";
            dr["RcvPhone"]      = pp.Phone ?? "";
            dr["RcvEmail"]      = "";
        }
        else
        {
            // Reached when RecipientKind does not match a non-null source. All nine recipient
            // columns are set to "" instead of being left as DBNull in the new row.
            dr["RcvKind"] = ""; dr["RcvName"] = ""; dr["RcvIdentLabel"] = "";
            dr["RcvIdent"] = ""; dr["RcvVat"] = ""; dr["RcvAddress"] = "";
            dr["RcvMol"] = ""; dr["RcvPhone"] = ""; dr["RcvEmail"] = "";
        }

        // Item and lot columns follow the same formatting as the receipt, without the packs
        // columns.
        dr["ItemCode"]     = r.Item.Code ?? "";
        dr["ItemName"]     = r.Item.Name;
        dr["Manufacturer"] = r.ManufacturerName ?? "";
        dr["Unit"]         = r.Item.Unit.ToDisplay();
        dr["LotNumber"]    = r.Lot.LotNumber;
        dr["ExpiryDate"]   = r.Lot.ExpiryDate.ToString("dd.MM.yyyy");
        dr["Qty"]          = $"{r.Qty:0.###} {r.Item.Unit.ToDisplay()}";
        dr["UnitPrice"]    = $"{r.Lot.UnitPrice:N2} €";
        dr["TotalValue"]   = $"{total:N2} €";
        // HandedOver is the issuing user's display name. ReceivedBy below reads the partner's МОЛ
        // first and then the person's name, without checking RecipientKind, so a partner with no
        // МОЛ falls through to any attached person.
        dr["HandedOver"]   = DisplayName(r.IssuedBy);
        // For a partner-bound dispatch the natural receiver is the partner's МОЛ;
        // for a private-person one, the person's own name. Fall back to empty when
        // neither is available.
        dr["ReceivedBy"]   = r.RecipientPartner?.Mol
                             ?? r.RecipientPerson?.FullName
                             ?? "";
        // Notes collapses null to "" like the other optional fields.
        dr["Notes"]        = r.Notes ?? "";
        rows.Rows.Add(dr);

        // Only the "Dispatch" table is added; this document has no Header table.
        ds.Tables.Add(rows);
        return ds;
    }
}
