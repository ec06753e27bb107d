/*
 * Shows a sprint review PDF whose request list was left in browser local storage under the key
 * given in the route. On each parameter set, LoadPdf reads that list once and caches it in a
 * field, then loads the review details. It then deletes the storage entry, posts the list to the
 * service and keeps the returned bytes for the Telerik PDF viewer. Until bytes arrive, a loader is
 * rendered. The Refresh toolbar button runs the same LoadPdf path using the cached list. Users
 * outside the "Company User" policy are redirected to the root.
 */
using System.Net.Http.Json;
using Blazored.LocalStorage;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using QuareVex.Client.Components.Generic;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.SprintReviews;
using QuareVex.Shared.Models.SprintReviews;
using Telerik.Blazor.Components;

namespace QuareVex.Client.Pages.Projects;

/// <summary>
/// Rendered only as interactive WebAssembly without prerendering (see the nested attribute), so the
/// local storage calls run in the browser.
/// </summary>
[Route("/projects/sprintreviewpdfpreview/{hashCode}")]
[Layout(typeof(MainLayout))]
[WebAssemblyNoPrerenderingRenderMode]
public class SprintReviewPdfPreview : ComponentBase
{
    // Private Fields.
    private SprintReviewDetailsModel? _model;
    /// <summary>
    /// Filled from local storage on the first load and reused afterwards, because the storage entry
    /// is removed once the details load.
    /// </summary>
    private List<SprintReviewPdfRequestModel>? _requestModel;

    // Blazor Injected Properties.
    [Inject]
    private ILocalStorageService LocalStorage { get; init; } = null!;
    [Inject]
    private IHxMessengerService MessengerService { get; init; } = null!;

    [Inject]
    private SprintReviewService SprintReviewService { get; init; } = null!;
    [Inject]
    private StateContainer StateContainer { get; init; } = null!;
    [Inject]
    private IAuthorizationService AuthService { get; set; } = null!;

    // Public Parameters.
    [Parameter]
    public string? HashCode { get; set; }

    // Public Properties.
    public byte[]? FileData { get; set; }
    /// <summary>
    /// Set by the reference capture in RenderAuthorized each time the viewer renders.
    /// </summary>
    public TelerikPdfViewer? PdfViewerRef { get; set; }

    // BlazorLifeCycle Methods.
    protected override async Task OnParametersSetAsync()
    {
        // Runs on first render and whenever the route parameter is set again.
        await LoadPdf();
    }

    // Rendering.
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikLayout>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(layoutBuilder =>
        {
            layoutBuilder.OpenComponent<AuthorizeView>(2);
            layoutBuilder.AddAttribute(3, "Policy", "Company User");
            // Both fragments ignore the authentication state and call fixed render methods.
            layoutBuilder.AddAttribute(4, "Authorized", (RenderFragment<AuthenticationState>)(authContext => RenderAuthorized));
            layoutBuilder.AddAttribute(5, "NotAuthorized", (RenderFragment<AuthenticationState>)(authContext => RenderNotAuthorized));
            layoutBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderAuthorized(RenderTreeBuilder builder)
    {
        // Sequence numbers 0–12 and 13–14 are kept apart so the diff can tell the viewer branch
        // from the loader branch.
        if (FileData is not null)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            builder.AddAttribute(2, "style", "margin-top: 8px;");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "col-md-12");
            builder.OpenComponent<TelerikPdfViewer>(5);
            builder.AddAttribute(6, "Width", "100%");
            builder.AddAttribute(7, "Height", "92vh");
            builder.AddAttribute(8, "Data", FileData);
            builder.AddAttribute(9, "Zoom", 1m);
            builder.AddAttribute(10, "OnDownload", EventCallback.Factory.Create<PdfViewerDownloadEventArgs>(this, OnPdfDownload));
            builder.AddAttribute(11, "ChildContent", (RenderFragment)RenderToolBar);
            builder.AddComponentReferenceCapture(12, value => PdfViewerRef = (TelerikPdfViewer)value);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            return;
        }

        builder.OpenComponent<TelerikLoaderContainer>(13);
        builder.AddAttribute(14, "Text", "Building PDF");
        builder.CloseComponent();
    }

    /// <summary>
    /// Tool order here is the order shown: refresh, download and print, pager centred by spacers,
    /// then zoom, selection and search.
    /// </summary>
    private void RenderToolBar(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PdfViewerToolBar>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(toolBuilder =>
        {
            toolBuilder.OpenComponent<PdfViewerToolBarCustomTool>(2);
            toolBuilder.AddAttribute(3, "ChildContent", (RenderFragment)RenderRefreshButton);
            toolBuilder.CloseComponent();

            toolBuilder.OpenComponent<PdfViewerToolBarSeparator>(4);
            toolBuilder.CloseComponent();

            toolBuilder.OpenComponent<PdfViewerToolBarDownloadTool>(5);
            toolBuilder.CloseComponent();
            toolBuilder.OpenComponent<PdfViewerToolBarPrintTool>(6);
            toolBuilder.CloseComponent();

            toolBuilder.OpenComponent<PdfViewerToolBarSpacer>(7);
            toolBuilder.CloseComponent();

            toolBuilder.OpenComponent<PdfViewerToolBarPagerTool>(8);
            toolBuilder.CloseComponent();

            toolBuilder.OpenComponent<PdfViewerToolBarSpacer>(9);
            toolBuilder.CloseComponent();

            toolBuilder.OpenComponent<PdfViewerToolBarZoomTool>(10);
            toolBuilder.CloseComponent();
            toolBuilder.OpenComponent<PdfViewerToolBarSelectionTool>(11);
            toolBuilder.CloseComponent();
            toolBuilder.OpenComponent<PdfViewerToolBarSearchTool>(12);
            toolBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderRefreshButton(RenderTreeBuilder builder)
    {
        builder.OpenComponent<HxButton>(0);
        builder.AddAttribute(1, "Color", (ThemeColor?)ThemeColor.Primary);
        builder.AddAttribute(2, "Text", "Refresh");
        builder.AddAttribute(3, "Icon", (IconBase)BootstrapIcon.Recycle);
        // Reloads with the cached request list, since the storage entry is already gone.
        builder.AddAttribute(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, LoadPdf));
        builder.CloseComponent();
    }

    private static void RenderNotAuthorized(RenderTreeBuilder builder)
    {
        builder.OpenComponent<RedirectTo>(0);
        // Sends unauthorized users to the root path.
        builder.AddAttribute(1, "Url", "/");
        builder.CloseComponent();
    }

    // Private Methods.
    private async Task LoadPdf()
    {
        // Reads storage only while nothing is cached.
        if (_requestModel is null)
            _requestModel = await LocalStorage.GetItemAsync<List<SprintReviewPdfRequestModel>>(HashCode!);
        
        // With no stored list, returns without calling StateHasChanged, so the loader stays on
        // screen.
        if (_requestModel is null) return;
        // The details come from the first request's SprintReviewId, or null when the list is
        // empty.
        _model = await SprintReviewService.GetSprintReviewDetailsModel(_requestModel.FirstOrDefault()?.SprintReviewId);
        if (_model is null) return;
        // Runs only after details load, so a failed detail lookup leaves the entry for a later
        // attempt.
        await LocalStorage.RemoveItemAsync(HashCode!);

        var response = await SprintReviewService.CreateSprintReviewByteArray(_requestModel);
        // Any status other than 200 leaves FileData as it was: null on the first load, the
        // previous PDF on a refresh.
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            var encryptedProjectId = await response.Content
                .ReadFromJsonAsync<byte[]>();

            FileData = encryptedProjectId;
        }
        // Called after both the success and failure paths once details have loaded.
        StateHasChanged();
    }
    
    private async Task OnPdfDownload(PdfViewerDownloadEventArgs args)
    {
        // Produces "SR-", the project name, "-" and the local date as eight digits in year, month,
        // day order; a null model leaves the name part empty.
        args.FileName = $"SR-{_model?.ProjectName}-{DateTime.Now:yyyyMMdd}";
    }

    /// <summary>
    /// Turns off prerendering for this page only.
    /// </summary>
    private sealed class WebAssemblyNoPrerenderingRenderModeAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(prerender: false);
    }
}
