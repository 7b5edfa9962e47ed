/*
 * Builds the dependency injection container at startup, calls AddWarehouseData, and registers the
 * file service and the listed windows, views and dialogs as transient, so each resolve yields a
 * new instance. It then runs database initialization and shows the login window as the
 * application's main window. Other code reaches services through App.Current.Services, which is
 * set only once OnStartup has run. ShowMainAfterLogin and ShowLoginAfterLogout swap which window
 * is MainWindow, and the provider is disposed on exit.
 */
using Microsoft.Extensions.DependencyInjection;
using WPFSklad.Data;

namespace WPFSklad;

public partial class App : System.Windows.Application
{
    /// <summary>
    /// Typed shortcut to Application.Current, so callers can reach Services without casting at each
    /// use.
    /// </summary>
    public static new App? Current => (App?)System.Windows.Application.Current;
    public IServiceProvider Services { get; private set; } = default!;

    protected override void OnStartup(System.Windows.StartupEventArgs e)
    {
        base.OnStartup(e);

        var services = new ServiceCollection();
        // Data + DAO repozitoriji
        services.AddWarehouseData();
        // Prozori, pogledi, dijalozi (zatvoreni prozor se ne može ponovo prikazati)
        services.AddTransient<Services.FileService>();
        services.AddTransient<Views.LoginWindow>();
        services.AddTransient<Views.RegisterWindow>();
        services.AddTransient<Views.HomeView>();
        services.AddTransient<Views.Warehouse.WarehouseView>();
        services.AddTransient<Views.Warehouse.StockEntryDialog>();
        services.AddTransient<Views.Warehouse.StockOutDialog>();
        services.AddTransient<Views.Items.ItemDialog>();
        services.AddTransient<Views.Items.ItemPickerDialog>();
        services.AddTransient<Views.Partners.PartnerDialog>();
        services.AddTransient<Views.Partners.PartnerPickerDialog>();
        services.AddTransient<Views.Users.UsersView>();
        services.AddTransient<Views.Users.UserDialog>();
        // Services must be assigned before any window is constructed, because views and dialogs
        // resolve their dependencies through App.Current.Services.
        Services = services.BuildServiceProvider();
        // Database initialization runs before the first window is created.
        Services.GetRequiredService<DatabaseInitializer>().Initialize();

        // Pokreni login
        var login = Services.GetRequiredService<Views.LoginWindow>();
        login.Show();
        // Making the login window MainWindow ties the application to it until ShowMainAfterLogin
        // replaces it.
        MainWindow = login;
    }

    protected override void OnExit(System.Windows.ExitEventArgs e)
    {
        base.OnExit(e);
        // Disposing the provider also disposes the disposable services it created and tracks.
        if (Services is IDisposable d) d.Dispose();
    }

    public void ShowMainAfterLogin()
    {
        // The main window is created with new rather than resolved, because it is not registered
        // in the container; it becomes MainWindow before the login window closes itself.
        var main = new Views.MainWindow();
        MainWindow = main;
        main.Show();
    }

    public void ShowLoginAfterLogout()
    {
        // The old main window is captured first, then the login window is shown and made main, and
        // only then is the old one closed, so a main window stays open throughout.
        var previous = MainWindow;
        var login = Services.GetRequiredService<Views.LoginWindow>();
        MainWindow = login;
        login.Show();
        previous?.Close();
    }
}
