/*
 * Builds the application's dependency-injection container at startup and switches the visible
 * top-level window between login and main. OnStartup registers windows, the EF Core context
 * factory, repositories, services, view models and views, then stores the built provider in
 * Services. Other code reaches that provider through App.Current.Services. ShowMainAfterLogin and
 * ShowLoginAfterLogout rely on MainWindow being a singleton, so the same main window is hidden and
 * shown again. Each logout shows a newly built login window. OnExit disposes the provider.
 */
using System;
using System.Windows;
using Microsoft.Extensions.DependencyInjection;
using WPFSklad.Services;
using WPFSklad.ViewModels;
using WPFSklad.Views;
using WPFSklad.Views.Warehouse;
using WPFSklad.Views.Users;
using WPFSklad.Views.Reports;
using WPFSklad.Views.Partners;
using WPFSklad.Views.Movements;
using WPFSklad.Views.Items;
using WPFSklad.ViewModels.Items;
using WPFSklad.ViewModels.Users;
using WPFSklad.ViewModels.Movements;
using WPFSklad.ViewModels.Partners;
using WPFSklad.ViewModels.Warehouse;
using WPFSklad.ViewModels.Reports;


namespace WPFSklad;

public partial class App : Application
{
    /// <summary>
    /// Casts the running Application to App, so this throws InvalidCastException if the process was
    /// started with another Application class.
    /// </summary>
    public static App Current => (App)Application.Current;

    /// <summary>
    /// Stays null until OnStartup assigns it, so any lookup through Services before startup fails
    /// with a NullReferenceException.
    /// </summary>
    public IServiceProvider Services { get; private set; } = default!;

    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        var services = new ServiceCollection();

        // WPF
        services.AddSingleton<MainWindow>();
        // Transient, so each resolve builds a new LoginWindow; every call to ShowLoginAfterLogout
        // therefore shows a fresh login window, unlike the singleton MainWindow.
        services.AddTransient<LoginWindow>();
        services.AddSingleton<RegisterWindow>();

        // Data (EF Core)
        services.AddSingleton<WPFSklad.Data.AppDbContextFactory>();
        // Scoped: the singleton factory creates one context per IServiceScope taken from Services.
        services.AddScoped(sp => sp.GetRequiredService<WPFSklad.Data.AppDbContextFactory>().Create());

        // Data (Repositories)
        services.AddScoped<WPFSklad.Data.Repositories.ICategoryRepository, WPFSklad.Data.Repositories.CategoryRepository>();
        services.AddScoped<WPFSklad.Data.Repositories.ItemRepository>();
        services.AddScoped<WPFSklad.Data.Repositories.StockRepository>();
        services.AddScoped<WPFSklad.Data.Repositories.IMovementRepository, WPFSklad.Data.Repositories.MovementRepository>();
        services.AddScoped<WPFSklad.Data.Repositories.IAppUserRepository, WPFSklad.Data.Repositories.AppUserRepository>();
        services.AddScoped<WPFSklad.Data.Repositories.PartnerRepository>();

        // Services
        services.AddSingleton<INavigationService, NavigationService>();
        services.AddSingleton<IDialogService, DialogService>();
        services.AddSingleton<IClockService, ClockService>();
        services.AddSingleton<IReportService, ReportService>();
        services.AddSingleton<WPFSklad.Services.IInMemoryAuthService, WPFSklad.Services.InMemoryAuthService>();
        services.AddSingleton<WPFSklad.Services.ICurrentUserService, WPFSklad.Services.CurrentUserService>();
        services.AddSingleton<WPFSklad.Services.IAuthenticationService, WPFSklad.Services.AuthenticationService>();
        services.AddSingleton<WPFSklad.Services.IUnitDisplay, WPFSklad.Services.UnitDisplay>();
        services.AddSingleton<WPFSklad.Services.IMovementTypeDisplay, WPFSklad.Services.MovementTypeDisplay>();

        // ViewModels
        services.AddSingleton<MainWindowViewModel>();
        services.AddSingleton<LoginViewModel>();
        services.AddSingleton<RegisterViewModel>();
        services.AddTransient<WPFSklad.ViewModels.Warehouse.WarehouseViewModel>();
        services.AddTransient<UsersViewModel>();
        services.AddTransient<ReportsViewModel>();
        services.AddTransient<PartnersViewModel>();
        services.AddTransient<ItemsViewModel>();
        services.AddTransient<MovementsViewModel>();

        // Views
        services.AddSingleton<HomeView>();
        services.AddTransient<WarehouseView>();
        services.AddTransient<UsersView>();
        services.AddTransient<ReportsView>();
        services.AddTransient<PartnersView>();
        services.AddTransient<ItemsView>();
        services.AddTransient<MovementsView>();

        // Registrations are fixed from here on; every later lookup goes through this one provider.
        Services = services.BuildServiceProvider();

        // Startup reuses the logout path: it constructs the singleton MainWindow without showing
        // it and shows the first login window.
        ShowLoginAfterLogout();
    }

    protected override void OnExit(ExitEventArgs e)
    {
        // The built ServiceProvider is disposable, and disposing it also disposes the disposable
        // services it created.
        if (Services is IDisposable disposable)
        {
            disposable.Dispose();
        }

        base.OnExit(e);
    }

    public void ShowMainAfterLogin()
    {
        // First() throws InvalidOperationException when no LoginWindow is open, so this must only
        // be called while the login window still exists.
        var login = Windows.OfType<LoginWindow>().First();
        var main = Services.GetRequiredService<MainWindow>();

        login.Hide();
        main.Show();

        // The login window stays open, though hidden, until the main window is activated, so one
        // window stays open throughout the switch; under WPF's default shutdown mode, closing the
        // last open window ends the app.
        main.Activated += OnStartupShown;

        void OnStartupShown(object? sender, EventArgs e)
        {
            // Unsubscribes itself so later activations of the reused main window don't run this
            // handler again.
            main.Activated -= OnStartupShown;
            login.Close();
        }
    }

    public void ShowLoginAfterLogout()
    {
        var main = Services.GetRequiredService<MainWindow>();
        var login = Services.GetRequiredService<LoginWindow>();

        main.Hide();
        login.Show();
        // Show alone may leave the window behind others; Activate brings it to the foreground.
        login.Activate();
    }
}
