/*
 * Code-behind for the partners view, which only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using WPFSklad.Models;

namespace WPFSklad.Views.Partners;

public partial class PartnersView : UserControl
{
    public PartnersView()
    {
        InitializeComponent();
    }
}
