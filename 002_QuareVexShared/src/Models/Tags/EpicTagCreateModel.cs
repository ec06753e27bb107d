/*
 * Names a tag to attach to the epic with the given id.
 */
namespace QuareVex.Shared.Models.Tags;

public class EpicTagCreateModel
{
    public string EpicId { get; set; }
    public string TagName { get; set; }
}
