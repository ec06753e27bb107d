/*
 * An example task form. Required rejects a null or blank name, description and ids, and a null
 * DueDate, so an unset date is caught rather than defaulting to DateTime.MinValue.
 */
using System.ComponentModel.DataAnnotations;

namespace QuareVex.Shared.Models.Examples;

public class EX_TaskEditModel
{
    public string Id { get; set; }
    public bool IsActive { get; set; }

    [Required(ErrorMessage = "Name is required")]
    public string Name { get; set; }

    [Required(ErrorMessage = "Description is required")]
    public string Description { get; set; }

    [Required(ErrorMessage = "Required")]
    public DateTime? DueDate { get; set; }

    [Required(ErrorMessage = "Required")]
    public string AssignedToId { get; set; }

    [Required(ErrorMessage = "Required")]
    public string StatusId { get; set; }
}
