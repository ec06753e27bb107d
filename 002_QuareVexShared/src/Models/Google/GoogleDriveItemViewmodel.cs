/*
 * Represents a Google Drive item as a tree node; SubItems starts empty, so walking the tree needs
 * no null check unless it is set to null.
 */
namespace QuareVex.Shared.Models.Google;

public class GoogleDriveItemViewmodel
{
    public string Id { get; set; }
    public string Name { get; set; }
    public bool IsDrive { get; set; }
    public List<GoogleDriveItemViewmodel> SubItems { get; set; } = new();
}
