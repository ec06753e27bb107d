/*
 * A link row: id, title, description and URL.
 */
namespace QuareVex.Shared.Models.Links;

public class AssetLinkGridViewModel
{
    public string Id { get; set; }
    public string Title { get; set; }
    public string Description { get; set; }
    public string Url { get; set; }
}
