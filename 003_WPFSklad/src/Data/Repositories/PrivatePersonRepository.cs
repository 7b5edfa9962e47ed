/*
 * Reads and inserts PRIVATE_PERSON rows with Dapper, one connection per call. The selects alias
 * FULL_NAME and IDENT_NO to the property names, and the list and search queries skip rows without
 * a positive ID.
 */
using Dapper;
using WPFSklad.Models;

namespace WPFSklad.Data.Repositories;

public class PrivatePersonRepository
{
    public IReadOnlyList<PrivatePerson> GetAll(int companyId)
    {
        using var conn = DatabaseContext.OpenConnection();
        return conn.Query<PrivatePerson>(
            "SELECT ID, FULL_NAME AS FullName, IDENT_NO AS IdentNo, PHONE AS Phone, ADDRESS AS Address " +
            "FROM PRIVATE_PERSON WHERE ID > 0 ORDER BY FULL_NAME").ToList();
    }

    public IReadOnlyList<PrivatePerson> Search(int companyId, string term)
    {
        using var conn = DatabaseContext.OpenConnection();
        // Matches the term anywhere in FULL_NAME or IDENT_NO. A person whose IDENT_NO is NULL can
        // still be found by name, since the OR needs only one side to be true.
        var like = $"%{term}%";
        return conn.Query<PrivatePerson>(
            "SELECT ID, FULL_NAME AS FullName, IDENT_NO AS IdentNo, PHONE AS Phone, ADDRESS AS Address " +
            "FROM PRIVATE_PERSON WHERE ID > 0 AND (FULL_NAME LIKE @like OR IDENT_NO LIKE @like) " +
            "ORDER BY FULL_NAME",
            new { like }).ToList();
    }

    public PrivatePerson? GetById(int companyId, int id)
    {
        using var conn = DatabaseContext.OpenConnection();
        return conn.QueryFirstOrDefault<PrivatePerson>(
            "SELECT ID, FULL_NAME AS FullName, IDENT_NO AS IdentNo, PHONE AS Phone, ADDRESS AS Address " +
            "FROM PRIVATE_PERSON WHERE ID = @id",
            new { id });
    }

    public int Insert(PrivatePerson p)
    {
        using var conn = DatabaseContext.OpenConnection();
        conn.Execute(
            "INSERT INTO PRIVATE_PERSON (EDIT_DATE, USER_ID, FULL_NAME, IDENT_NO, PHONE, ADDRESS) " +
            "VALUES (@EDIT_DATE, @USER_ID, @FullName, @IdentNo, @Phone, @Address)",
            p);
        // Runs as a separate command on the same connection, so last_insert_rowid() still reports
        // this insert's key, which is also copied into p.Id.
        var newId = conn.ExecuteScalar<int>("SELECT last_insert_rowid();");
        p.Id = newId;
        return newId;
    }
}
