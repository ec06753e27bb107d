/*
 * Formats a byte count with a 1024-based unit, stopping at TB; 1536 gives "1.5 KB", with at most
 * two decimals.
 */
namespace QuareVex.Client.Helpers;

public static class FileHelper
{
    public static string FormatFileSize(long length)
    {
        string[] suffixes = { "B", "KB", "MB", "GB", "TB" };
        var suffixIndex = 0;
        double size = length;
        while (size >= 1024 && suffixIndex < suffixes.Length - 1)
        {
            suffixIndex++;
            size /= 1024;
        }
        return string.Format("{0:0.##} {1}", size, suffixes[suffixIndex]);
    }
}   
