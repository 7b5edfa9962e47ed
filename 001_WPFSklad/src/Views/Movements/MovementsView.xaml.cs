using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WPFSklad.Data.Repositories;
using WPFSklad.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Extensions.DependencyInjection;
using WPFSklad.Data.Repositories;
using WPFSklad.Models;

namespace WPFSklad.Views.Movements;

public partial class MovementsView : UserControl
{
    public class DayGroup
    {
        public DateTime Date { get; set; }
        public string DateDisplay { get; set; } = null!;
        public string CountDisplay { get; set; } = null!;
        public string InDisplay { get; set; } = null!;
        public string OutDisplay { get; set; } = null!;
        public List<Row> Rows { get; set; } = new();
    }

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

    public MovementsView()
    {
        InitializeComponent();
    }
}
