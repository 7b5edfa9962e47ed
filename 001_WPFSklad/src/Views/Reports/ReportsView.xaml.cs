/*
 * Code-behind for the reports view, which only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Extensions.DependencyInjection;
using WPFSklad.Services;

namespace WPFSklad.Views.Reports;

public partial class ReportsView : UserControl
{
    public ReportsView()
    {
        InitializeComponent();
    }
}
