/*
 * Defines the units of measure and turns them into short labels for display. There are two label
 * sets, the Display attributes and the ToDisplay switch, and they differ for some units: Package
 * shows "пакет" from its attribute but "оп." from ToDisplay.
 */
using System.ComponentModel.DataAnnotations;

namespace WPFSklad.Models;

/// <summary>
/// Измерителна единица: бр, кг, гр, л, мл, м, м², м³, оп, каш, чфт.
/// </summary>
public enum MeasureUnit
{
    /// <summary>
    /// Numbering starts at 1, so default(MeasureUnit) is 0, which names no member.
    /// </summary>
    [Display(Name = "бр.")] Piece = 1,
    [Display(Name = "кг")] Kilogram = 2,
    [Display(Name = "гр")] Gram = 3,
    [Display(Name = "л")] Liter = 4,
    [Display(Name = "мл")] Milliliter = 5,
    [Display(Name = "м")] Meter = 6,
    [Display(Name = "м²")] SquareMeter = 7,
    [Display(Name = "м³")] CubicMeter = 8,
    [Display(Name = "пакет")] Package = 9,
    [Display(Name = "кутия")] Box = 10,
    [Display(Name = "чифт")] Pair = 11,
}

/// <summary>
/// A value with no case, such as 0, falls back to ToString and shows as "0".
/// </summary>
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
