namespace WPFSklad.Models;

/// <summary>
/// Измерителна единица: бр, кг, гр, л, мл, м, м², м³, оп, каш, чфт.
/// </summary>
public enum MeasureUnit
{
    Piece = 1,
    Kilogram = 2,
    Gram = 3,
    Liter = 4,
    Milliliter = 5,
    Meter = 6,
    SquareMeter = 7,
    CubicMeter = 8,
    Package = 9,
    Box = 10,
    Pair = 11,
}

public static class MeasureUnitExtensions
{
    /// <summary>Съкращението на измерителната единица за показване.</summary>
    public static string ToDisplay(this MeasureUnit u) => u switch
    {
        MeasureUnit.Piece => "бр.",
        MeasureUnit.Kilogram => "кг.",
        MeasureUnit.Gram => "гр.",
        MeasureUnit.Liter => "л.",
        MeasureUnit.Milliliter => "мл.",
        MeasureUnit.Meter => "м.",
        MeasureUnit.SquareMeter => "м²",
        MeasureUnit.CubicMeter => "м³",
        MeasureUnit.Package => "оп.",
        MeasureUnit.Box => "каш.",
        MeasureUnit.Pair => "чфт.",
        _ => u.ToString(),
    };
}
