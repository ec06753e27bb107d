/*
 * Models for project templates: an item tied to a template by id and title, a grid filter whose
 * fields all come from QueryBaseModel, and a flat grid row.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace QuareVex.Shared.Models.Projects;

public class ProjectTemplateItemModel : UniversalModel
{

    public string TemplateId { get; set; }
    public string TemplateTitle { get; set; }
}
public class ProjectTemplateGridFilterModel : QueryBaseModel
{
}

public class ProjectTemplateGridViewModel
{
    public string Id { get; set; }
    public string Title { get; set; }
    public DateTime? CreatedDate { get; set; }
    public DateTime? ModifiedDate { get; set; }
}
