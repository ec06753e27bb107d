/*
 * GUID strings for sprint review states. Draft here differs from the Draft ids in other classes.
 */
namespace QuareVex.Shared.Constants.SprintReviews;

public static class SprintReviewStatusIds
{
    public const string Draft = "0e4a7119-c14e-43b0-86fc-a706bf6f2950";
    public const string Ready = "6e7975ea-7475-4d75-8679-e07d48223693";
    public const string Delivered = "ccee806e-9401-479b-905d-5b0b655c1912";
}
