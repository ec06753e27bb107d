/*
 * Holds one email recipient's address and name.
 */
namespace QuareVex.Shared.Models.SprintReviews;

public class SprintReviewEmailTargetModel {
    public string Email { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
}
