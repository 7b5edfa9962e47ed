using System.ComponentModel.DataAnnotations;

namespace WPFSklad.Models;

public enum MeasureUnit
{
    [Display(Name = "бр.")]    Piece,
    [Display(Name = "кг")]     Kilogram,
    [Display(Name = "гр")]     Gram,
    [Display(Name = "л")]      Liter,
    [Display(Name = "мл")]     Milliliter,
    [Display(Name = "м")]      Meter,
    [Display(Name = "м²")]     SquareMeter,
    [Display(Name = "м³")]     CubicMeter,
    [Display(Name = "пакет")]  Package,
    [Display(Name = "кутия")]  Box,
    [Display(Name = "чифт")]   Pair
}
