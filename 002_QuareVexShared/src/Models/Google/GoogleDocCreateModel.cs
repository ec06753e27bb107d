/*
 * Inputs for creating a Google document: name, MIME type, folder, client and project.
 */
namespace QuareVex.Shared.Models.Google;

public class GoogleDocCreateModel
{
    public string Name { get; set; }
    public string MimeType { get; set; }
    public string FolderId { get; set; }
    public string ClientId { get; set; }
    public string ProjectId { get; set; }
}
