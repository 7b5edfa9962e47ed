/*
 * Turns a MeasureUnit into its short Cyrillic label. A value without a case falls back to
 * ToString(), which gives the member name or, for an undefined value, the number.
 */
namespace WPFSklad.Models;

public static class MeasureUnitExtensions
{
    public static string ToDisplay(this MeasureUnit u) => u switch
    {
        MeasureUnit.Piece => "бр.",
        MeasureUnit.Kilogram => "кг.",
        MeasureUnit.Liter => "лтр.",
        MeasureUnit.SquareMeter => "м²",
        MeasureUnit.CubicMeter => "м³",
        MeasureUnit.Other => "друга",
        _ => u.ToString()
    };
}
