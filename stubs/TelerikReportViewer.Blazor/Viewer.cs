// Stand-in for Telerik Reporting's Blazor report viewer (not served by any registry): takes the viewer's options and shows the report source it was given (report and parameters); no report is rendered.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TelerikReportViewer.Blazor.Components;

namespace Telerik.ReportViewer.Blazor;

/// <summary>
/// Unlike Telerik's viewer, which loads and renders the report through ServiceUrl, this stub shows
/// only a placeholder naming the report and listing its parameters; the other options are ignored.
/// </summary>
public class ReportViewer : ComponentBase
{
    [Parameter] public string? ViewerId { get; set; }
    [Parameter] public string? ServiceUrl { get; set; }
    [Parameter] public ReportSourceOptions? ReportSource { get; set; }
    [Parameter] public ParametersOptions? Parameters { get; set; }
    [Parameter] public ScaleMode ScaleMode { get; set; }
    [Parameter] public double Scale { get; set; }
    [Parameter] public ViewMode ViewMode { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "id", ViewerId);
        builder.AddAttribute(2, "class", "border rounded d-flex align-items-center justify-content-center text-muted");
        builder.AddContent(3, $"Report {ReportSource?.Report} (the Telerik report viewer is not part of this build).");
        builder.OpenElement(4, "dl");
        builder.AddAttribute(5, "class", "ms-3 mb-0 small");
        foreach (var (name, value) in ReportSource?.Parameters ?? new())
        {
            builder.OpenElement(6, "dt");
            builder.AddContent(7, name);
            builder.CloseElement();
            builder.OpenElement(8, "dd");
            builder.AddContent(9, value?.ToString());
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
    }
}
