/*
 * Entity for a business counterparty of a company: Item uses it as manufacturer, StockLot as
 * supplier and StockMovement as recipient. AppDbContext makes Name unique within a company.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace WPFSklad.Models;

public class Partner
{
    public int Id { get; set; }
    public int CompanyId { get; set; }
    public string? Code { get; set; }
    public string Name { get; set; } = null!;
    public string? VatNo { get; set; }
    public string? Eik { get; set; }
    public string? Country { get; set; }
    public string? City { get; set; }
    public string? Address { get; set; }
    public string? PostCode { get; set; }
    public string? Mol { get; set; }
    public string? Phone { get; set; }
    public string? Email { get; set; }
    public string? Web { get; set; }
    public string? Bank { get; set; }
    public string? Iban { get; set; }
    public string? Bic { get; set; }
    /// <summary>
    /// Filled by AppDbContext when the partner is added with no time set; later saves leave it
    /// unchanged.
    /// </summary>
    public DateTime CreatedAt { get; set; }

    // Contact person
    public string? ContactName { get; set; }
    public string? ContactPosition { get; set; }
    public string? ContactPhone { get; set; }
    public string? ContactMobile { get; set; }
    public string? ContactEmail { get; set; }
    public string? ContactNotes { get; set; }

    // navigation
    public Company? Company { get; set; }
}
