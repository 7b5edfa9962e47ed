/*
 * Serves the stock screens from a MySQL database through MySqlConnector and hand-written SQL, with
 * all input values bound as parameters. GetTree and GetMovements build their WHERE clause from
 * optional filters and bind only the parameters those filters add. FindLot and GetLots read lot
 * rows, and GetGoodsReceipt and GetDispatchNote load one movement of a single type for a document
 * dialog. AddEntry and AddOut each run in one transaction that first changes a lot's remaining
 * quantity and then inserts a movement row, so both writes commit together or neither does.
 */
using System.Data;
using MySqlConnector;
using WPFSklad.Models;

namespace WPFSklad.Data.Repositories;

public class StockRepository
{
    /// <summary>Strom Kategorie → Zboží s SUM množstvím + last unit cost pro vybranou firmu.</summary>
    public IReadOnlyList<StockTreeItem> GetTree(int companyId, string? term, string? field, bool includeZeroQty) {
        using var cn = Db.Open();

        // WHERE 1=1 lets every optional filter below start with AND. Example: an item with two
        // lots holding 5 and 3 gives TotalQty 8, and an item with no lots gets 0 from COALESCE.
        var sql = @"
            SELECT	i.ItemId, i.CategoryId, i.Name, i.Unit, i.ManufacturerId, i.PhotoPath,
					m.Name AS ManufacturerName,
                    COALESCE(SUM(l.RemainingQty),0) AS TotalQty,
                    (SELECT UnitCost FROM stock_lots WHERE ItemId=i.ItemId AND CompanyId=@c ORDER BY LotId DESC LIMIT 1) AS LastCost
            FROM items i
			LEFT JOIN stock_lots l ON l.ItemId=i.ItemId AND l.CompanyId=@c
			LEFT JOIN manufacturers m ON i.ManufacturerId=m.ManufacturerId
            WHERE 1=1";
        // A blank or null term adds no filter and no @t parameter; otherwise surrounding spaces
        // are trimmed before binding. Most branches match by prefix with CONCAT(@t,'%'): 'ab'
        // finds 'abc' but not 'cab'.
        if (!string.IsNullOrWhiteSpace(term)) {
            term = term.Trim();
            // The field is compared exactly and case-sensitively. 'EAN' needs an exact barcode or
            // lot serial number, 'Code' a lot-number prefix, 'Name' an item-name prefix and
            // 'SerialNo' a serial-number prefix. Any other value, null included, accepts an
            // item-name or lot-number prefix. Each EXISTS subquery checks the item's lots on its
            // own, apart from the outer join.
            sql += field switch {
                //PřePokusom o nalezení EAN nebo podle kódu nebo podle SN
                "EAN" => " AND (EXISTS(SELECT 1 FROM item_barcodes ib WHERE ib.ItemId=i.ItemId AND ib.Value=@t)"
                        + " OR EXISTS(SELECT 1 FROM stock_lots l WHERE l.ItemId=i.ItemId AND l.SerialNo=@t))",
                "Code" => " AND EXISTS(SELECT 1 FROM stock_lots l WHERE l.ItemId=i.ItemId AND l.LotNumber LIKE CONCAT(@t,'%'))",
                "Name" => " AND i.Name LIKE CONCAT(@t,'%')",
                "SerialNo" => " AND EXISTS(SELECT 1 FROM stock_lots l WHERE l.ItemId=i.ItemId AND l.SerialNo LIKE CONCAT(@t,'%'))",
                _ => " AND (i.Name LIKE CONCAT(@t,'%') OR EXISTS(SELECT 1 FROM stock_lots l WHERE l.ItemId=i.ItemId AND l.LotNumber LIKE CONCAT(@t,'%')))"
            };
        }
        sql += " GROUP BY i.ItemId";
        // HAVING works on the aggregated TotalQty. With includeZeroQty false, items whose lots sum
        // to 0, or that have no lots, are dropped in SQL.
        if (!includeZeroQty) sql += " HAVING TotalQty>0";
        sql += " ORDER BY i.Name;";

        using var cmd = new MySqlCommand(sql, cn);
        cmd.Parameters.AddWithValue("@c", companyId);
        // @t is bound under the same test that added it to the SQL, so the parameter and its
        // placeholder are always present together.
        if (!string.IsNullOrWhiteSpace(term)) cmd.Parameters.AddWithValue("@t", term);
        using var r=cmd.ExecuteReader();

		var res = new List<StockTreeItem>();
		while(r.Read()) {
			var item = new StockTreeItem(r);
			if(item.TotalQty>0) {
				item.Lots = GetLots(companyId, item.ItemId);
			}
			if (includeZeroQty||item.TotalQty>0) {
				res.Add(item);
            }
		}
		return res;
    }

    /// <summary>
    /// Returns at most 5000 movements, newest first; ties on MovedAt are ordered by descending
    /// MovementId. The date range is half-open (MovedAt &gt;= from and &lt; to), so midnight of one
    /// day to midnight of the next covers exactly that day. Either bound may be null.
    /// </summary>
    public IReadOnlyList<MovementView> GetMovements(int companyId, DateTime? fromInclusive, DateTime? toExclusive,
                                                     StockMovementType? type, string? term) {
        using var cn = Db.Open();

        // Pevné JOINy + nepovinné WHERE filtry.
        var where = "m.CompanyId=@c";
        if (fromInclusive.HasValue) where += " AND m.MovedAt>=@f";
        if (toExclusive.HasValue) where += " AND m.MovedAt<@t";
        if (type.HasValue) where += " AND m.MovementType=@tp";
        if (!string.IsNullOrWhiteSpace(term))
            where += " AND (i.Name LIKE CONCAT('%',@q,'%') OR l.LotNumber LIKE CONCAT('%',@q,'%') OR m.DocNo LIKE CONCAT('%',@q,'%'))";

        // The inner joins drop movements whose item or lot row is missing, while the left joins
        // leave the user, partner, person, manufacturer and kind columns NULL when there is no
        // match. CounterpartyName takes the partner name, otherwise the person's first and last
        // name joined by a space. MySQL CONCAT yields NULL when a part is NULL, so the name can
        // stay NULL. UserName prefers FullName over Username.
        var sql = $@"SELECT	m.MovementId, m.MovedAt, m.MovementType, m.ItemId, i.Name AS ItemName,
							i.Unit AS ItemUnit, i.ManufacturerId, man.Name AS ManufacturerName, i.PhotoPath,
							m.LotId, l.LotNumber, m.Qty, m.DocNo, m.RecipientKind,
							COALESCE(p.Name, CONCAT(g.FirstName,' ',g.LastName)) AS CounterpartyName,
                            cn.NameKind AS CounterpartyKindDisplay,
							COALESCE(u.FullName, u.Username) AS UserName,
							m.Notes
				FROM		stock_movements m
				JOIN		items i ON i.ItemId=m.ItemId
				JOIN		stock_lots l ON l.LotId=m.LotId
				LEFT JOIN	users u ON u.UserId=m.UserId
				LEFT JOIN	partners p ON p.PartnerId=m.PartnerId
				LEFT JOIN	private_persons g ON g.PersonId=m.PersonId
				LEFT JOIN	manufacturers man ON man.ManufacturerId=i.ManufacturerId
                LEFT JOIN   counterparty_kinds cn ON cn.KindId=p.KindId
				WHERE {where}
				ORDER BY	m.MovedAt DESC, m.MovementId DESC
				LIMIT		5000;";

        using var cmd = new MySqlCommand(sql, cn);
        cmd.Parameters.AddWithValue("@c", companyId);
        if (fromInclusive.HasValue) cmd.Parameters.AddWithValue("@f", fromInclusive.Value);
        if (toExclusive.HasValue) cmd.Parameters.AddWithValue("@t", toExclusive.Value);
        if (type.HasValue) cmd.Parameters.AddWithValue("@tp", (int)type.Value);
        if (!string.IsNullOrWhiteSpace(term)) cmd.Parameters.AddWithValue("@q", term);
        var list = new List<MovementView>();
        using var r=cmd.ExecuteReader();
		// Turns a NULL column into null and otherwise reads it as a string. Required text
		// properties add ?? string.Empty so they never hold null.
		string? S(string col) => r.IsDBNull(r.GetOrdinal(col)) ? null : r.GetString(col);
		// Each row is mapped by column name. RecipientKind stays null for movements stored without
		// one, and MovementType and ItemUnit are cast straight from their stored integers.
		while(r.Read())list.Add(new MovementView {
			Id=r.GetInt32("MovementId"),
			MovedAt=r.GetDateTime("MovedAt"),
			MovementType=(StockMovementType)r.GetInt32("MovementType"),
			ItemId=r.GetInt32("ItemId"),
			ItemName=S("ItemName")??string.Empty,
			Unit=(MeasureUnit)r.GetInt32("ItemUnit"),
			ItemPhotoPath=S("PhotoPath")??string.Empty,
			LotId=r.GetInt32("LotId"),
			LotNumber=S("LotNumber")??string.Empty,
			Qty=r.GetDecimal("Qty"),
			DocNo=S("DocNo"),
			RecipientKind=r.IsDBNull(r.GetOrdinal("RecipientKind"))?null:(RecipientKind?)r.GetInt32("RecipientKind"),
			CounterpartyName=S("CounterpartyName"),
			CounterpartyKindDisplay=S("CounterpartyKindDisplay"),
			UserName=S("UserName")??string.Empty,
			Notes=S("Notes"),
		});
		return list;
    }

    /// <summary>
    /// Looks up a lot by exact lot number within one item and company. Several lots may share a
    /// number; ordering by LotId descending makes the newest one the result, and only that first
    /// row is read. Returns null when nothing matches.
    /// </summary>
    public StockLotView? FindLot(int companyId, int itemId, string lotNumber) {
        using var cn = Db.Open();

        var sql = @"SELECT l.LotId, l.CompanyId, l.LotNumber, l.LotSuffix, l.InitialQty, l.RemainingQty,
                    l.ReceivedAt, l.ExpirationDate, l.UnitCost, l.PurchaseCurrency, l.UnitCostCZK,
                    l.Notes, l.SupplierId, l.SupplierInvoiceNo, l.PurchaseDocNo, l.ManufacturerId,
					l.SerialNo, l.HasWarranty, l.WarrantyFrom, l.WarrantyTo, l.IsServiceLot, l.DisplayStatus,
                    m.Name AS ManufacturerName
					FROM stock_lots l LEFT JOIN manufacturers m ON m.ManufacturerId = l.ManufacturerId
					WHERE l.CompanyId=@c AND l.ItemId=@i AND l.LotNumber=@n ORDER BY l.LotId DESC";
        using var cmd = new MySqlCommand(sql, cn);
        cmd.Parameters.AddWithValue("@c", companyId);
        cmd.Parameters.AddWithValue("@i", itemId);
        cmd.Parameters.AddWithValue("@n", lotNumber);
        using var r=cmd.ExecuteReader();

		return r.Read()?new StockLotView(r):null;
    }

    /// <summary>
    /// Returns every lot of the item for the company, newest first, including lots whose
    /// RemainingQty has dropped to 0.
    /// </summary>
    private IReadOnlyList<StockLotView> GetLots(int companyId, int itemId) {
        using var cn = Db.Open();

        var sql = @"SELECT l.LotId, l.CompanyId, l.LotNumber, l.LotSuffix, l.InitialQty, l.RemainingQty,
                    l.ReceivedAt, l.ExpirationDate, l.UnitCost, l.PurchaseCurrency, l.UnitCostCZK,
                    l.Notes, l.SupplierId, l.SupplierInvoiceNo, l.PurchaseDocNo, l.ManufacturerId,
					l.SerialNo, l.HasWarranty, l.WarrantyFrom, l.WarrantyTo, l.IsServiceLot, l.DisplayStatus,
                    m.Name AS ManufacturerName
					FROM stock_lots l LEFT JOIN manufacturers m ON m.ManufacturerId = l.ManufacturerId
					WHERE l.CompanyId=@c AND l.ItemId=@i ORDER BY l.LotId DESC";
        using var cmd = new MySqlCommand(sql, cn);
        cmd.Parameters.AddWithValue("@c", companyId);
        cmd.Parameters.AddWithValue("@i", itemId);
        using var r = cmd.ExecuteReader();
        var res = new List<StockLotView>();
        while (r.Read()) {
            res.Add(new StockLotView(r));
        }
        return res;
    }

    /// <summary>
    /// Přijetí na sklad. Zápis probíhá v transakci: nejprve buď použije existující lot
	/// (TargetLotId) a atomicky zvýší RemainingQty, nebo vytvoří nový, pak založí záznam pohybu.
    /// </summary>
    public StockEntryResult AddEntry(int companyId, int userId, StockEntryRequest req) {
        using var cn = Db.Open();

        using var tx = cn.BeginTransaction();
		// @q appears twice, so a new lot starts with equal initial and remaining quantity.
		// LotSuffix is always NULL, and warranty dates are stored only when HasWarranty is true.
		// The trailing SELECT LAST_INSERT_ID() returns the key this insert generated on the same
		// connection.
		const string insLot=@"INSERT INTO stock_lots (CompanyId,ItemId,LotNumber,LotSuffix,InitialQty,RemainingQty,
                  UnitCost,PurchaseCurrency,UnitCostCZK,ReceivedAt,ExpirationDate,ManufacturerId,SerialNo,HasWarranty,WarrantyFrom,WarrantyTo,Notes)
					VALUES (@c,@i,@n,@s,@q,@q,@p,@cur,@czk,@recvat,@exp,@mf,@sn,@hw,@wf,@wt,@notes);
					SELECT LAST_INSERT_ID();";
		// Also resets DisplayStatus to 'IN_STOCK', so a lot that AddOut marked 'WasUninstalled'
		// shows as in stock again after a receipt.
		const string updLot = @"UPDATE stock_lots SET RemainingQty=RemainingQty+@q, DisplayStatus='IN_STOCK' WHERE LotId=@id;";

        var lotId = req.TargetLotId ?? 0;
        if (lotId == 0) {
            using var cmdL = new MySqlCommand(insLot, cn, tx);
            cmdL.Parameters.AddWithValue("@c", companyId);
            cmdL.Parameters.AddWithValue("@i", req.ItemId);
            cmdL.Parameters.AddWithValue("@n", req.LotNumber);
            cmdL.Parameters.AddWithValue("@s", DBNull.Value);
            cmdL.Parameters.AddWithValue("@q", req.Qty);
            cmdL.Parameters.AddWithValue("@p", req.UnitCost);
            cmdL.Parameters.AddWithValue("@cur", (int)req.PurchaseCurrency);
            cmdL.Parameters.AddWithValue("@czk", req.UnitCostCZK);
            cmdL.Parameters.AddWithValue("@recvat", req.ReceivedAt);
            cmdL.Parameters.AddWithValue("@exp", req.ExpirationDate);
            cmdL.Parameters.AddWithValue("@mf", req.ManufacturerId);
            cmdL.Parameters.AddWithValue("@sn", req.SerialNo);
            cmdL.Parameters.AddWithValue("@hw", req.HasWarranty);
            cmdL.Parameters.AddWithValue("@wf", req.HasWarranty? req.WarrantyFrom:null);
            cmdL.Parameters.AddWithValue("@wt", req.HasWarranty? req.WarrantyTo:null);
			cmdL.Parameters.AddWithValue("@notes", req.Notes);
            lotId = Convert.ToInt32(cmdL.ExecuteScalar());
	    } else {
            using var cmdUL = new MySqlCommand(updLot, cn, tx);
            cmdUL.Parameters.AddWithValue("@id", lotId);
            cmdUL.Parameters.AddWithValue("@q", req.Qty);
            cmdUL.ExecuteNonQuery();
	    }

		const string insMov=@"INSERT INTO stock_movements (CompanyId,MovedAt,MovementType,ItemId,LotId,Qty,DocNo,Notes,UserId)
					VALUES (@c,@t,1,@i,@l,@q,@dn,@n,@u);
					SELECT LAST_INSERT_ID();";
        int movId;
        using (var cmdM = new MySqlCommand(insMov, cn, tx)) {
            cmdM.Parameters.AddWithValue("@c", companyId);
            cmdM.Parameters.AddWithValue("@t", DateTime.Now);
            cmdM.Parameters.AddWithValue("@i", req.ItemId);
            cmdM.Parameters.AddWithValue("@l", lotId);
            cmdM.Parameters.AddWithValue("@q", req.Qty);
            cmdM.Parameters.AddWithValue("@dn", (object?)req.DocNo??DBNull.Value);
            cmdM.Parameters.AddWithValue("@n", (object?)req.Notes??DBNull.Value);
            cmdM.Parameters.AddWithValue("@u", userId);
            movId = Convert.ToInt32(cmdM.ExecuteScalar());
        }

        // Nothing is visible to other connections before this commit. If any command above throws,
        // the transaction is disposed uncommitted and rolls back, so a lot change never survives
        // without its movement.
        tx.Commit();
        return new StockEntryResult(movId, lotId);
    }

    /// <summary>Výdej ze skladu – atomicky sníží RemainingQty o Qty (s kontrolou rozsahu) a nastaví lotu status WasUninstalled.</summary>
    public StockOutResult AddOut(int companyId, int userId, StockOutRequest req) {
        using var cn = Db.Open();

        using var tx = cn.BeginTransaction();
        const string chk=@"SELECT RemainingQty FROM stock_lots WHERE LotId=@l FOR UPDATE;";
        using (var c1 = new MySqlCommand(chk, cn, tx)) {
            c1.Parameters.AddWithValue("@l", req.LotId);
			var cur = Convert.ToDecimal(c1.ExecuteScalar());
            if (cur-req.Qty<0)
                throw new InvalidOperationException($"Nelze vydat {req.Qty} – zbývá jen {cur}.");
        }
        // Every issue sets DisplayStatus to 'WasUninstalled', whatever quantity remains;
        // AddEntry's update sets it back to 'IN_STOCK'.
        const string updLot = @"UPDATE stock_lots SET RemainingQty=RemainingQty-@q, DisplayStatus='WasUninstalled' WHERE LotId=@l;";
        using (var c2 = new MySqlCommand(updLot, cn, tx)) {
            c2.Parameters.AddWithValue("@l", req.LotId);
	        c2.Parameters.AddWithValue("@q", req.Qty);
            c2.ExecuteNonQuery();
        }

        // The request carries only a LotId, so the item is read from that lot inside the same
        // transaction and copied into the movement row.
        var itemId = Convert.ToInt32(new MySqlCommand("SELECT ItemId FROM stock_lots WHERE LotId=@l;", cn, tx) {
            Parameters = { new MySqlParameter("@l", req.LotId) }}.ExecuteScalar());

        // Type 2 is the value GetDispatchNote filters on. PartnerId and PersonId are stored as
        // given, with null written as NULL, next to the numeric RecipientKind.
        const string insMov=@"INSERT INTO stock_movements (CompanyId,MovedAt,MovementType,ItemId,LotId,Qty,DocNo,Notes,UserId,RecipientKind,PartnerId,PersonId)
					VALUES (@c,@t,2,@i,@l,@q,@dn,@n,@u,@rk,@pa,@pe);
					SELECT LAST_INSERT_ID();";
        int movId;
        using (var cmdM = new MySqlCommand(insMov, cn, tx)) {
            cmdM.Parameters.AddWithValue("@c", companyId);
            cmdM.Parameters.AddWithValue("@t", DateTime.Now);
            cmdM.Parameters.AddWithValue("@i", itemId);
            cmdM.Parameters.AddWithValue("@l", req.LotId);
            cmdM.Parameters.AddWithValue("@q", req.Qty);
            cmdM.Parameters.AddWithValue("@dn", (object?)req.DocNo??DBNull.Value);
			cmdM.Parameters.AddWithValue("@n", (object?)req.Notes??DBNull.Value);
            cmdM.Parameters.AddWithValue("@u", userId);
            cmdM.Parameters.AddWithValue("@rk", (int)req.RecipientKind);
			cmdM.Parameters.AddWithValue("@pa", req.PartnerId ?? (object)DBNull.Value);
			cmdM.Parameters.AddWithValue("@pe", req.PrivatePersonId ?? (object)DBNull.Value);
            movId = Convert.ToInt32(cmdM.ExecuteScalar());
        }
        tx.Commit();
        return new StockOutResult(movId);
    }

    /// <summary>Detail příjemky – parametry pro GoodsReceiptDialog (read-only).</summary>
    public GoodsReceiptView GetGoodsReceipt(int companyId, int movementId) {
        using var cn = Db.Open();

        var sql = @"SELECT m.DocNo, m.MovedAt,
                           c.CompanyId AS c_id, c.Name AS c_name,
                           s.PartnerId AS s_id, s.Name AS s_name,
                           u.UserId AS u_id, COALESCE(u.FullName, u.Username) AS u_name,
                           i.ItemId AS i_id, i.Name AS i_name, i.Unit AS i_unit,
                           l.LotId AS l_id, l.LotNumber AS l_number,
                           m.Qty, m.Notes, man.Name AS ManufacturerName
					FROM stock_movements m
					JOIN companies c ON c.CompanyId = m.CompanyId
					LEFT JOIN partners s ON s.PartnerId = m.PartnerId
					JOIN users u ON u.UserId = m.UserId
					JOIN items i ON i.ItemId = m.ItemId
					LEFT JOIN manufacturers man ON man.ManufacturerId = i.ManufacturerId
					JOIN stock_lots l ON l.LotId = m.LotId
					WHERE m.CompanyId=@c AND m.MovementId=@m AND m.MovementType=1;";
        using var cmd = new MySqlCommand(sql, cn);
        cmd.Parameters.AddWithValue("@c", companyId);
        cmd.Parameters.AddWithValue("@m", movementId);
        using var rd = cmd.ExecuteReader();
		if(!rd.Read())
			throw new InvalidOperationException($"GoodsReceipt {movementId} nenalezen.");
		// DocNo and MovedAt are read by position, so they must stay the first two columns of the
		// SELECT; the rest are read by alias.
		return new GoodsReceiptView {
			DocNo=rd.IsDBNull(0)?null:rd.GetString(0),
			MovedAt=rd.GetDateTime(1),
			Company=new Company(Convert.ToInt32(rd["c_id"]), rd.GetString("c_name")),
			Supplier=rd.IsDBNull(rd.GetOrdinal("s_id"))?null:new Partner(Convert.ToInt32(rd["s_id"]), rd.GetString("s_name")),
			ReceivedBy=new AppUser(Convert.ToInt32(rd["u_id"]), rd.GetString("u_name")),
			Item=new Item(Convert.ToInt32(rd["i_id"]), rd.GetString("i_name"), (MeasureUnit)rd.GetInt32("i_unit")),
			Lot=new StockLot(Convert.ToInt32(rd["l_id"]), rd.GetString("l_number")),
			Qty=rd.GetDecimal("Qty"),
			Notes=rd.IsDBNull(rd.GetOrdinal("Notes"))?null:rd.GetString("Notes"),
			ManufacturerName=rd.IsDBNull(rd.GetOrdinal("ManufacturerName"))?null:rd.GetString("ManufacturerName"),
		};
    }

    /// <summary>Detail výdejky – parametry pro DispatchNoteDialog (read-only).</summary>
    public DispatchNoteView GetDispatchNote(int companyId, int movementId) {
        using var cn = Db.Open();

        var sql = @"SELECT m.DocNo, m.MovedAt,
                           c.CompanyId AS c_id, c.Name AS c_name,
                           u.UserId AS u_id, COALESCE(u.FullName, u.Username) AS u_name,
                           i.ItemId AS i_id, i.Name AS i_name, i.Unit AS i_unit,
                           l.LotId AS l_id, l.LotNumber AS l_number,
                           m.Qty, m.Notes, m.RecipientKind,
                           man.Name AS ManufacturerName,
						   pt.PartnerId, pt.Name AS PartnerName, pt.ICO AS PartnerICO,
						   pr.PersonId, pr.FirstName AS PersonFirst, pr.LastName AS PersonLast, pr.Email AS PersonEmail, pr.Phone AS PersonPhone
					FROM stock_movements m
					JOIN companies c ON c.CompanyId = m.CompanyId
					JOIN users u ON u.UserId = m.UserId
					JOIN items i ON i.ItemId = m.ItemId
					LEFT JOIN manufacturers man ON man.ManufacturerId = i.ManufacturerId
					LEFT JOIN partners pt ON pt.PartnerId = m.PartnerId
					LEFT JOIN private_persons pr ON pr.PersonId = m.PersonId
					JOIN stock_lots l ON l.LotId = m.LotId
					WHERE m.CompanyId=@c AND m.MovementId=@m AND m.MovementType=2;";
        using var cmd = new MySqlCommand(sql, cn);
        cmd.Parameters.AddWithValue("@c", companyId);
        cmd.Parameters.AddWithValue("@m", movementId);
        using var rd = cmd.ExecuteReader();
		if(!rd.Read())
			throw new InvalidOperationException($"DispatchNote {movementId} nenalezen.");
		// RecipientKind decides which recipient object is built: Partner fills RecipientPartner,
		// PrivatePerson fills RecipientPerson, and the other stays null. Any other kind leaves
		// both null. AddOut always writes a kind, so rows it created carry a value here.
		var rk=(RecipientKind)Convert.ToInt32(rd["RecipientKind"]);
		return new DispatchNoteView {
			DocNo=rd.IsDBNull(0)?null:rd.GetString(0),
			MovedAt=rd.GetDateTime(1),
			Company=new Company(Convert.ToInt32(rd["c_id"]), rd.GetString("c_name")),
			IssuedBy=new AppUser(Convert.ToInt32(rd["u_id"]), rd.GetString("u_name")),
			Item=new Item(Convert.ToInt32(rd["i_id"]), rd.GetString("i_name"), (MeasureUnit)rd.GetInt32("i_unit")),
			Lot=new StockLot(Convert.ToInt32(rd["l_id"]), rd.GetString("l_number")),
			Qty=rd.GetDecimal("Qty"),
			Notes=rd.IsDBNull(rd.GetOrdinal("Notes"))?null:rd.GetString("Notes"),
			RecipientKind=rk,
			ManufacturerName=rd.IsDBNull(rd.GetOrdinal("ManufacturerName"))?null:rd.GetString("ManufacturerName"),
			RecipientPartner=rk==RecipientKind.Partner?new Partner(Convert.ToInt32(rd["PartnerId"]), rd.GetString("PartnerName")):null,
			RecipientPerson=rk==RecipientKind.PrivatePerson?new PrivatePerson(Convert.ToInt32(rd["PersonId"]), rd.GetString("PersonFirst"), rd.GetString("PersonLast")):null,
        };
    }
}

/// <summary>
/// Flat row for the movement list, filled by GetMovements. Text properties that must not be null
/// default to empty, while columns from optional joins are nullable.
/// </summary>
public class MovementView {
	public int Id { get; set; }
	public DateTime MovedAt { get; set; }
	public StockMovementType MovementType { get; set; }
	public int ItemId { get; set; }
	public string ItemName { get; set; } = string.Empty;
	public MeasureUnit Unit { get; set; } = 0;
	public string ItemPhotoPath { get; set; } = string.Empty;
	public int LotId { get; set; }
	public string LotNumber { get; set; } = string.Empty;
	public decimal Qty { get; set; }
	public string? DocNo { get; set; }
	public RecipientKind? RecipientKind { get; set; }
	public string? CounterpartyName { get; set; }
	public string? CounterpartyKindDisplay { get; set; }
	public string UserName { get; set; } = string.Empty;
	public string? Notes { get; set; }
}

/// <summary>
/// Input to AddOut. Qty is checked against the lot's RemainingQty, and PartnerId or PrivatePersonId
/// is stored as given to name the recipient.
/// </summary>
public class StockOutRequest {
	public int LotId {get;set;}
	public decimal Qty {get;set;}
	public string? DocNo { get; set; }
	public string? Notes { get; set; }
	public RecipientKind RecipientKind {get;set;}
	public int? PartnerId { get; set; }
	public int? PrivatePersonId { get; set; }
}

public class GoodsReceiptView {
	public string DocNo { get; set; } = string.Empty;
	public DateTime MovedAt { get; set; }
	public Company Company { get; set; } = null!;
	public Partner? Supplier { get; set; }
	public AppUser ReceivedBy { get; set; } = null!;
	public Item Item { get; set; } = null!;
	public StockLot Lot { get; set; } = null!;
	public decimal Qty { get; set; }
	public string? Notes { get; set; }
	public string? ManufacturerName { get; set; }
}

/// <summary>
/// Data for the dispatch note dialog, filled by GetDispatchNote. At most one of RecipientPartner
/// and RecipientPerson is set, chosen by RecipientKind.
/// </summary>
public class DispatchNoteView {
	public string DocNo { get; set; } = string.Empty;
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
