/*
 * Names the kinds of project post events; members take implicit values 0 to 6 by position, and
 * each Display attribute supplies the label shown for it.
 */
using System.ComponentModel.DataAnnotations;

namespace QuareVex.Shared.Entities;

public enum ProjectPostEventTypes
{
    [Display(Name = "Post Created")] PostCreated,
    [Display(Name = "Post Updated")] PostUpdated,
    [Display(Name = "Post Deleted")] PostDeleted,
    [Display(Name = "Post Status Changed")] PostStatusChanged,
    [Display(Name = "Post Assigned to User")] PostAssignedToUser,
    [Display(Name = "Post Reminder Set")] PostReminderSent,
    [Display(Name = "Post Viewed")] PostViewed
}
