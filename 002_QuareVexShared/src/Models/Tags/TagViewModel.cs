namespace QuareVex.Shared.Models.Tags;

/// <summary>
/// One tag, given by its id and display name.
/// </summary>
public class TagViewModel
{
    public string TagId { get; set; }
    public string Name { get; set; }
}
