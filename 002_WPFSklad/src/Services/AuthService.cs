using Microsoft.EntityFrameworkCore;
using WPFSklad.Data;
using WPFSklad.Data.Repositories;
using WPFSklad.Models;

namespace WPFSklad.Services;

/// <summary>
/// Регистрация на компания с първия ѝ потребител, вход и изход.
/// </summary>
public class AuthService
{
    private readonly IDbContextFactory<AppDbContext> _factory;
    private readonly UserRepository _users;
    private readonly UserContext _userCtx;

    public AuthService(IDbContextFactory<AppDbContext> factory, UserRepository users, UserContext userCtx)
    {
        _factory = factory;
        _users = users;
        _userCtx = userCtx;
    }

    public bool IsAdmin => _userCtx.User?.IsAdmin == true;

    public bool UsernameExists(string username) => _users.UsernameExists(username);

    public (AppUser, Company) Register(RegistrationData d)
    {
        using var db = _factory.CreateDbContext();
        var company = new Company
        {
            Name = d.CompanyName, Code = d.Code, Eik = d.Eik, VatNo = d.VatNo, Mol = d.Mol,
            Country = d.Country, City = d.City, PostCode = d.PostCode, Address = d.Address,
            Phone = d.Phone, Email = d.CompanyEmail, Web = d.Web, Bank = d.Bank, Iban = d.Iban, Bic = d.Bic
        };
        var user = new AppUser
        {
            Company = company, Username = d.Username.Trim(), PasswordHash = PasswordHasher.Hash(d.Password),
            FullName = d.FullName, Email = d.UserEmail, IsActive = true, IsAdmin = true
        };
        db.Users.Add(user);
        db.SaveChanges();
        return (user, company);
    }

    public bool Login(string username, string password)
    {
        using var db = _factory.CreateDbContext();
        var user = db.Users.AsNoTracking().Include(u => u.Company)
            .FirstOrDefault(u => u.Username == (username ?? "").Trim());
        if (user?.Company == null || !user.IsActive || !PasswordHasher.Verify(password, user.PasswordHash))
            return false;
        _userCtx.SignIn(user, user.Company);
        return true;
    }

    public void Logout() => _userCtx.SignOut();
}
