/*
 * A content snippet being edited; its type is given by id.
 */
namespace QuareVex.Shared.Models.Content;

public class SnippetEditModel
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string Content { get; set; }
    public string ContentSnippetTypeId { get; set; }
}
