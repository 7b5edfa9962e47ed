/*
 * Shell window with a sidebar of toggle buttons that switch a content frame between views; each
 * click creates a fresh view, some resolved from the container and some with new. _icons, _labels
 * and the button array in SetActivePage are parallel arrays in the same order, from 0 for home to
 * 6 for movements. The hover handlers parse each button's Tag string as that same index. The Users
 * button is shown only when AuthService reports an admin.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Microsoft.Extensions.DependencyInjection;
using WPFSklad.Services;

namespace WPFSklad.Views;

public partial class MainWindow : Window
{
    /// <summary>
    /// Indexed in the same order as the buttons array in SetActivePage; a different order would
    /// highlight the wrong icon.
    /// </summary>
    private readonly Image[] _icons;
    private readonly TextBlock[] _labels;

    public MainWindow()
    {
        InitializeComponent();

        var auth = App.Current!.Services.GetRequiredService<AuthService>();
        // Admin visibility is decided once, at construction; a new MainWindow is created after
        // every login.
        BtnUsers.Visibility = auth.IsAdmin ? Visibility.Visible : Visibility.Collapsed;

        _icons =
        [
            IcoHome, IcoWarehouse, IcoPartners, IcoReportOne, IcoReports, IcoUsers, IcoMovements
        ];
        _labels =
        [
            LblHome, LblWarehouse, LblPartners, LblReportOne, LblReports, LblUsers, LblMovements
        ];

        // Starts on the home view.
        ContentFrame.Navigate(App.Current!.Services.GetRequiredService<HomeView>());
    }

    private void BtnHome_Click(object sender, RoutedEventArgs e)
    {
        SetActivePage(0);
        ContentFrame.Navigate(App.Current!.Services.GetRequiredService<HomeView>());
    }

    private void BtnWarehouse_Click(object sender, RoutedEventArgs e)
    {
        SetActivePage(1);
        ContentFrame.Navigate(App.Current!.Services.GetRequiredService<Warehouse.WarehouseView>());
    }

    private void BtnMovements_Click(object sender, RoutedEventArgs e)
    {
        // Index 6 matches BtnMovements' position at the end of the arrays.
        SetActivePage(6);
        ContentFrame.Navigate(new Movements.MovementsView());
    }

    private void BtnReportOne_Click(object sender, RoutedEventArgs e)
    {
        SetActivePage(3);
        ContentFrame.Navigate(new Reports.ReportsView());
    }

    private void BtnReports_Click(object sender, RoutedEventArgs e)
    {
        SetActivePage(4);
        ContentFrame.Navigate(new Reports.ReportsView());
    }

    private void BtnUsers_Click(object sender, RoutedEventArgs e)
    {
        SetActivePage(5);
        ContentFrame.Navigate(App.Current!.Services.GetRequiredService<Users.UsersView>());
    }

    private void BtnPartners_Click(object sender, RoutedEventArgs e)
    {
        SetActivePage(2);
        ContentFrame.Navigate(new Partners.PartnersView());
    }

    /// <summary>
    /// Checks only the button at index and sets the others to 0.65 opacity with the
    /// SidebarTextBrush resource; an index outside 0 to 6 throws. The section title is taken from
    /// the active button's ToolTip, or is empty if it has none.
    /// </summary>
    private void SetActivePage(int index)
    {
        ToggleButton[] buttons = [BtnHome, BtnWarehouse, BtnPartners, BtnReportOne, BtnReports, BtnUsers, BtnMovements];
        for (int i = 0; i < buttons.Length; i++)
        {
            bool active = i == index;
            buttons[i].IsChecked = active;
            _icons[i].Opacity = active ? 1.0 : 0.65;
            _labels[i].Foreground = active
                ? System.Windows.Media.Brushes.White
                : (System.Windows.Media.Brush)FindResource("SidebarTextBrush");
        }
        TxtSectionTitle.Text = (buttons[index].ToolTip ?? string.Empty).ToString();
    }

    private void NavButton_MouseEnter(object sender, MouseEventArgs e)
    {
        // A button whose Tag is not a numeric string is ignored. An unchecked button is previewed
        // at full opacity with white text, and the title changes to any hovered button's tooltip.
        if (sender is ToggleButton b && b.Tag is string tag && int.TryParse(tag, out int idx))
        {
            if (b.IsChecked != true)
            {
                _icons[idx].Opacity = 1.0;
                _labels[idx].Foreground = System.Windows.Media.Brushes.White;
                b.Background = System.Windows.Media.Brushes.Transparent;
            }
            TxtSectionTitle.Text = (b.ToolTip ?? string.Empty).ToString();
        }
    }

    private void NavButton_MouseLeave(object sender, MouseEventArgs e)
    {
        // Only unchecked buttons are reset, so the active one keeps its highlight.
        if (sender is ToggleButton b && b.Tag is string tag && int.TryParse(tag, out int idx) && b.IsChecked != true)
        {
            _icons[idx].Opacity = 0.65;
            _labels[idx].Foreground = (System.Windows.Media.Brush?)FindResource("SidebarTextBrush");
            b.Background = System.Windows.Media.Brushes.Transparent;
        }
    }

    private void BtnLogout_Click(object sender, RoutedEventArgs e)
    {
        // AuthService.Logout runs before the login window replaces this one.
        App.Current!.Services.GetRequiredService<AuthService>().Logout();
        App.Current.ShowLoginAfterLogout();
    }
}
