/*
 * Report page whose three buttons each render an RDL template with a DataSet builder through
 * RdlcRenderer, then open the returned URL in a ReportPreviewWindow. Each handler disables its
 * button and shows a progress caption while rendering. Any exception is reported in a message box.
 * The finally block restores the button whether or not rendering succeeded. Output goes into a
 * WPFSklad folder under the user's Documents.
 */
using System.IO;
using System.Windows;
using WPFSklad.Reports;

namespace WPFSklad.Views.Reports;

public partial class ReportsView : System.Windows.Controls.UserControl
{
    public ReportsView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// An event handler has to be async void, so this try/catch is what keeps a rendering exception
    /// from reaching the dispatcher.
    /// </summary>
    private async void Report1_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            BtnReport1.IsEnabled = false;
            BtnReport1.Content = "Generiranje...";

            // The builder is passed as an uncalled method group, so RdlcRenderer decides when the
            // DataSet is built.
            await GenerateAndPreview(
                "Trenutno stanje",
                "reports/report1.rdl",
                VwWarehouseRdlc.Instance.GetByLot);
        }
        catch (Exception ex)
        {
            MessageBox.Show($"Greška pri generiranju izvještaja:\n{ex.Message}", "Greška",
                MessageBoxButton.OK, MessageBoxImage.Error);
        }
        finally
        {
            BtnReport1.IsEnabled = true;
            BtnReport1.Content = "Preview";
        }
    }

    private async void Report2_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            BtnReport2.IsEnabled = false;
            BtnReport2.Content = "Generiranje...";

            await GenerateAndPreview(
                "Ulazi i izlazi robe",
                "reports/report2.rdl",
                VwMovementsRdlc.Instance.GetMovements);
        }
        catch (Exception ex)
        {
            MessageBox.Show($"Greška pri generiranju izvještaja:\n{ex.Message}", "Greška",
                MessageBoxButton.OK, MessageBoxImage.Error);
        }
        finally
        {
            BtnReport2.IsEnabled = true;
            BtnReport2.Content = "Preview";
        }
    }

    private async void Report3_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            BtnReport3.IsEnabled = false;
            BtnReport3.Content = "Generiranje...";

            await GenerateAndPreview(
                "Popis dokumenata",
                "reports/report3.rdl",
                VwDocumentsRdlc.Instance.GetDocuments);
        }
        catch (Exception ex)
        {
            MessageBox.Show($"Greška pri generiranju izvještaja:\n{ex.Message}", "Greška",
                MessageBoxButton.OK, MessageBoxImage.Error);
        }
        finally
        {
            BtnReport3.IsEnabled = true;
            BtnReport3.Content = "Preview";
        }
    }

    /// <summary>
    /// CreateDirectory does nothing when the folder already exists. The preview is owned by the
    /// window that hosts this control, so it stays above that window and closes with it.
    /// </summary>
    private async Task GenerateAndPreview(
        string title,
        string template,
        Func<System.Data.DataSet> build)
    {
        string tempDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "WPFSklad");
        Directory.CreateDirectory(tempDir);
        var reportUrl = await RdlcRenderer.RenderAsync(template, title, tempDir, build);

        var preview = new ReportPreviewWindow(reportUrl)
        {
            Owner = Window.GetWindow(this),
        };
        // Show rather than ShowDialog, so several previews can be open while this view stays
        // usable.
        preview.Show();
    }
}
