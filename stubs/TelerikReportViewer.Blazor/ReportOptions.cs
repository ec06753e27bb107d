// Stand-in for Telerik Reporting's Blazor report viewer (not served by any registry): the viewer's options.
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
