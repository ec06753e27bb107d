/*
 * Declares an empty model that has no members and holds no data.
 */
namespace QuareVex.Shared.Models.StatementsOfWork;

public class SowFileEditModel
{
}
