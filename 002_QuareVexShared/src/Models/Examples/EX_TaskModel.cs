/*
 * Holds an example task for a validated form and picks a Bootstrap theme color from the status
 * name. Required on the nullable due date makes an unset date fail validation instead of passing
 * as a default value.
 */
using System.ComponentModel.DataAnnotations;
using Havit.Blazor.Components.Web.Bootstrap;

namespace QuareVex.Shared.Models.Examples;

public class EX_TaskModel
{
    public string Id { get; set; }

    [Required(ErrorMessage = "Name is required")]
    public string Name { get; set; }

    [Required(ErrorMessage = "Description is required")]
    public string Description { get; set; }

    [Required(ErrorMessage = "Required")]
    public DateTime? DueDate { get; set; }

    [Required(ErrorMessage = "Required")]
    public string AssignedToId { get; set; }
    public string AssignedToName { get; set; }

    [Required(ErrorMessage = "Required")]
    public string StatusId { get; set; }
    public string StatusName { get; set; }

    /// <summary>
    /// Matches StatusName exactly and case-sensitively, so "in progress", any other text or null
    /// all fall to Dark.
    /// </summary>
    public ThemeColor ThemeColor => StatusName switch
    {
        "DRAFT" => ThemeColor.Light,
        "TODO" => ThemeColor.Secondary,
        "IN PROGRESS" => ThemeColor.Primary,
        "COMPLETE" => ThemeColor.Success,
        "IMPEDIMENT" => ThemeColor.Warning,
        _ => ThemeColor.Dark
    };

    public DateTime? DateCreated { get; set; }
}
