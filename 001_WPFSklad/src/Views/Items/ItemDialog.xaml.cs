/*
 * Item edit dialog; its code only loads XAML and exposes the Item property.
 */
using System.Windows;
using Microsoft.Win32;
using WPFSklad.Data.Repositories;
using WPFSklad.Models;

namespace WPFSklad.Views.Items;

public partial class ItemDialog : Window
{
    /// <summary>
    /// Callers set or read the edited item through this property; it may be null.
    /// </summary>
    public Item? Item { get; set; }

    public ItemDialog()
    {
        InitializeComponent();
    }
}
