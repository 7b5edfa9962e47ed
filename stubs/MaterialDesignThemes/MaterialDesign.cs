// Stand-in for MaterialDesignThemes, which is not served here: maps the library's XAML namespace to
// HintAssist.Hint (shown as the control's tooltip) and Card (a ContentControl), the two things 002's XAML uses.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://materialdesigninxaml.net/winfx/xaml/themes", "MaterialDesignThemes.Wpf")]

namespace MaterialDesignThemes.Wpf;

public static class HintAssist
{
    public static readonly DependencyProperty HintProperty = DependencyProperty.RegisterAttached(
        "Hint", typeof(object), typeof(HintAssist), new PropertyMetadata(null, (d, e) =>
        {
            if (d is FrameworkElement fe) fe.ToolTip = e.NewValue;
        }));

    public static object? GetHint(DependencyObject d) => d.GetValue(HintProperty);
    public static void SetHint(DependencyObject d, object? value) => d.SetValue(HintProperty, value);
}

public class Card : ContentControl
{
}
