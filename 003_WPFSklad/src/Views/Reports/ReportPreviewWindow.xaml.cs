/*
 * Window that hosts a WebView2 control and navigates it to the given report URL once the control
 * is ready; Escape closes it.
 */
using System.Windows;
using System.Windows.Input;

namespace WPFSklad.Views.Reports;

public partial class ReportPreviewWindow : Window
{
    public ReportPreviewWindow(Uri reportUrl)
    {
        InitializeComponent();
        Loaded += async (_, _) =>
        {
            try
            {
                // CoreWebView2 is null until EnsureCoreWebView2Async completes, so navigation has
                // to wait for it; any failure is shown in a message box.
                await Browser.EnsureCoreWebView2Async();

                // Navigacija na izvještaj odmah nakon inita
                Browser.CoreWebView2.Navigate(reportUrl.ToString());
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Greška pri pokretanju WebView2: {ex.Message}",
                    "Greška", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        };
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        if (e.Key == Key.Escape)
            Close();
    }
}
