/*
 * MIME type strings that Google Drive gives its native Docs, Sheets and Slides files.
 */
namespace QuareVex.Shared.Constants.Google;

public static class GoogleDriveMimeTypes
{
    public const string GoogleDoc = "application/vnd.google-apps.document";
    public const string GoogleSheet = "application/vnd.google-apps.spreadsheet";
    public const string GoogleSlides = "application/vnd.google-apps.presentation";
}
