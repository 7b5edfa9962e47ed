/*
 * Fixed value sets for models: units of measure, stock movement kinds and recipient kinds.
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
	Pair,
	Other
}

public enum StockMovementType
{
    In,
    Out,
    Adjust
}

public enum RecipientKind
{
    Partner,
    PrivatePerson
}
