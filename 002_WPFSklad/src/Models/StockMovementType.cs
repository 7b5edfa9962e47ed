/*
 * Three stock movement kinds with explicit values: In 0, Out 1, Adjust 2.
 */
namespace WPFSklad.Models;

public enum StockMovementType
{
    In = 0,
    Out = 1,
    Adjust = 2
}
