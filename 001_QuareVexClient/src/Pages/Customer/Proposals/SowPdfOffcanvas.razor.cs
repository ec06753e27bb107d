/*
 * Shows a statement-of-work PDF in an offcanvas panel and lets the client sign it. PreviewPdf
 * opens the panel, loads the edit model, and builds a signature model stamped with the local time
 * and an IP address from a browser script. It then fetches the PDF bytes and rebinds the viewer.
 * SaveSignature posts that signature model and, on success, closes the panel and raises OnSigned.
 * PreviewPdf must run first, since it fills _model and _signatureModel.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using Plk.Blazor.DragDrop;
using QuareVex.Client.Services.Api.Customer;
using QuareVex.Client.Services;
using QuareVex.Shared.Enums;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.StatementsOfWork;
using System;
using System.Net.Http.Json;
using System.Reflection.Emit;
using System.Text.Json;
using System.Threading.Tasks;
using Telerik.Blazor.Components;
using Telerik.DataSource;

namespace QuareVex.Client.Pages.Customer.Proposals
{
    /// <summary>
    /// Statement of work PDF preview and signature blazor component
    /// </summary>
    public partial class SowPdfOffcanvas : IDisposable
    {
        #region Private Injected Parameters

        [Inject]
        private IHxMessengerService MessengerService { get; set; } = null!;

        [Inject]
        private CustomerSowService CustomerSowService { get; set; } = null!;

        [Inject]
        private StateContainer StateContainer { get; set; } = null!;

        [Inject]
        private IAuthorizationService AuthService { get; set; } = null!;

        #endregion Private Injected Parameters

        #region Variable Declarations

        private HxOffcanvas _pdfOffcanvas;
        public TelerikPdfViewer _pdfViewer { get; set; }
        private TelerikSignature _signature { get; set; }
        private SowSignatureEditModel _signatureModel = new();

        private bool _pdfLoaderVisible { get; set; }
        private bool _showSignature = false;

        [Parameter]
        public EventCallback OnSigned { get; set; }
        #endregion

        #region Serializable Parameters on Page

        public byte[] FileData { get; set; }
        private SowEditModel _model { get; set; }

        #endregion Serializable Parameters on Page

        #region Category 2: Generate and Preview

        /// <summary>
        /// Previews the Pdf of the Sow.
        /// </summary>
        public async Task PreviewPdf(string sowId)
        {
            // The panel opens before any loading, so the loader is shown while the model and PDF
            // are fetched.
            await _pdfOffcanvas.ShowAsync();
            _pdfLoaderVisible = true;

            _model = await CustomerSowService.GetSowEditModel(sowId);
            // A null model or a missing client signature gives the narrower col-md-9 column. Only
            // an already signed model gets full width.
            _viewerCssClass = _model?.ClientSignature is null ? "col-md-9" : "col-md-12";

            // DateSigned records the time the preview opened, not the time the signature is saved.
            _signatureModel = new SowSignatureEditModel
            {
                SowId = sowId,
                DateSigned = DateTime.Now,
                IpAddress = await GetIpAddress()
            };

            // Create the Pdf byte[]
            var pdfResponse = await CustomerSowService.CreateSowByteArray(sowId);
            if (pdfResponse.StatusCode == System.Net.HttpStatusCode.OK)
            {
                // The body is a JSON-encoded byte array, which System.Text.Json writes as a base64
                // string, and it is turned back into raw bytes for the viewer.
                byte[]? byteArray = await pdfResponse.Content.ReadFromJsonAsync<byte[]>();
                FileData = byteArray;

                // Rebind makes the viewer reload from the newly assigned FileData.
                _pdfViewer.Rebind();
            }
            else
            {
                // The error body is read as plain text and appended to the fixed prefix. An empty
                // body leaves just the prefix.
                string errorMessage = await pdfResponse.Content.ReadAsStringAsync();
                MessengerService.AddError("Error loading PDF. " + errorMessage);
            }
            _pdfLoaderVisible = false;
            StateHasChanged();

            // This is set even when the PDF request failed, after a first render that hides the
            // loader.
            _showSignature = true;
            StateHasChanged();
        }

        #endregion Category 2: Generate and Preview

        #region Category 3: Client Signature

        [Inject]
        public IJSRuntime jsRuntime { get; set; } = null!;

        public async Task<string> GetIpAddress()
        {
            try
            {
                // Calls a global getIpAddress script function. Any failure yields an empty string,
                // so the preview still proceeds.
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

            var response = await CustomerSowService.AddSowSignature(_signatureModel);
            // Only status 200 counts as success. Any other code, including other 2xx codes,
            // reports a failure and keeps the panel open.
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                MessengerService.AddInformation("Signature saved successfully");
                await _pdfOffcanvas.HideAsync();
                // The panel is hidden before the parent is notified.
                await OnSigned.InvokeAsync();
            }
            else
            {
                MessengerService.AddError("Signature save failed");
            }
        }

        private async Task OnPdfDownload(PdfViewerDownloadEventArgs args)
        {
            // For SowNumber 42, the name is "SOW-42-" followed by today's date as eight digits in
            // yyyyMMdd form.
            args.FileName = $"SOW-{_model.SowNumber}-{DateTime.Now:yyyyMMdd}";
        }
        #endregion Category 3: Client Signature

        /// <summary>
        /// Full width until PreviewPdf checks for an existing signature.
        /// </summary>
        private string _viewerCssClass = "col-md-12";

        #region IDisposable

        public void Dispose()
        {
            _pdfViewer.Dispose();
        }

        #endregion
    }
}
