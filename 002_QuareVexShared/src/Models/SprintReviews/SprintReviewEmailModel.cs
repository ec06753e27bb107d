/*
 * Bundles the PDF requests to render, the subject and body, and the recipient list for a sprint
 * review email.
 */
namespace QuareVex.Shared.Models.SprintReviews;

public class SprintReviewEmailModel {
    public List<SprintReviewPdfRequestModel> PdfRequestModels { get; set; }
    public string Subject { get; set; }
    public string Body { get; set; }
    public List<SprintReviewEmailTargetModel> Targets { get; set; }
}
