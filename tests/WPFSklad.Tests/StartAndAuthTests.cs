using Microsoft.Data.Sqlite;
using WPFSklad.Data;
using WPFSklad.Data.Repositories;
using WPFSklad.Models;
using WPFSklad.Services;
using Xunit;

namespace WPFSklad.Tests;

public class StartAndAuthTests
{
    [Fact]
    public void Start_CreatesDatabase_AndGivesExistingCompaniesAUuid()
    {
        var app = new TestApp();
        Assert.True(File.Exists(Path.Combine(app.Dir, "sklad.db")));
        using (var c = new SqliteConnection(AppDbContext.ConnectionString))
        {
            c.Open();
            using var cmd = c.CreateCommand();
            cmd.CommandText = "INSERT INTO Companies (Name, Uuid, CreatedAt) VALUES ('Stara', '', '2020-01-01')";
            cmd.ExecuteNonQuery();
        }

        app.Get<DatabaseInitializer>().Initialize();   // second start: idempotent, fills the empty uuid

        using var db = new AppDbContext();
        var old = db.Companies.Single(c => c.Name == "Stara");
        Assert.True(Guid.TryParse(old.Uuid, out _));
    }

    [Fact]
    public void Register_CreatesCompanyWithAdmin_AndTwoCompaniesCanRegister()
    {
        var app = new TestApp();
        var auth = app.Get<AuthService>();
        Assert.False(auth.UsernameExists("ana"));

        var (user, company) = auth.Register(new RegistrationData
            { Username = "ana", Password = "pass1", FullName = "Ana", CompanyName = "Alfa", Eik = "111", CompanyEmail = "a@alfa.bg" });
        var (_, second) = auth.Register(new RegistrationData { Username = " boris ", Password = "pass2", CompanyName = "Beta" });

        Assert.True(auth.UsernameExists("ana"));          // RegisterWindow refuses a taken username with this
        Assert.True(user.IsAdmin);
        Assert.Equal(company.Id, user.CompanyId);
        Assert.NotEqual(company.Uuid, second.Uuid);
        var stored = app.Get<UserRepository>().GetById(company.Id, user.Id)!;
        Assert.NotEqual("pass1", stored.PasswordHash);
        Assert.Equal("a@alfa.bg", new AppDbContext().Companies.Single(c => c.Id == company.Id).Email);
        Assert.True(auth.Login("boris", "pass2"));          // stored trimmed, as Login looks it up
    }

    [Fact]
    public void Login_SignsIn_RefusesWrongPasswordAndInactiveUser_LogoutSignsOut()
    {
        var app = new TestApp();
        var auth = app.Get<AuthService>();
        var (admin, company) = auth.Register(new RegistrationData { Username = "ana", Password = "pass1", CompanyName = "Alfa" });
        var users = app.Get<UserRepository>();
        users.Insert(new AppUser { CompanyId = company.Id, Username = "clerk", IsActive = true }, "pw");
        users.Insert(new AppUser { CompanyId = company.Id, Username = "gone", IsActive = false }, "pw");

        Assert.False(auth.Login("ana", "wrong"));
        Assert.False(auth.Login("gone", "pw"));
        Assert.False(auth.Login("nobody", "pw"));
        Assert.False(app.Ctx.IsLoggedIn);

        Assert.True(auth.Login("clerk", "pw"));
        Assert.False(auth.IsAdmin);                        // MainWindow hides Users

        Assert.True(auth.Login("ana", "pass1"));
        Assert.Equal(admin.Id, app.Ctx.UserId);
        Assert.Equal("Alfa", app.Ctx.Company!.Name);
        Assert.True(auth.IsAdmin);

        auth.Logout();
        Assert.False(app.Ctx.IsLoggedIn);
        Assert.False(auth.IsAdmin);
    }

    [Fact]
    public void Users_InsertUpdateWithAndWithoutPassword_UsernameExistsExcludesSelf()
    {
        var app = new TestApp();
        var (admin, company) = app.SignedIn();
        var users = app.Get<UserRepository>();
        var auth = app.Get<AuthService>();
        var id = users.Insert(new AppUser { CompanyId = company.Id, Username = "ivan", IsActive = true }, "one");

        users.Update(new AppUser { Id = id, CompanyId = company.Id, Username = "ivan2", FullName = "Иван", IsActive = true }, null!);
        Assert.True(auth.Login("ivan2", "one"));           // no new password: the old one stays

        users.Update(new AppUser { Id = id, CompanyId = company.Id, Username = "ivan2", IsActive = true }, "two");
        Assert.False(auth.Login("ivan2", "one"));
        Assert.True(auth.Login("ivan2", "two"));

        Assert.True(users.UsernameExists("ivan2"));
        Assert.False(users.UsernameExists("ivan2", id));   // editing oneself keeps one's name
        Assert.Equal(new[] { "admin", "ivan2" }, users.GetByCompany(company.Id).Select(u => u.Username));

        users.Delete(company.Id, id);
        Assert.Single(users.GetByCompany(company.Id));
    }
}
