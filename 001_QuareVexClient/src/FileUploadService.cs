namespace QuareVex.Client;

/// <summary>
/// Registered app-wide for the upload editors; it has no members that any caller uses yet.
/// </summary>
public class FileUploadService
{
}
