/*
 * Report preview window that closes when Escape is pressed.
 */
using System.IO.Compression;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using WPFSklad.Services;

namespace WPFSklad.Views.Reports;

public partial class ReportPreviewWindow : Window
{
    /// <summary>
    /// Escape closes the window and returns without calling the base handler; every other key goes
    /// on to the base handling.
    /// </summary>
    protected override void OnKeyDown(KeyEventArgs e)
    {
        if (e.Key == Key.Escape)
        {
            Close();
            return;
        }

        base.OnKeyDown(e);
    }
}
