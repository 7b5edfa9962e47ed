namespace WPFSklad.Models;

public static class MeasureUnitExtensions
{
    public static string ToDisplay(this MeasureUnit u) => u switch
    {
        MeasureUnit.Pcs => "бр.",
        MeasureUnit.Kg => "кг.",
        MeasureUnit.Ltr => "лтр.",
        MeasureUnit.M2 => "м²",
        MeasureUnit.M3 => "м³",
        MeasureUnit.Other => "друга",
        _ => u.ToString()
    };
}
