// Stand-in for Telerik UI for Blazor (not served by any registry): the PDF viewer's toolbar and its tools; paging, zoom, selection, search and print are the browser's PDF view's own, so those tools draw nothing.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Telerik.Blazor.Components
{
    public class PdfViewerDownloadEventArgs
    {
        public string FileName { get; set; } = "Document";
    }

    public class PdfViewerToolBar : ComponentBase
    {
        [Parameter] public RenderFragment? ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder) => builder.AddContent(0, ChildContent);
    }

    public class PdfViewerToolBarCustomTool : PdfViewerToolBar
    {
    }

    public class PdfViewerToolBarSeparator : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder) => builder.AddMarkupContent(0, "<div class=\"vr\"></div>");
    }

    public class PdfViewerToolBarSpacer : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder) => builder.AddMarkupContent(0, "<div class=\"flex-fill\"></div>");
    }

    // A link that downloads the shown PDF under the name the viewer's OnDownload gives.
    public class PdfViewerToolBarDownloadTool : ComponentBase
    {
        [CascadingParameter] private TelerikPdfViewer? Viewer { get; set; }
        private string? _fileName;

        protected override async Task OnParametersSetAsync() => _fileName = Viewer == null ? null : await Viewer.DownloadFileNameAsync();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "a");
            builder.AddAttribute(1, "class", "btn btn-sm btn-outline-secondary" + (Viewer?.Url == null ? " disabled" : null));
            builder.AddAttribute(2, "href", Viewer?.Url);
            builder.AddAttribute(3, "download", _fileName);
            builder.AddAttribute(4, "title", "Download");
            builder.AddMarkupContent(5, "<i class=\"bi bi-download\"></i>");
            builder.CloseElement();
        }
    }

    public class PdfViewerToolBarPrintTool : ComponentBase
    {
    }

    public class PdfViewerToolBarPagerTool : ComponentBase
    {
    }

    public class PdfViewerToolBarZoomTool : ComponentBase
    {
    }

    public class PdfViewerToolBarSelectionTool : ComponentBase
    {
    }

    public class PdfViewerToolBarSearchTool : ComponentBase
    {
    }
}
