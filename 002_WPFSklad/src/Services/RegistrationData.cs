namespace WPFSklad.Services;

/// <summary>
/// Данни от регистрационния прозорец: първият потребител и неговата компания.
/// </summary>
public class RegistrationData
{
    public string Username { get; set; } = "";
    public string Password { get; set; } = "";
    public string? FullName { get; set; }
    public string? UserEmail { get; set; }

    public string CompanyName { get; set; } = "";
    public string? Code { get; set; }
    public string? Eik { get; set; }
    public string? VatNo { get; set; }
    public string? Mol { get; set; }
    public string? Country { get; set; }
    public string? City { get; set; }
    public string? PostCode { get; set; }
    public string? Address { get; set; }
    public string? Phone { get; set; }
    public string? CompanyEmail { get; set; }
    public string? Web { get; set; }
    public string? Bank { get; set; }
    public string? Iban { get; set; }
    public string? Bic { get; set; }
}
