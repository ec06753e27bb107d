namespace QuareVex.Shared.Models.Marketing;

public class EmailTemplateTargetEditModel
{
}
