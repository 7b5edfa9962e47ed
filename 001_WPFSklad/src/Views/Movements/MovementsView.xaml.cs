/*
 * Shows the company's stock movements as a read-only list grouped by day, built once when the view
 * is constructed. LoadData resolves its services from App.Current.Services and fetches the
 * movements. It groups them by calendar date into DayGroup objects, each holding its Row items.
 * All display text and brushes are computed up front, so the XAML only binds. DayGroup and Row
 * have no change notification, so the list is a snapshot; new data appears only in a newly created
 * view instance.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Extensions.DependencyInjection;
using WPFSklad.Data.Repositories;
using WPFSklad.Models;
using WPFSklad.Services;

namespace WPFSklad.Views.Movements;

public partial class MovementsView : UserControl
{
    /// <summary>
    /// One calendar day; Date is the grouping key, so its time part is midnight.
    /// </summary>
    public class DayGroup
    {
        public DateTime Date { get; set; }
        public string DateDisplay { get; set; } = null!;
        public string CountDisplay { get; set; } = null!;
        public string InDisplay { get; set; } = null!;
        public string OutDisplay { get; set; } = null!;
        public List<Row> Rows { get; set; } = new();
    }

    /// <summary>
    /// One movement, with the source MovementView kept alongside its ready-made display values.
    /// </summary>
    public class Row
    {
        public MovementView Movement { get; set; } = null!;
        public string TimeDisplay { get; set; } = null!;
        public string TypeDisplay { get; set; } = null!;
        public string TypeIcon { get; set; } = null!;
        public Brush TypeBrush { get; set; } = null!;
        public string ThumbPath { get; set; } = null!;
        public string LotDisplay { get; set; } = null!;
        public string QtyDisplay { get; set; } = null!;
        public Brush QtyBrush { get; set; } = null!;
    }

    /// <summary>
    /// Static brushes shared by every row of every MovementsView instance, so none is created per
    /// row.
    /// </summary>
    private static readonly Brush InBrush = new SolidColorBrush(Color.FromRgb(0x05, 0x96, 0x69));
    private static readonly Brush OutBrush = new SolidColorBrush(Color.FromRgb(0xDC, 0x26, 0x26));

    public MovementsView()
    {
        InitializeComponent();
        // Runs after InitializeComponent because it assigns DaysList, which the XAML creates.
        LoadData();
    }

    // Pohyby firmy seskupené po dnech, nejnovější den nahoře.
    private void LoadData()
    {
        var services = App.Current!.Services;
        var files = services.GetRequiredService<FileService>();
        var companyId = services.GetRequiredService<UserContext>().CompanyId;
        // Only movements for the current user's company are fetched; the four null arguments are
        // passed unchanged.
        var movements = services.GetRequiredService<StockRepository>().GetMovements(companyId, null, null, null, null);

        // Grouping on MovedAt.Date drops the time of day, and both days and rows within a day are
        // sorted newest first. Only In and Out are counted separately, so a day with 3 In, 1 Out
        // and 1 other movement shows "(5 pohybů)", "Příjem: 3" and "Výdej: 1".
        DaysList.ItemsSource = movements
            .GroupBy(m => m.MovedAt.Date)
            .OrderByDescending(g => g.Key)
            .Select(g => new DayGroup
            {
                Date = g.Key,
                DateDisplay = g.Key.ToString("d. M. yyyy"),
                CountDisplay = $"({g.Count()} pohybů)",
                InDisplay = $"Příjem: {g.Count(m => m.MovementType == StockMovementType.In)}",
                OutDisplay = $"Výdej: {g.Count(m => m.MovementType == StockMovementType.Out)}",
                Rows = g.OrderByDescending(m => m.MovedAt).Select(m =>
                {
                    // isOut is true only for Out, so In and any other type share the incoming
                    // arrow, brush and plus sign; only the type label "Korekce" tells the other
                    // type apart.
                    bool isOut = m.MovementType == StockMovementType.Out;
                    // The "0.###" format keeps at most three decimals and drops trailing zeros, so
                    // an Out of 2.500 shows as "−2.5" followed by the unit text, with the decimal
                    // separator of the current culture. The minus is a Unicode minus sign, not a
                    // hyphen. HH:mm gives a 24-hour time with leading zeros, such as 09:05.
                    return new Row
                    {
                        Movement = m,
                        TimeDisplay = m.MovedAt.ToString("HH:mm"),
                        TypeDisplay = m.MovementType switch
                        {
                            StockMovementType.In => "Příjem", StockMovementType.Out => "Výdej", _ => "Korekce"
                        },
                        TypeIcon = isOut ? "↑" : "↓",
                        TypeBrush = isOut ? OutBrush : InBrush,
                        ThumbPath = files.ToThumbAbsolutePath(m.ItemPhotoPath),
                        LotDisplay = $"šarže {m.LotNumber}",
                        QtyDisplay = $"{(isOut ? "−" : "+")}{m.Qty:0.###} {m.Unit.ToDisplay()}",
                        QtyBrush = isOut ? OutBrush : InBrush
                    };
                }).ToList()
            }).ToList();
    }
}
