/*
 * Shows a statement of work as a PDF in an offcanvas panel and, while the SOW has no Obnolia
 * signature, lets the user sign it. PreviewPdf opens the panel, builds a signature model from the
 * SOW id, the current time and a client IP read through JavaScript, then fetches the PDF bytes
 * from SowService. SaveSignature posts whatever signature model PreviewPdf last prepared and, on
 * success, closes the panel and raises OnSigned.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.StatementsOfWork;
using QuareVex.Shared.Enums;
using QuareVex.Shared.Models.StatementsOfWork;
using System.Net;
using System.Net.Http.Json;
using Telerik.Blazor.Components;

namespace QuareVex.Client.Pages.StatementsOfWork;

public partial class SowReviewAndSignOffcanvas : IDisposable
{
    [Parameter] public SowEditModel Model { get; set; }
    [Parameter] public EventCallback OnSigned { get; set; }

    [Inject] private IHxMessengerService MessengerService { get; set; }
    [Inject] private SowService SowService { get; set; }
    [Inject] private StateContainer StateContainer { get; set; }
    [Inject] private IAuthorizationService AuthService { get; set; }
    private HxOffcanvas _pdfOffcanvas;
    public TelerikPdfViewer PdfViewerRef { get; set; }
    private TelerikSignature _signature { get; set; }
    private bool _pdfLoaderVisible { get; set; }
    private bool _showSignature = false;
    private SowSignatureEditModel _signatureModel = new SowSignatureEditModel();
    public byte[]? FileData { get; set; }

    private string _viewerCssClass = "col-md-12";
    private string _signatureCssClass = "col-md-3";

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        // An existing signature lets the viewer take all 12 columns; otherwise it takes 9, leaving
        // the 3 of _signatureCssClass for the signature pane.
        _viewerCssClass = Model?.ObnoliaSignature != null ? "col-md-12" : "col-md-9";
    }

    public async Task PreviewPdf()
    {
        if (Model is null)
        {
            return;
        }

        // Clearing the bytes first keeps the previous SOW's PDF from showing while the new one
        // loads.
        FileData = null;
        await _pdfOffcanvas.ShowAsync();
        _pdfLoaderVisible = true;

        // initialize all
        if (Model.ObnoliaSignature is null)
        {
            // Built only for an unsigned SOW; a signed one keeps the earlier model.
            _signatureModel = new()
            {
                SowId = Model.Id,
                DateSigned = DateTime.Now,
                IpAddress = await GetIpAddress()
            };
        }

        // get bytearray preview
        var response = await SowService.CreateSowByteArray(Model.Id);
        if (response.StatusCode == HttpStatusCode.OK)
        {
            // The body is JSON, so the bytes come as a base64 string that is decoded into the
            // array.
            var fileData = await response.Content.ReadFromJsonAsync<byte[]>();

            FileData = fileData;
            StateHasChanged();
            _showSignature = true;
            StateHasChanged();
        }
        else
        {
            // A non-OK response body is read as plain text and goes into the error shown; an
            // empty body leaves just the prefix.
            var errorMessage = await response.Content.ReadAsStringAsync();
            MessengerService.AddError("Error loading PDF. " + errorMessage);
        }

        _pdfLoaderVisible = false;
    }

    [Inject] public IJSRuntime jsRuntime { get; set; }

    public async Task<string> GetIpAddress()
    {
        try
        {
            // Calls a JavaScript function named getIpAddress; any failure gives an empty string,
            // so signing still goes ahead with a blank IP.
            return await jsRuntime.InvokeAsync<string>("getIpAddress").ConfigureAwait(true);
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }

    private async Task SaveSignature()
    {
        if (_signatureModel is null)
        {
            return;
        }


        var response = await SowService.AddSowSignature(_signatureModel);
        // Only status 200 counts as success; any other code, even another 2xx, shows the failure
        // message.
        if (response.StatusCode == HttpStatusCode.OK)
        {
            // success message
            MessengerService.AddInformation("Signature saved successfully");

            // close the offcanvas
            await _pdfOffcanvas.HideAsync();

            // notify the parent
            await OnSigned.InvokeAsync();
        }
        else
        {
            // error message
            MessengerService.AddError("Signature save failed");
        }
    }

    private async Task OnPdfDownload(PdfViewerDownloadEventArgs args)
    {
        // With SowNumber 42 the name is "SOW-42-" followed by today's date as yyyyMMdd.
        args.FileName = $"SOW-{Model.SowNumber}-{DateTime.Now:yyyyMMdd}";
    }

    public void Dispose()
    {
        // The null check covers a viewer that was never rendered.
        PdfViewerRef?.Dispose();
    }
}
