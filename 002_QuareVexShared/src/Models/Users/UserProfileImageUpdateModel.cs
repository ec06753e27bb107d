/*
 * Pairs a user ID with a new profile image's file service ID and URL.
 */
namespace QuareVex.Shared.Models.Users
{
    public class UserProfileImageUpdateModel
    {
        public string UserId { get; set; }
        public string ImageFileServiceId { get; set; }
        public string ImageUrl { get; set; }
    }
}
