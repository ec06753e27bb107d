/*
 * Holds a downloadable file's bytes and the name to save it under.
 */
namespace QuareVex.Shared.Models.Generic;

public class FileDownloadModel
{
    public IEnumerable<byte> Bytes { get; set; }
    public string FileName { get; set; }
}
