/*
 * Carries a task id with a new status and an optional active flag.
 */
namespace QuareVex.Shared.Models.Examples;

public class EX_TaskUpdateModel
{
    public string Id { get; set; }
    public string StatusId { get; set; }
    public bool? IsActive { get; set; }
}
