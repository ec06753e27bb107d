/*
 * Holds the text of a new example support request and requires it to be filled in.
 */
using System.ComponentModel.DataAnnotations;

namespace QuareVex.Shared.Models.Examples;

public class EX_NewSupportRequestModel
{
    [Required(ErrorMessage = "Please enter a description of the support request")]
    public string Description { get; set; }
}
