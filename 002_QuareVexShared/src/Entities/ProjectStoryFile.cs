/*
 * Metadata for one file tied to a story by StoryId: stored and original names, original folder,
 * content type, size, URL and storage id.
 */
using QuareVex.Shared.Entities.Base;

namespace QuareVex.Shared.Entities
{
    public class ProjectStoryFile : IBaseEntity<string>
    {
        public string Id { get; set; }
        public DateTime DateCreatedUtc { get; set; }
        public DateTime? DateDeletedUtc { get; set; }
        public bool IsActive { get; set; }

        /// <summary>
        /// The key is named StoryId rather than ProjectStoryId and has no navigation property.
        /// </summary>
        public string StoryId { get; set; }
        public string FileName { get; set; }
        public string ContentType { get; set; }
        public long FileSizeInBytes { get; set; }
        public string OriginalFileName { get; set; }
        public string OriginalFolderName { get; set; }
        public string Url { get; set; }
        public string AzureFileId { get; set; }
    }
}
