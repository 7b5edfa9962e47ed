/*
 * Code-behind for the home view, which only loads its XAML.
 */
using System.Windows.Controls;

namespace WPFSklad.Views;

public partial class HomeView : UserControl
{
    public HomeView()
    {
        InitializeComponent();
    }
}
