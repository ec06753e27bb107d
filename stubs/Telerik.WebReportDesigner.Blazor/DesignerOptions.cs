// Stand-in for Telerik Reporting's Blazor web report designer (not served by any registry): the designer's options.
using TelerikReportViewer.Blazor.Components;

namespace Telerik.WebReportDesigner.Blazor;

public enum PageMode { SinglePage, ContinuousScroll }
public enum ToolboxAreaLayout { Grid, List }
public enum PropertiesAreaLayout { Grid, Categorized }

// The options of the viewer the designer previews with; named as the designer's script reads them.
public class ReportViewerOptions
{
    public string? templateUrl { get; set; }
    public ScaleMode scaleMode { get; set; }
    public double scale { get; set; }
    public PageMode pageMode { get; set; }
    public ViewMode viewMode { get; set; }
}

public class ToolboxAreaOptions
{
    public ToolboxAreaLayout Layout { get; set; }
}

public class PropertiesAreaOptions
{
    public PropertiesAreaLayout Layout { get; set; }
}
