/*
 * Form model for creating or editing a project post. It requires title, body, client and project,
 * and also carries assigned users, notification flags, status and a derived display title.
 */
using System.ComponentModel.DataAnnotations;
using QuareVex.Shared.Entities;

namespace QuareVex.Shared.Models.Projects;

public class ProjectPostEditModel
{
    public DateTime? DateCreatedUtc { get; set; }

    public string? Id { get; set; }

    [Required(ErrorMessage = "Title is required")]
    public string? Title { get; set; }

    [Required(ErrorMessage = "Body is required")]
    public string? Body { get; set; }

    public string? ParentPostId { get; set; }

    [Required(ErrorMessage = "Client is required")]
    public string? ClientId { get; set; }

    [Required(ErrorMessage = "Project is required")]
    public string? ProjectId { get; set; }

    public string? CreatedById { get; set; }
    public string? CreatedByName { get; set; }
    public List<string>? AssignedClientUserIds { get; set; }
    public List<string>? AssignedCompanyUserIds { get; set; }

    /// <summary>
    /// Both notification flags default to true, so a new post opts in unless the form clears them.
    /// </summary>
    public bool SlackCompanyUsers { get; set; } = true;
    public bool EmailClientUsers { get; set; } = true;

    public ProjectPostStatus Status { get; set; }

    public long PostNumber { get; set; }

    /// <summary>
    /// Never null. With PostNumber 7 and Title "Kickoff" it yields "Post #7 - Kickoff", and a null
    /// Title leaves "Post #7 - ".
    /// </summary>
    public string? TitleWithPostNumber => $"Post #{PostNumber} - {Title}";

    public bool IsInternal { get; set; }
}
