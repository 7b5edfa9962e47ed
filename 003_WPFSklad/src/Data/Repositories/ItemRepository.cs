/*
 * Reads and writes ITEMS rows with Dapper, opening a new connection for each call and releasing it
 * before returning. The list and search queries return only rows with a positive ID, sorted by
 * NAME. Insert copies the generated key back into the passed Item.
 */
using Dapper;
using WPFSklad.Models;

namespace WPFSklad.Data.Repositories;

public class ItemRepository
{
    public IReadOnlyList<Item> GetAll(int companyId)
    {
        using var conn = DatabaseContext.OpenConnection();
        return conn.Query<Item>(
            "SELECT * FROM ITEMS WHERE ID > 0 ORDER BY NAME")
            .ToList();
    }

    public Item? GetById(int companyId, int id)
    {
        using var conn = DatabaseContext.OpenConnection();
        return conn.QueryFirstOrDefault<Item>(
            "SELECT * FROM ITEMS WHERE ID = @id",
            new { id });
    }

    public IReadOnlyList<Item> Search(int companyId, string term)
    {
        using var conn = DatabaseContext.OpenConnection();
        // The term is wrapped in % signs, so it matches anywhere in NAME or CODE: 'ab' finds
        // 'Cable'. An empty term gives '%%', which matches every row, and any % or _ in the term
        // acts as a wildcard.
        var like = $"%{term}%";
        return conn.Query<Item>(
            "SELECT * FROM ITEMS WHERE ID > 0 " +
            "  AND (NAME LIKE @like OR CODE LIKE @like) " +
            "ORDER BY NAME",
            new { like })
            .ToList();
    }

    public int Insert(Item it)
    {
        using var conn = DatabaseContext.OpenConnection();
        // The insert and last_insert_rowid() run as one command on the same connection, so the
        // scalar is the key this insert generated.
        var newId = conn.ExecuteScalar<int>(
            "INSERT INTO ITEMS (EDIT_DATE, USER_ID, NAME, CODE, UNIT, MANUFACTURER_ID, DESCRIPTION, PHOTO_PATH, PACK_SIZE) " +
            "VALUES (@EDIT_DATE, @USER_ID, @NAME, @CODE, @UNIT, @MANUFACTURER_ID, @DESCRIPTION, @PHOTO_PATH, @PACK_SIZE); " +
            "SELECT last_insert_rowid();",
            it);
        it.Id = newId;
        return newId;
    }

    public void Update(Item it)
    {
        using var conn = DatabaseContext.OpenConnection();
        conn.Execute(
            "UPDATE ITEMS SET EDIT_DATE = @EDIT_DATE, USER_ID = @USER_ID, " +
            "NAME = @NAME, CODE = @CODE, UNIT = @UNIT, MANUFACTURER_ID = @MANUFACTURER_ID, " +
            "DESCRIPTION = @DESCRIPTION, PHOTO_PATH = @PHOTO_PATH, PACK_SIZE = @PACK_SIZE " +
            "WHERE ID = @Id",
            it);
    }

    public void Delete(int companyId, int id)
    {
        using var conn = DatabaseContext.OpenConnection();
        conn.Execute(
            "DELETE FROM ITEMS WHERE ID = @id",
            new { id });
    }
}
