/*
 * Builds sized variants of image names by putting the size enum's name in front of the file name.
 */
namespace QuareVex.Shared.Extensions
{
    public static class FileServiceImageSizeExtensions
    {
        public enum ImageSizes
        {
            ExtraSmall,
            Small,
            Medium
        }

        public static string? ToFileServiceSize(this string url, ImageSizes imageSize)
        {
            if (string.IsNullOrWhiteSpace(url))
                return url;

            if (url.StartsWith("http://") || url.StartsWith("https://"))
                url = url.Replace(GetFileName(url), imageSize.ToString() + GetFileName(url));

            return url;
        }

        private static string GetFileName(string url)
        {
            return url.Substring(url.LastIndexOf('/') + 1);
        }

        public static string? GetImageSizeFileName(this string fileName, ImageSizes size)
        {
            return fileName.Replace(fileName, size.ToString() + fileName);
        }
    }
}
