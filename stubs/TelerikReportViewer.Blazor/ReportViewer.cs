// Stand-in for Telerik Reporting's Blazor report viewer (not served by any registry): takes the viewer's options and shows a placeholder naming the report.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace TelerikReportViewer.Blazor.Components;

public enum EditorType { ListView, ComboBox }
public enum ScaleMode { FitPage, FitPageWidth, Specific }
public enum ViewMode { Interactive, PrintPreview }

public class ReportSourceOptions
{
    public string? Report { get; set; }
    public Dictionary<string, object>? Parameters { get; set; }
}

public class EditorsOptions
{
    public EditorType MultiSelect { get; set; }
    public EditorType SingleSelect { get; set; }
}

public class ParametersOptions
{
    public EditorsOptions? Editors { get; set; }
}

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
        builder.CloseElement();
    }
}
