/*
 * Client or provider signature on a statement of work: typed name, title, signature image and
 * signing metadata.
 */
using System.ComponentModel.DataAnnotations;

namespace QuareVex.Shared.Models.StatementsOfWork;

public class SowSignatureEditModel {
    public string SowId { get; set; }

    [Required(ErrorMessage = "Full name is required")]
    public string TypedName { get; set; }

    public DateTime? DateSigned { get; set; }

    /// <summary>
    /// Formats with the "g" pattern (short date plus short time in the current culture), and is
    /// null when there is no signing date.
    /// </summary>
    public string DateSignedString => DateSigned?.ToString("g");

    public string IpAddress { get; set; }

    [Required(ErrorMessage = "Signature is required")]
    public string SigBase64 { get; set; }

    [Required(ErrorMessage = "Title / Position is required")]
    public string Title { get; set; }

    /// <summary>
    /// Says which side signed, client or the other party.
    /// </summary>
    public bool IsClientSignature { get; set; }
}
