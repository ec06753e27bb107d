using QuareVex.Shared.Entities.Base;

namespace QuareVex.Shared.Entities
{
    /// <summary>
    /// A file stored by the file service; the upload endpoint answers with this record.
    /// </summary>
    public class UploadedFile : IBaseEntity<string>
    {
        public string Id { get; set; }
        public DateTime DateCreatedUtc { get; set; }
        public DateTime? DateDeletedUtc { get; set; }
        public bool IsActive { get; set; }

        public string FileName { get; set; }
        public string ContentType { get; set; }
        public long FileSizeInBytes { get; set; }
        public string OriginalFileName { get; set; }
        public string OriginalFolderName { get; set; }
        public string Url { get; set; }
    }
}
