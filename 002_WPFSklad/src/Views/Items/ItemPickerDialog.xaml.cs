/*
 * Lets the user choose one of the current company's items. The grid is rebuilt from the repository
 * when the window loads and on every change of the search text, and each item is wrapped in a Row
 * with its thumbnail path and unit text. A double-click on a row sets Selected and closes with a
 * true result; Cancel closes with false and leaves Selected null.
 */
using System.Windows;
using WPFSklad.Data.Repositories;
using WPFSklad.Models;
using WPFSklad.Services;

namespace WPFSklad.Views.Items;

public partial class ItemPickerDialog : Window
{
    private readonly ItemRepository _repo;
    private readonly UserContext _userCtx;
    private readonly FileService _files;

    public Item? Selected { get; private set; }

    public ItemPickerDialog(ItemRepository repo, UserContext userCtx, FileService files)
    {
        _repo = repo;
        _userCtx = userCtx;
        _files = files;
        InitializeComponent();
        Loaded += (_, _) => { Reload(); SearchBox.Focus(); };
    }

    private void Reload()
    {
        // The repository is queried again on every keystroke; nothing is filtered locally.
        var list = _repo.Search(_userCtx.CompanyId, SearchBox.Text);
        var view = list.Select(i => new Row
        {
            Item = i,
            ThumbPath = _files.ToThumbAbsolutePath(i.PhotoPath),
            UnitDisplay = i.Unit.ToDisplay()
        }).ToList();
        Grid.ItemsSource = view;
    }

    private void Search_Changed(object sender, System.Windows.Controls.TextChangedEventArgs e) => Reload();

    private void Grid_DoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        // A double-click with no row selected, e.g. on the header, does nothing.
        if (Grid.SelectedItem is Row r) { Selected = r.Item; DialogResult = true; }
    }

    private void Cancel_Click(object sender, RoutedEventArgs e) => DialogResult = false;

    /// <summary>
    /// Display wrapper for one grid row; it keeps the Item so the selection can be returned as the
    /// repository gave it.
    /// </summary>
    public class Row
    {
        public Item Item { get; set; } = new();
        public string ThumbPath { get; set; } = "";
        public string UnitDisplay { get; set; } = "";
    }
}
