/*
 * Units of measure for items, with their short Czech labels.
 */
namespace WPFSklad.Models;

public enum MeasureUnit
{
    Piece,
    Kilogram,
    Gram,
    Liter,
    Milliliter,
    Meter,
    SquareMeter,
    CubicMeter,
    Package,
    Box,
    Pair
}

public static class MeasureUnitExtensions
{
    /// <summary>
    /// Any value outside the listed cases, such as an undefined cast integer, falls back to the
    /// enum name. AddOut shows this label in its shortage message.
    /// </summary>
    public static string ToDisplay(this MeasureUnit u) => u switch
    {
        MeasureUnit.Piece => "kus",
        MeasureUnit.Kilogram => "kg",
        MeasureUnit.Gram => "g",
        MeasureUnit.Liter => "l",
        MeasureUnit.Milliliter => "ml",
        MeasureUnit.Meter => "m",
        MeasureUnit.SquareMeter => "m²",
        MeasureUnit.CubicMeter => "m³",
        MeasureUnit.Package => "bal.",
        MeasureUnit.Box => "kart.",
        MeasureUnit.Pair => "pár",
        _ => u.ToString()
    };
}
