/*
 * Shows a report URL in a window hosting a browser control, and Escape closes the window.
 */
using System.Windows;
using System.Windows.Input;

namespace WPFSklad.Views.Reports;

public partial class ReportPreviewWindow : Window
{
    public ReportPreviewWindow(Uri reportUrl, string? title = null)
    {
        InitializeComponent();
        if (!string.IsNullOrWhiteSpace(title)) Title = title;
        Loaded += async (_, _) =>
        {
            // Navigation waits for the browser core to be ready, so Source is set only after
            // initialisation finishes.
            await Browser.EnsureCoreWebView2Async();
            Browser.Source = reportUrl;
        };
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        base.OnKeyDown(e);
        if (e.Key == Key.Escape) Close();
    }
}
