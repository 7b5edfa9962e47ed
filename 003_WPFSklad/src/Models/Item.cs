/*
 * Entity for a stocked article of one company: code, name, measure unit, an optional manufacturer
 * partner and a pack size that defaults to 1. AppDbContext deletes items with their company and
 * clears ManufacturerId when the manufacturer is removed. It refuses to delete an item that still
 * has lots.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace WPFSklad.Models;

public class Item
{
    public int Id { get; set; }
    public int CompanyId { get; set; }
    public string Code { get; set; } = null!;
    public string Name { get; set; } = null!;
    public MeasureUnit Unit { get; set; }
    /// <summary>FK to Partner (type = Manufacturer)</summary>
    public int? ManufacturerId { get; set; }
    public string? Description { get; set; }
    public string? PhotoPath { get; set; }
    /// <summary>Продажни единици в 1 опаковка (≥ 1)</summary>
    public int PackSize { get; set; } = 1;
    public DateTime CreatedAt { get; set; }

    // navigation
    public Company? Company { get; set; }
    public Partner? Manufacturer { get; set; }
    public ICollection<StockLot> Lots { get; set; } = new List<StockLot>();
}
