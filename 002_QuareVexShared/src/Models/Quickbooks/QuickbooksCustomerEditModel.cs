/*
 * Edit form for a QuickBooks customer, with data-annotation rules for the name, company, email and
 * primary address fields.
 */
using System.ComponentModel.DataAnnotations;

namespace QuareVex.Shared.Models.Quickbooks;

public class QuickbooksCustomerEditModel {
    public string Id { get; set; }

    /// <summary>
    /// Each Required message here is the text the form shows when that field is left empty.
    /// </summary>
    [Required(ErrorMessage = "First is required.")]
    public string GivenName { get; set; }

    [Required(ErrorMessage = "Last name is required.")]
    public string FamilyName { get; set; }

    public string MiddleName { get; set; }

    [Required(ErrorMessage = "Company name is required.")]
    public string CompanyName { get; set; }

    /// <summary>
    /// Computed rather than entered: "Ann" and "Lee" give "Ann Lee". Because C# concatenation
    /// treats null as empty, a missing last name still leaves the trailing space ("Ann ").
    /// </summary>
    public string DisplayName => GivenName + " " + FamilyName;
    public string PrimaryPhone { get; set; }

    [Required(ErrorMessage = "Primary email is required.")]
    public string PrimaryEmailAddr { get; set; }

    [Required(ErrorMessage = "Street address is required.")]
    public string PrimaryAddrLine1 { get; set; }

    public string PrimaryAddrLine2 { get; set; }

    [Required(ErrorMessage = "City is required.")]
    public string PrimaryAddrCity { get; set; }

    /// <summary>
    /// The country subdivision code field holds the value the form labels as State.
    /// </summary>
    [Required(ErrorMessage = "State is required.")]
    public string PrimaryAddrCountrySubDivisionCode { get; set; }

    [Required(ErrorMessage = "Postal code is required.")]
    public string PrimaryAddrPostalCode { get; set; }

    public string Notes { get; set; }
}
