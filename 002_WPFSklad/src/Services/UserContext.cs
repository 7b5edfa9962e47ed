using WPFSklad.Models;

namespace WPFSklad.Services;

/// <summary>
/// Holds the currently signed-in user + active company for the lifetime of the app.
/// ViewModels inject this to filter every read by <c>CompanyId</c> and to stamp
/// audit columns on writes via <c>UserId</c>.
/// </summary>
public class UserContext
{
    public AppUser? User { get; private set; }
    public Company? Company { get; private set; }

    public bool IsLoggedIn => User != null && Company != null;
    /// <summary>
    /// Throws when nobody is signed in; check IsLoggedIn first when that state is possible.
    /// </summary>
    public int UserId => (User ?? throw new InvalidOperationException("No authenticated user")).Id;
    public int CompanyId => (Company ?? throw new InvalidOperationException("No active company")).Id;

    public event Action? Changed;

    public void SignIn(AppUser user, Company company)
    {
        User = user;
        Company = company;
        // Raised only after both properties are set, so handlers always see the user and company
        // as a matching pair.
        Changed?.Invoke();
    }

    public void SignOut()
    {
        User = null;
        Company = null;
        Changed?.Invoke();
    }
}
