/*
 * A ticket attachment: stored and original names, folder, content type, size in bytes as a long,
 * URL and Azure file id.
 */
namespace QuareVex.Shared.Models.Tickets;

public class TicketFileEditViewModel
{
    public string TicketId { get; set; }
    public string FileName { get; set; }
    public string ContentType { get; set; }
    public long FileSizeInBytes { get; set; }
    public string OriginalFileName { get; set; }
    public string OriginalFolderName { get; set; }
    public string Url { get; set; }
    public string AzureFileId { get; set; }
}
