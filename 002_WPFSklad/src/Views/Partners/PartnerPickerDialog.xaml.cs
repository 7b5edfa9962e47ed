/*
 * Lets the user pick one partner of the current company. The grid is refilled from a repository
 * search when the window loads and again on every change of the search text. Double-clicking a row
 * stores it in Selected and closes the dialog with true.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WPFSklad.Data.Repositories;
using WPFSklad.Models;
using WPFSklad.Services;

namespace WPFSklad.Views.Partners;

public partial class PartnerPickerDialog : Window
{
    /// <summary>
    /// Stays null unless a row was double-clicked, and it is set only together with DialogResult
    /// true.
    /// </summary>
    public Partner? Selected { get; private set; }
    private readonly PartnerRepository _repo;
    private readonly UserContext _userCtx;

    public PartnerPickerDialog(PartnerRepository repo, UserContext userCtx)
    {
        _repo = repo;
        _userCtx = userCtx;
        InitializeComponent();
        Loaded += (_, _) => { Reload(); SearchBox.Focus(); };
    }

    /// <summary>
    /// Each keystroke runs a new search, always limited to the user's CompanyId.
    /// </summary>
    private void Reload() => Grid.ItemsSource = _repo.Search(_userCtx.CompanyId, SearchBox.Text);

    private void Search_Changed(object sender, TextChangedEventArgs e) => Reload();

    private void Grid_DoubleClick(object sender, MouseButtonEventArgs e)
    {
        // A double-click with no Partner selected, for example on empty grid space, does nothing.
        if (Grid.SelectedItem is Partner p)
        {
            Selected = p;
            DialogResult = true;
        }
    }

    private void Cancel_Click(object sender, RoutedEventArgs e) => DialogResult = false;
}
