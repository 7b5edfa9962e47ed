/*
 * Each report button builds a DataSet of the current company's stock data, sends it to the report
 * server client together with a template name, and shows the returned URL in a modal preview
 * window. PreviewAsync carries every button through the same path: build the data, create a
 * session, then preview. A failure in either the build or the session step becomes an error
 * message box. The parameterless constructor resolves the same three services from the
 * application's container.
 */
using System.Windows.Controls;
using Microsoft.Extensions.DependencyInjection;
using WPFSklad.Data.Repositories;
using WPFSklad.Models;
using WPFSklad.Services;

namespace WPFSklad.Views.Reports;

public partial class ReportsView : UserControl
{
    private readonly StockRepository _stock;
    private readonly UserContext _userCtx;
    private readonly ReportServerClient _reports;

    public ReportsView(StockRepository stock, UserContext userCtx, ReportServerClient reports)
    {
        _stock = stock;
        _userCtx = userCtx;
        _reports = reports;
        InitializeComponent();
    }

    /// <summary>
    /// GetRequiredService throws if any of the three services is not registered.
    /// </summary>
    public ReportsView() : this(
        App.Current.Services.GetRequiredService<StockRepository>(),
        App.Current.Services.GetRequiredService<UserContext>(),
        App.Current.Services.GetRequiredService<ReportServerClient>())
    {
    }

    /// <summary>
    /// These are async void handlers, but PreviewAsync catches its own exceptions, so nothing
    /// escapes to the dispatcher.
    /// </summary>
    private async void CurrentStock_Click(object sender, System.Windows.RoutedEventArgs e) =>
        await PreviewAsync("Текущи наличности", "tekushti.frx", () =>
        {
            var nodes = _stock.GetTree(_userCtx.CompanyId, null, null, false);
            return ReportBuilders.BuildCurrentStock(_userCtx.Company, nodes);
        });

    private async void Movements_Click(object sender, System.Windows.RoutedEventArgs e) =>
        await PreviewAsync("Дневник на движенията", "dvijenia.frx", () =>
        {
            // Covers the 30 days before today. For example, on day 31 "from" is day 1 at 00:00 and
            // "to" is day 32 at 00:00, so all of today is included. The report header receives
            // today as its end date rather than "to".
            var from = DateTime.Today.AddDays(-30);
            var to = DateTime.Today.AddDays(1); // включи днешния ден (до полунощ)
            var movements = _stock.GetMovements(_userCtx.CompanyId, from, to, null, null);
            return ReportBuilders.BuildMovementsJournal(
                _userCtx.Company, movements, from, DateTime.Today, "Всички движения");
        });

    private async void Receipts_Click(object sender, System.Windows.RoutedEventArgs e) =>
        await PreviewAsync("Журнал на заприходяванията", "dvijenia.frx", () =>
        {
            var from = DateTime.Today.AddDays(-30);
            var to = DateTime.Today.AddDays(1);
            // Same 30-day window and template as the full journal, filtered to
            // StockMovementType.In.
            var movements = _stock.GetMovements(_userCtx.CompanyId, from, to, StockMovementType.In, null);
            return ReportBuilders.BuildMovementsJournal(
                _userCtx.Company, movements, from, DateTime.Today, "Само заприходявания");
        });

    private async void Dispatches_Click(object sender, System.Windows.RoutedEventArgs e) =>
        await PreviewAsync("Журнал на изписванията", "dvijenia.frx", () =>
        {
            var from = DateTime.Today.AddDays(-30);
            var to = DateTime.Today.AddDays(1);
            // Same window and template, filtered to StockMovementType.Out.
            var movements = _stock.GetMovements(_userCtx.CompanyId, from, to, StockMovementType.Out, null);
            return ReportBuilders.BuildMovementsJournal(
                _userCtx.Company, movements, from, DateTime.Today, "Само изписвания");
        });

    private async void Expiring_Click(object sender, System.Windows.RoutedEventArgs e) =>
        await PreviewAsync("Партиди с изтичащ срок", "partididue.frx", () =>
        {
            var nodes = _stock.GetTree(_userCtx.CompanyId, null, null, false);
            // Uses the same stock tree query as the current-stock report. The 30-day horizon and
            // the inclusion of expired lots are passed to the builder as arguments.
            return ReportBuilders.BuildExpiringLots(_userCtx.Company, nodes, daysAhead: 30, includeExpired: true);
        });

    private async System.Threading.Tasks.Task PreviewAsync(
        string title, string template, Func<System.Data.DataSet> build)
    {
        try
        {
            // build runs synchronously before the first await, so the database query runs on the
            // UI thread.
            var data = build();
            var url = await _reports.CreateSessionAsync(template, data);

            // Owner is the window that hosts this view, which keeps the preview tied to it.
            var win = new ReportPreviewWindow(url, title) { Owner = System.Windows.Window.GetWindow(this) };
            win.ShowDialog();
        }
        catch (Exception ex)
        {
            System.Windows.MessageBox.Show(
                "Грешка при генериране на отчета:\n\n" + ex.Message, "Отчет",
                System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
        }
    }
}
