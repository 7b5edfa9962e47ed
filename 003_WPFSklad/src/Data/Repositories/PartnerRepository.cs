/*
 * Reads and writes PARTNER rows with Dapper, one connection per call. Every read lists its columns
 * and aliases the underscored ones, such as VAT_NO AS VatNo, so Dapper can fill the matching
 * Partner properties; the other columns match by name regardless of case. Search is the only
 * method that splices text into SQL. That text is either a value from SearchColumns or the literal
 * NAME.
 */
using Dapper;
using WPFSklad.Models;

namespace WPFSklad.Data.Repositories;

public class PartnerRepository
{
    /// <summary>
    /// Maps a caller's field name to a column name. The comparer ignores case, so 'vatno', 'VatNo'
    /// and 'VAT_NO' all resolve to VAT_NO. Both the column spelling and the property spelling are
    /// accepted for the underscored columns.
    /// </summary>
    private static readonly Dictionary<string, string> SearchColumns = new(StringComparer.OrdinalIgnoreCase)
    {
        ["NAME"] = "NAME", ["CODE"] = "CODE", ["VAT_NO"] = "VAT_NO", ["VatNo"] = "VAT_NO",
        ["EIK"] = "EIK", ["COUNTRY"] = "COUNTRY", ["CITY"] = "CITY", ["ADDRESS"] = "ADDRESS",
        ["POST_CODE"] = "POST_CODE", ["PostCode"] = "POST_CODE", ["MOL"] = "MOL", ["PHONE"] = "PHONE",
        ["EMAIL"] = "EMAIL", ["WEB"] = "WEB", ["BANK"] = "BANK", ["IBAN"] = "IBAN", ["BIC"] = "BIC"
    };

    public IReadOnlyList<Partner> GetAll(int companyId)
    {
        using var conn = DatabaseContext.OpenConnection();
        return conn.Query<Partner>(
            "SELECT ID, NAME, CODE, VAT_NO AS VatNo, EIK, COUNTRY AS Country, CITY AS City, " +
            "ADDRESS AS Address, POST_CODE AS PostCode, MOL AS Mol, PHONE AS Phone, EMAIL AS Email, " +
            "WEB AS Web, BANK AS Bank, IBAN AS Iban, BIC AS Bic " +
            "FROM PARTNER WHERE ID > 0 ORDER BY NAME").ToList();
    }

    public Partner? GetById(int companyId, int id)
    {
        using var conn = DatabaseContext.OpenConnection();
        return conn.QueryFirstOrDefault<Partner>(
            "SELECT ID, NAME, CODE, VAT_NO AS VatNo, EIK, COUNTRY AS Country, CITY AS City, " +
            "ADDRESS AS Address, POST_CODE AS PostCode, MOL AS Mol, PHONE AS Phone, EMAIL AS Email, " +
            "WEB AS Web, BANK AS Bank, IBAN AS Iban, BIC AS Bic " +
            "FROM PARTNER WHERE ID = @id", new { id });
    }

    public IReadOnlyList<Partner> Search(int companyId, string term, string field)
    {
        using var conn = DatabaseContext.OpenConnection();
        var like = $"%{term}%";
        // A null or unknown field falls back to NAME: 'postcode' searches POST_CODE, while
        // 'Phone2' searches NAME. The term itself stays a bound parameter, wrapped in % for a
        // match anywhere in the column.
        var column = field != null && SearchColumns.TryGetValue(field, out var c) ? c : "NAME";
        return conn.Query<Partner>(
            $"SELECT ID, NAME, CODE, VAT_NO AS VatNo, EIK, COUNTRY AS Country, CITY AS City, " +
            $"ADDRESS AS Address, POST_CODE AS PostCode, MOL AS Mol, PHONE AS Phone, EMAIL AS Email, " +
            $"WEB AS Web, BANK AS Bank, IBAN AS Iban, BIC AS Bic " +
            $"FROM PARTNER WHERE ID > 0 AND {column} LIKE @like ORDER BY NAME", new { like }).ToList();
    }

    public int Insert(Partner p)
    {
        using var conn = DatabaseContext.OpenConnection();
        conn.Execute(
            "INSERT INTO PARTNER (EDIT_DATE, USER_ID, NAME, CODE, VAT_NO, EIK, COUNTRY, CITY, ADDRESS, POST_CODE, MOL, PHONE, EMAIL, WEB, BANK, IBAN, BIC) " +
            "VALUES (@EDIT_DATE, @USER_ID, @NAME, @CODE, @VatNo, @Eik, @Country, @City, @Address, @PostCode, @Mol, @Phone, @Email, @Web, @Bank, @Iban, @Bic)",
            p);
        // Read in a second command on the same connection. last_insert_rowid() is kept per
        // connection, so it returns the key of the insert just before it.
        var newId = conn.ExecuteScalar<int>("SELECT last_insert_rowid();");
        p.Id = newId;
        return newId;
    }

    public void Update(Partner p)
    {
        using var conn = DatabaseContext.OpenConnection();
        // Matches on @Id, so a Partner whose Id has no row changes nothing and raises no error.
        conn.Execute(
            "UPDATE PARTNER SET EDIT_DATE = @EDIT_DATE, USER_ID = @USER_ID, " +
            "NAME = @NAME, CODE = @CODE, VAT_NO = @VatNo, EIK = @Eik, COUNTRY = @Country, " +
            "CITY = @City, ADDRESS = @Address, POST_CODE = @PostCode, MOL = @Mol, PHONE = @Phone, " +
            "EMAIL = @Email, WEB = @Web, BANK = @Bank, IBAN = @Iban, BIC = @Bic " +
            "WHERE ID = @Id",
            p);
    }

    public void Delete(int companyId, int id)
    {
        using var conn = DatabaseContext.OpenConnection();
        conn.Execute("DELETE FROM PARTNER WHERE ID = @id", new { id });
    }
}
