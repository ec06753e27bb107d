// Stand-in for Telerik Reporting's Blazor web report designer (not served by any registry): takes the designer's options and names the report it opens; no designer is shown.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Telerik.WebReportDesigner.Blazor;

public class WebReportDesigner : ComponentBase
{
    [Parameter] public string? DesignerId { get; set; }
    [Parameter] public string? ServiceUrl { get; set; }
    [Parameter] public string? Report { get; set; }
    [Parameter] public ReportViewerOptions? ReportViewerOptions { get; set; }
    [Parameter] public ToolboxAreaOptions? ToolboxArea { get; set; }
    [Parameter] public PropertiesAreaOptions? PropertiesArea { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "id", DesignerId);
        builder.AddAttribute(2, "class", "border rounded d-flex align-items-center justify-content-center text-muted");
        builder.AddContent(3, $"Report designer: {Report} (the Telerik report designer is not part of this build).");
        builder.CloseElement();
    }
}
