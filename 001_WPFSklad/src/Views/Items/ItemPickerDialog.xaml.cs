/*
 * Item picker window whose code loads XAML and declares a read-only Selected result and a Row
 * shape for its list.
 */
using System.Windows;
using Microsoft.Extensions.DependencyInjection;
using WPFSklad.Data.Repositories;
using WPFSklad.Models;
using WPFSklad.Services;
using WPFSklad.ViewModels.Items;

namespace WPFSklad.Views.Items;

public partial class ItemPickerDialog : Window
{
    /// <summary>
    /// The private setter means only the dialog itself sets the picked item; null means nothing was
    /// picked.
    /// </summary>
    public Item? Selected { get; private set; }

    /// <summary>
    /// Row for one list entry, holding the item with its optional thumbnail path and unit text.
    /// </summary>
    public class Row
    {
        public Item Item { get; set; } = null!;
        public string? ThumbPath { get; set; }
        public string UnitDisplay { get; set; } = null!;
    }

    public ItemPickerDialog()
    {
        InitializeComponent();
    }
}
