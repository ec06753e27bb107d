/*
 * Links an epic to one tag and shows the tag's name.
 */
namespace QuareVex.Shared.Models.Tags;

public class EpicTagViewModel
{
    public string EpicId { get; set; }        
    public string TagId { get; set; }       
    public string TagName { get; set; }  
}
