/*
 * Reads and writes rows of the MySQL users table, with each method opening its own connection
 * through Db.Open and disposing the connection, command and reader when it returns. Listing,
 * single lookup and deletion are limited to one company. Update matches on user id alone, and the
 * username check covers all companies. Passwords come in as plain text and are stored only as
 * BCrypt hashes. Both select statements list the same columns in the same order before handing the
 * reader to AppUser.
 */
using MySqlConnector;
using WPFSklad.Data;
using WPFSklad.Models;
namespace WPFSklad.Data.Repositories;

public class UserRepository
{
    public IReadOnlyList<AppUser> GetByCompany(int companyId) {
        using var cn = Db.Open();
        // Rows are sorted by last name, then first name. A company with no users gives an empty
        // list.
        const string sql=@"SELECT UserId, CompanyId, Username, FirstName, LastName, FullName, Email, Phone, PasswordHash, RoleId, IsActive, CreatedAt FROM users WHERE CompanyId=@c ORDER BY LastName, FirstName;";
        using var cmd = new MySqlCommand(sql, cn);
        cmd.Parameters.AddWithValue("@c", companyId);
        using var r = cmd.ExecuteReader();
        var items= new List<AppUser>();
        while (r.Read()) items.Add(new AppUser(r));
        return items;
    }

    public AppUser? GetById(int companyId, int id) {
        using var cn = Db.Open();

        const string sql=@"SELECT UserId, CompanyId, Username, FirstName, LastName, FullName, Email, Phone, PasswordHash, RoleId, IsActive, CreatedAt FROM users WHERE CompanyId=@c AND UserId=@i;";
        using var cmd = new MySqlCommand(sql, cn);
        cmd.Parameters.AddWithValue("@c", companyId);
        cmd.Parameters.AddWithValue("@i", id);
        using var r=cmd.ExecuteReader();
		// Only the first row is read. A missing id, or an id that belongs to another company,
		// returns null.
		return r.Read()?new AppUser(r):null;
    }

    public int Insert(AppUser u, string password) {
        using var cn = Db.Open();

        // The trailing SELECT LAST_INSERT_ID() runs in the same command, so ExecuteScalar returns
        // the UserId the database just generated, which becomes the method's result.
        const string sql=@"INSERT INTO users (CompanyId, Username, FirstName, LastName, FullName, Email, Phone,
            PasswordHash, RoleId, IsActive, CreatedAt) VALUES (@c,@u,@fn,@ln,@fu,@e,@p,@ph,@r,@a,@ct); SELECT LAST_INSERT_ID();";
        using var cmd = new MySqlCommand(sql, cn);
        cmd.Parameters.AddWithValue("@c", u.CompanyId);
        cmd.Parameters.AddWithValue("@u", u.Username);
        cmd.Parameters.AddWithValue("@fn", u.FirstName);
        cmd.Parameters.AddWithValue("@ln", u.LastName);
        cmd.Parameters.AddWithValue("@fu", u.FullName);
        // Null email and phone values are passed as DBNull.Value so they are stored as SQL NULL.
        cmd.Parameters.AddWithValue("@e", (object?)u.Email??DBNull.Value);
        cmd.Parameters.AddWithValue("@p", (object?)u.Phone??DBNull.Value);
        // The plain password is hashed with BCrypt before storage, and each call uses a fresh
        // salt, so the same password produces different hashes.
        cmd.Parameters.AddWithValue("@ph", BCrypt.Net.BCrypt.HashPassword(password));
        cmd.Parameters.AddWithValue("@r", u.RoleId);
        cmd.Parameters.AddWithValue("@a", u.IsActive);
        cmd.Parameters.AddWithValue("@ct", u.CreatedAt);
        return Convert.ToInt32(cmd.ExecuteScalar());
    }

    public void Update(AppUser u, string? newPassword) {
        using var cn = Db.Open();

        // Every column is overwritten from u, including CompanyId and CreatedAt, and the row is
        // matched by UserId only, so u must carry current values for all fields.
        const string sql=@"UPDATE users SET CompanyId=@c, Username=@u, FirstName=@fn, LastName=@ln, FullName=@fu,
            Email=@e, Phone=@p, PasswordHash=@ph, RoleId=@r, IsActive=@a, CreatedAt=@ct WHERE UserId=@i;";
        using var cmd = new MySqlCommand(sql, cn);
        cmd.Parameters.AddWithValue("@c", u.CompanyId);
        cmd.Parameters.AddWithValue("@u", u.Username);
        cmd.Parameters.AddWithValue("@fn", u.FirstName);
        cmd.Parameters.AddWithValue("@ln", u.LastName);
        cmd.Parameters.AddWithValue("@fu", u.FullName);
        cmd.Parameters.AddWithValue("@e", (object?)u.Email ?? DBNull.Value);
        cmd.Parameters.AddWithValue("@p", (object?)u.Phone ?? DBNull.Value);
        // A null or empty newPassword keeps u.PasswordHash as given, so u must hold the stored
        // hash in that case; otherwise the new text is hashed.
        cmd.Parameters.AddWithValue("@ph", string.IsNullOrEmpty(newPassword) ? u.PasswordHash : BCrypt.Net.BCrypt.HashPassword(newPassword));
        cmd.Parameters.AddWithValue("@r", u.RoleId);
        cmd.Parameters.AddWithValue("@a", u.IsActive);
        cmd.Parameters.AddWithValue("@ct", u.CreatedAt);
        cmd.Parameters.AddWithValue("@i", u.UserId);
        cmd.ExecuteNonQuery();
    }

    public void Delete(int companyId, int id) {
        using var cn = Db.Open();
        // Matching CompanyId as well means an id from another company deletes nothing.
        const string sql="DELETE FROM users WHERE CompanyId=@c AND UserId=@i;";
        using var cmd = new MySqlCommand(sql, cn);
        cmd.Parameters.AddWithValue("@c", companyId);
        cmd.Parameters.AddWithValue("@i", id);
        cmd.ExecuteNonQuery();
    }

    public bool UsernameExists(string username, int? excludeId = null) {
        using var cn = Db.Open();
        // With excludeId null, @x IS NULL holds and any row with that name counts. With excludeId
        // 5, user 5's own row is skipped, so saving user 5 without renaming reports no clash.
        const string sql="SELECT COUNT(*) FROM users WHERE Username=@u AND (@x IS NULL OR UserId<>@x);";
        using var cmd = new MySqlCommand(sql, cn);
        cmd.Parameters.AddWithValue("@u", username);
        cmd.Parameters.AddWithValue("@x", (object?)excludeId ?? DBNull.Value);
        return Convert.ToInt32(cmd.ExecuteScalar())>0;
    }
}
