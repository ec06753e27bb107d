/*
 * Shows a client's Google Drive files in a Telerik grid inside an off-canvas panel and creates new
 * Google documents in that client's folder. Show stores the client and folder ids, opens the panel
 * and prepares the create model. The grid's read handler loads rows through GoogleService and
 * clears the loading flag. Create checks Google authorization first: it opens a consent tab once,
 * then retries every five seconds until it is authorized, gets an error or the panel is disposed.
 * It then creates the document and rebinds the grid.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Google;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.Google;
using Telerik.Blazor.Components;

namespace QuareVex.Client.Pages.Clients;

public partial class ClientGoogleDriveFilesOffCanvas : ComponentBase, IDisposable
{
    [Inject] private IJSRuntime JSRuntime { get; set; }
    [Inject] private GoogleService GoogleService { get; set; }
    [Inject] private StateContainer StateContainer { get; set; }
    [Inject] private IAuthorizationService AuthService { get; set; }
    [Inject] private IHxMessengerService MessengerService { get; set; }

    private HxOffcanvas? _offCanvas;
    private TelerikGrid<GoogleFileGridViewModel>? _grid;
    private string _loadingText = "Loading...";
    private bool _isLoading = false;
    /// <summary>
    /// Keeps repeated Create calls in one retry chain from opening extra consent tabs; it is
    /// cleared on an authorization error or once authorized.
    /// </summary>
    private bool _consentTabOpened = false;
    /// <summary>
    /// Set by Dispose and checked after each retry delay, so polling stops once the component is
    /// gone.
    /// </summary>
    private bool _disposed = false;
    private string _clientId;
    private GoogleDocCreateModel _createModel;
    /// <summary>
    /// Name and Google MIME type pairs for the three Google Workspace document kinds.
    /// </summary>
    private List<DocType> _docTypes = new List<DocType>
    {
        new DocType
        {
            Name = "Google Doc",
            MimeType = "application/vnd.google-apps.document"
        },
        new DocType
        {
            Name = "Google Sheet",
            MimeType = "application/vnd.google-apps.spreadsheet"
        },
        new DocType
        {
            Name = "Google Slides",
            MimeType = "application/vnd.google-apps.presentation"
        }
    };
    private string _googleFolderId;

    public async Task Show(string clientId, string googleFolderId)
    {
        _clientId = clientId;
        _googleFolderId = googleFolderId;
        await _offCanvas.ShowAsync();
        // The model is rebuilt on every Show so a new document targets the current client and
        // folder.
        _createModel = new GoogleDocCreateModel
        {
            FolderId = _googleFolderId,
            ClientId = _clientId
        };
        // Stays true until the grid's first read finishes in ReadItems.
        _isLoading = true;
    }
    
    private async Task ReadItems(GridReadEventArgs args)
    {
        _loadingText = "Loading...";
    
        var filter = new GoogleFileGridFilterModel
        {
            ClientId = _clientId,
            DataSourceRequest = args.Request
        };
        
        (await GoogleService.GetClientGoogleDocGridViewModels(filter)).ToTelerikDataClientResult(args);
        _isLoading = false;
    }

    private async Task Create()
    {
        _loadingText = "Creating Document...";
        _isLoading = true;
        var authResponse = await GoogleService.Authorize();
        // On an authorization error the method clears the loader, shows an error and returns.
        if (authResponse.Error != null)
        {
            _consentTabOpened = false;
            _isLoading = false;
            MessengerService.AddError("Google Drive authorization failed.");
            return;
        }

        if (!authResponse.IsAuthorized && authResponse.RedirectUri != null)
        {
            if (!_consentTabOpened)
            {
                NavigateInNewTab(authResponse.RedirectUri);
                _consentTabOpened = true;
            }
            _isLoading = true;
            // Waits 5 seconds without blocking the thread, which is meant to give the user time to sign in on
            // the new tab before the retry. Create then calls itself again, so it keeps retrying
            // until the provider reports authorized or returns an error, or the panel is disposed.
            await Task.Delay(5000);
            if (_disposed) return;
            await Create();
            return;
        }
        // Cleared here so that a later authorization prompt opens a fresh consent tab.
        _consentTabOpened = false;
        
        var response = await GoogleService.CreateGoogleDoc(_createModel);
        _isLoading = false;

        // The model is reset and the grid reloaded only on OK; any other status leaves the entered
        // values in place.
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            _createModel = new GoogleDocCreateModel
            {
                FolderId = _googleFolderId,
                ClientId = _clientId
            };
            _grid?.Rebind();
        }
    }

    /// <summary>
    /// This is async void, so Create does not wait for the tab to open; "open" calls window.open
    /// with a _blank target.
    /// </summary>
    private async void NavigateInNewTab(string url)
    {
        await JSRuntime.InvokeVoidAsync("open", url, "_blank");
    }

    public void Dispose()
    {
        _disposed = true;
    }

    public class DocType
    {
        public string Name { get; set; }
        public string MimeType { get; set; }
    }
}
