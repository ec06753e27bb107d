/*
 * Carries one user notification: its message, an optional action type and URL, whether it was
 * read, and its creation time.
 */
namespace QuareVex.Shared.Models.UserNotifications;

public class UserNotificationViewModel
{
    public string Id { get; set; }
    public string Message { get; set; }
    /// <summary>
    /// One of the values in Constants.UserNotifications.ActionTypes.
    /// </summary>
    public string? ActionType { get; set; }
    /// <summary>
    /// Nullable, so a notification may carry no link.
    /// </summary>
    public string? Url { get; set; }
    public bool IsRead { get; set; }
    public DateTime DateCreatedUtc { get; set; }
}
