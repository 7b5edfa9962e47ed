/*
 * Rebuilds the database schema with hand-written DDL run through Dapper, discarding every row of
 * the seven listed tables on each call. Initialize opens one connection and hands it to
 * ExecuteSql, which runs a lazily built sequence of statements in order: first a drop for every
 * table, then a create for every table. Drops go from referencing tables to the tables they
 * reference, and creates go the other way. As a result, each foreign key names a table that exists
 * at the moment its statement runs.
 */
using Dapper;
using WPFSklad.Models;

namespace WPFSklad.Data;

/// <summary>
/// Drops all tables and re-creates them from scratch using raw SQL.
/// Uses Dapper connection so we control the exact DDL.
/// </summary>
public class DatabaseInitializer
{
    /// <summary>
    /// Runs the whole drop-and-create sequence on a single connection; an exception from any
    /// statement propagates out of Initialize at that point.
    /// </summary>
    public void Initialize()
    {
        // The using declaration releases the connection when Initialize returns, including when a
        // statement throws.
        using var conn = DatabaseContext.OpenConnection();

        ExecuteSql(conn);
    }

    // -----------------------------------------------------------------------
    private static void ExecuteSql(System.Data.IDbConnection conn)
    {
        // A local iterator, so each statement string is produced only when the loop asks for it.
        // Every ID column is INTEGER PRIMARY KEY, which makes it an alias of the row id, so
        // inserts that omit ID get a new key that the repositories read back with
        // last_insert_rowid(). CHECK constraints reject PACK_SIZE or ITEMS_PER_PACK below 1, a
        // negative UNIT_PRICE, PACKS_COUNT or REMAINING_QTY, and a QTY of zero or less. The UNIQUE
        // constraints on partner name, item code and private person name cover the whole table.
        static IEnumerable<string> Statements()
        {
            // IF EXISTS lets the first run succeed on an empty database. MOVEMENT goes first
            // because it references STOCK_LOT, PARTNER and PRIVATE_PERSON. STOCK_LOT references
            // ITEMS and PARTNER, and ITEMS references PARTNER, so each table is dropped before the
            // tables it points to.
            yield return "DROP TABLE IF EXISTS MOVEMENT";
            yield return "DROP TABLE IF EXISTS STOCK_LOT";
            yield return "DROP TABLE IF EXISTS ITEMS";
            yield return "DROP TABLE IF EXISTS PRIVATE_PERSON";
            yield return "DROP TABLE IF EXISTS PARTNER";
            yield return "DROP TABLE IF EXISTS PERSON";
            yield return "DROP TABLE IF EXISTS CONFIG";

            // -- Table Person (owner entity for single-company environment) --
            yield return "CREATE TABLE PERSON (" +
                         "  ID         INTEGER NOT NULL PRIMARY KEY," +
                         "  NAME       VARCHAR(100) NOT NULL," +
                         "  EDIT_DATE  DATE," +
                         "  USER_ID    INTEGER," +
                         "  COUNTRY    VARCHAR(10)," +
                         "  CITY       VARCHAR(50)," +
                         "  EIK        VARCHAR(13)," +
                         "  VAT_NO     VARCHAR(20)," +
                         "  ADDRESS    VARCHAR(255)," +
                         "  POST_CODE  VARCHAR(10)," +
                         "  MOL        VARCHAR(100)," +
                         "  PHONE      VARCHAR(30)," +
                         "  EMAIL      VARCHAR(100)," +
                         "  WEB        VARCHAR(100)," +
                         "  BANK       VARCHAR(100)," +
                         "  IBAN       VARCHAR(34)," +
                         "  BIC        VARCHAR(11)" +
                         ")";

            // -- Table Config --
            yield return "CREATE TABLE CONFIG (" +
                         "  ID        INTEGER NOT NULL PRIMARY KEY," +
                         "  CORD      VARCHAR(32) NOT NULL," +
                         "  PASW      VARCHAR(100) NOT NULL" +
                         ")";

            // -- Table Partner (unified: supplier + customer + manufacturer) --
            yield return "CREATE TABLE PARTNER (" +
                         "  ID         INTEGER NOT NULL PRIMARY KEY," +
                         "  NAME       VARCHAR(100) NOT NULL," +
                         "  EDIT_DATE  DATE," +
                         "  USER_ID    INTEGER," +
                         "  CODE       VARCHAR(20)," +
                         "  VAT_NO     VARCHAR(20)," +
                         "  EIK        VARCHAR(13)," +
                         "  COUNTRY    VARCHAR(10)," +
                         "  CITY       VARCHAR(50)," +
                         "  ADDRESS    VARCHAR(255)," +
                         "  POST_CODE  VARCHAR(10)," +
                         "  MOL        VARCHAR(100)," +
                         "  PHONE      VARCHAR(30)," +
                         "  EMAIL      VARCHAR(100)," +
                         "  WEB        VARCHAR(100)," +
                         "  BANK       VARCHAR(100)," +
                         "  IBAN       VARCHAR(34)," +
                         "  BIC        VARCHAR(11)," +
                         "  CONSTRAINT UX_partner_name UNIQUE (NAME)" +
                         ")";

            // -- Table Items --
            yield return "CREATE TABLE ITEMS (" +
                         "  ID              INTEGER NOT NULL PRIMARY KEY," +
                         "  EDIT_DATE       DATE," +
                         "  USER_ID         INTEGER," +
                         "  NAME            VARCHAR(100) NOT NULL," +
                         "  CODE            VARCHAR(20) NOT NULL," +
                         "  UNIT            INTEGER NOT NULL," +
                         "  MANUFACTURER_ID INTEGER," +
                         "  DESCRIPTION     VARCHAR(255)," +
                         "  PHOTO_PATH      VARCHAR(512)," +
                         "  PACK_SIZE       INTEGER NOT NULL DEFAULT 1 CHECK (PACK_SIZE >= 1)," +
                         "  CONSTRAINT UX_item_code UNIQUE (CODE)," +
                         "  FOREIGN KEY (MANUFACTURER_ID) REFERENCES PARTNER(ID) ON DELETE SET NULL " +
                         ")";

            // -- Table PrivatePerson --
            yield return "CREATE TABLE PRIVATE_PERSON (" +
                         "  ID         INTEGER NOT NULL PRIMARY KEY," +
                         "  EDIT_DATE  DATE," +
                         "  USER_ID    INTEGER," +
                         "  FULL_NAME  VARCHAR(100) NOT NULL," +
                         "  IDENT_NO   VARCHAR(20)," +
                         "  PHONE      VARCHAR(30)," +
                         "  ADDRESS    VARCHAR(255)," +
                         "  CONSTRAINT UX_private_person_name UNIQUE (FULL_NAME)" +
                         ")";

            // -- Table StockLot --
            yield return "CREATE TABLE STOCK_LOT (" +
                         "  ID            INTEGER NOT NULL PRIMARY KEY," +
                         "  EDIT_DATE     DATE," +
                         "  USER_ID       INTEGER," +
                         "  ITEM_ID       INTEGER NOT NULL," +
                         "  SUPPLIER_ID   INTEGER NOT NULL," +
                         "  LOT_NUMBER    VARCHAR(50) NOT NULL," +
                         "  UNIT_PRICE    NUMERIC(15,4) NOT NULL CHECK (UNIT_PRICE >= 0)," +
                         "  PACKS_COUNT   INTEGER NOT NULL CHECK (PACKS_COUNT >= 0)," +
                         "  ITEMS_PER_PACK INTEGER NOT NULL DEFAULT 1 CHECK (ITEMS_PER_PACK >= 1)," +
                         "  REMAINING_QTY NUMERIC(15,3) NOT NULL CHECK (REMAINING_QTY >= 0)," +
                         "  ENTRY_DATE    DATE NOT NULL," +
                         "  EXPIRY_DATE   DATE NOT NULL," +
                         "  FOREIGN KEY (ITEM_ID)     REFERENCES ITEMS(ID)," +
                         "  FOREIGN KEY (SUPPLIER_ID) REFERENCES PARTNER(ID)" +
                         ")";

            // -- Table StockMovement --
            yield return "CREATE TABLE MOVEMENT (" +
                         "  ID               INTEGER NOT NULL PRIMARY KEY," +
                         "  EDIT_DATE        DATE," +
                         "  USER_ID          INTEGER," +
                         "  LOT_ID           INTEGER NOT NULL," +
                         "  MOVEMENT_TYPE    INTEGER NOT NULL," +
                         "  QTY              NUMERIC(15,3) NOT NULL CHECK (QTY > 0)," +
                         "  DOC_NO           VARCHAR(50), " +
                         "  RECIPIENT_KIND   INTEGER," +
                         "  PARTNER_ID        INTEGER," +
                         "  PRIVATE_PERSON_ID INTEGER," +
                         "  MOVED_AT         DATE NOT NULL," +
                         "  NOTES            VARCHAR(255)," +
                         "  FOREIGN KEY (LOT_ID) REFERENCES STOCK_LOT(ID)," +
                         "  FOREIGN KEY (PARTNER_ID) REFERENCES PARTNER(ID)," +
                         "  FOREIGN KEY (PRIVATE_PERSON_ID) REFERENCES PRIVATE_PERSON(ID)" +
                         ")";
        }

        // Each statement is sent as its own command in the iterator's order. No transaction is
        // opened here, and the first statement that throws ends the loop.
        foreach (var stmt in Statements())
            conn.Execute(stmt);
    }
}
