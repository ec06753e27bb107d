/*
 * Describes a file attached to a test case: where it is stored, its names and type, its URL, its
 * size, and who added it and when.
 */
namespace QuareVex.Shared.Models.TestSuites;

public class TestCaseFileEditViewModel
{
    public string Id { get; set; }
    public string TestCaseId { get; set; }
    public string FileServiceId { get; set; }
    public string FileName { get; set; }
    public string ContentType { get; set; }
    public string Url { get; set; }
    public string OriginalFileName { get; set; }
    public string OriginalFolderName { get; set; }
    public long FileSizeInBytes { get; set; }
    /// <summary>
    /// FileSizeInBytes always has a value, while FileSize may be null. Both are kept.
    /// </summary>
    public long? FileSize { get; set; }
    public DateTime? CreatedDate { get; set; }
    public string AddedById { get; set; }
    public string AddedByName { get; set; }
}
