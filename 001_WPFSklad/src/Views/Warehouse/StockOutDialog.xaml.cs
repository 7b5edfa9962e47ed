/*
 * Stock issue dialog whose code loads XAML and exposes the lot, item name and unit for the caller
 * to set.
 */
using System.Windows;
using WPFSklad.Models;
using WPFSklad.Services;
using Microsoft.Extensions.DependencyInjection;
using WPFSklad.Data.Repositories;

namespace WPFSklad.Views.Warehouse;

public partial class StockOutDialog : Window
{
    public StockLotView? Lot { get; set; }
    public string? ItemName { get; set; }
    /// <summary>
    /// Defaults to Package when the caller doesn't set a unit.
    /// </summary>
    public MeasureUnit Unit { get; set; } = MeasureUnit.Package;

    public StockOutDialog()
    {
        InitializeComponent();
    }
}
