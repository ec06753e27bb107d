/*
 * Form model for a reply to a project post. Only Body is validated, and null, empty or whitespace
 * text is rejected.
 */
using System.ComponentModel.DataAnnotations;

namespace QuareVex.Shared.Models.Projects;

public class ProjectPostReplyEditModel
{
    public string? Id { get; set; }

    [Required(ErrorMessage = "Body is required")]
    public string? Body { get; set; }
    public string? CreatedById { get; set; }

    public string? ProjectPostId { get; set; }
}
