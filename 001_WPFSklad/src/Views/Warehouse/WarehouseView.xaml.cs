/*
 * Warehouse stock view whose code loads XAML and declares a two-level tree shape: ItemNode for
 * each item and LotNode for each of its lots. The code shown does not fill these nodes.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WPFSklad.Data.Repositories;
using WPFSklad.Models;
using WPFSklad.ViewModels.Warehouse;
using Microsoft.Extensions.DependencyInjection;

namespace WPFSklad.Views.Warehouse;

public partial class WarehouseView : UserControl
{
    /// <summary>
    /// One item in the tree. It carries the item's identity, optional code, manufacturer and
    /// thumbnail, a TotalQty with its display text and brush, and its lots as children. Lots starts
    /// as an empty list, not null.
    /// </summary>
    public class ItemNode
    {
        public int ItemId { get; set; }
        public string ItemName { get; set; } = null!;
        public string? ItemCode { get; set; }
        public string? ManufacturerName { get; set; }
        public string? ThumbPath { get; set; }
        public MeasureUnit Unit { get; set; }
        public decimal TotalQty { get; set; }
        public string TotalQtyDisplay { get; set; } = null!;
        public Brush TotalQtyBrush { get; set; } = null!;
        public List<LotNode> Lots { get; set; } = new();
    }

    /// <summary>
    /// One lot under an item. It keeps the source StockLotView together with bindable fields such
    /// as price, pack counts, entry and optional expiry dates, and remaining quantity. ItemName and
    /// Unit are repeated on each lot.
    /// </summary>
    public class LotNode
    {
        public StockLotView Lot { get; set; } = null!;
        public string LotNumber { get; set; } = null!;
        public string? SupplierName { get; set; }
        public decimal UnitPrice { get; set; }
        public int PacksCount { get; set; }
        public int ItemsPerPack { get; set; }
        public DateTime EntryDate { get; set; }
        public DateTime? ExpiryDate { get; set; }
        public decimal RemainingQty { get; set; }
        public string RemainingDisplay { get; set; } = null!;
        public bool HasStock { get; set; }
        public string ItemName { get; set; } = null!;
        public MeasureUnit Unit { get; set; }
    }

    public WarehouseView()
    {
        InitializeComponent();
    }
}
