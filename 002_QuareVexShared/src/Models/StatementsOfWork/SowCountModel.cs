/*
 * Holds five counts of statements of work, one for each named status.
 */
namespace QuareVex.Shared.Models.StatementsOfWork;

public class SowCountModel
{
    public int InDevelopment { get; set; }
    public int Executed { get; set; }
    public int Submitted { get; set; }
    public int Draft { get; set; }
    public int Denied { get; set; }
}
