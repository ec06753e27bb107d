/*
 * Listing entry for a file attached to a post reply, with name, size, upload time, uploader and
 * the reply's id.
 */
namespace QuareVex.Shared.Models.Projects;

public class ProjectPostReplyFileViewModel
{
    public string? Id { get; set; }
    public string? Name { get; set; }
    public long? FileSize { get; set; }
    public DateTime? CreatedDate { get; set; }
    public string? AddedById { get; set; }
    public string? AddedByName { get; set; }
    public string? ProjectPostReplyId { get; set; }
}
