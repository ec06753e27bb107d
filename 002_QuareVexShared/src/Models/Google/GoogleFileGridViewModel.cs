/*
 * A Google file row: name, MIME type, creator, optional creation date and web view link.
 */
namespace QuareVex.Shared.Models.Google;

public class GoogleFileGridViewModel
{
    public string Name { get; set; }
    public string MimeType { get; set; }
    public string CreatedBy { get; set; }
    public DateTime? DateCreated { get; set; }
    public string WebViewLink { get; set; }
}
