/*
 * One row of a statement-of-work file grid: name, optional size, creation date and who added it.
 */
namespace QuareVex.Shared.Models.StatementsOfWork;

public class SowFileGridViewModel
{
    public string Id { get; set; }
    public string Name { get; set; }
    public long? FileSize { get; set; }
    public DateTime? CreatedDate { get; set; }
    public string AddedById { get; set; }
    public string AddedByName { get; set; }
    public string SowId { get; set; }
}
