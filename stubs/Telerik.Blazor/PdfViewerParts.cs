// Stand-in for Telerik UI for Blazor (not served by any registry): the PDF viewer's download arguments and toolbar; custom tools show their content, the built-in tools are the viewer's own download link and the browser's PDF view.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Telerik.Blazor.Components;

public class PdfViewerDownloadEventArgs
{
    public string FileName { get; set; } = "Document";
}

public class PdfViewerToolBar : ComponentBase
{
    [Parameter] public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder) => builder.AddContent(0, ChildContent);
}

public class PdfViewerToolBarCustomTool : PdfViewerToolBar { }

public class PdfViewerToolBarSeparator : ComponentBase { }

public class PdfViewerToolBarDownloadTool : ComponentBase { }

public class PdfViewerToolBarPrintTool : ComponentBase { }

public class PdfViewerToolBarSpacer : ComponentBase { }

public class PdfViewerToolBarPagerTool : ComponentBase { }

public class PdfViewerToolBarZoomTool : ComponentBase { }

public class PdfViewerToolBarSelectionTool : ComponentBase { }

public class PdfViewerToolBarSearchTool : ComponentBase { }
