using Microsoft.Extensions.DependencyInjection;
using WPFSklad.Data;

namespace WPFSklad;

public partial class App : System.Windows.Application
{
    public static new App? Current => (App?)System.Windows.Application.Current;
    public IServiceProvider Services { get; private set; } = default!;

    protected override void OnStartup(System.Windows.StartupEventArgs e)
    {
        base.OnStartup(e);

        var services = new ServiceCollection();
        // Data + DAO repozitoriji
        services.AddWarehouseData();
        Services = services.BuildServiceProvider();

        // Pokreni login
        var login = Services.GetRequiredService<Views.LoginWindow>();
        login.Show();
        MainWindow = login;
    }

    protected override void OnExit(System.Windows.ExitEventArgs e)
    {
        base.OnExit(e);
        if (Services is IDisposable d) d.Dispose();
    }

    public void ShowMainAfterLogin()
    {
        var main = new Views.MainWindow();
        MainWindow = main;
        main.Show();
    }

    public void ShowLoginAfterLogout()
    {
        var previous = MainWindow;
        var login = Services.GetRequiredService<Views.LoginWindow>();
        MainWindow = login;
        login.Show();
        previous?.Close();
    }
}
