/*
 * Lets a customer upload files in a side panel and then register them against a project. ShowAsync
 * clears the pending state and opens the panel. Each successful upload's JSON response becomes a
 * ProjectFile, which is held in _addedProjectFiles and indexed by the upload's file id in
 * _uploadedFileIds so that a later remove can undo it. Save sends each pending file through
 * CustomerProjectService.CreateProjectFile, then closes the panel and raises OffcanvasClosed. The
 * upload callbacks also set the _isUploading flag, and the Save button stays disabled while it is
 * set.
 */
using System.Text.Json;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using QuareVex.Client.Services.Api.Customer;
using QuareVex.Client.Services.Api.Utilities;
using QuareVex.Shared.Entities;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace QuareVex.Client.Pages.Customer.Projects;

/// <summary>
/// The nested attribute at the bottom picks interactive WebAssembly with prerendering turned off,
/// so the component runs only in the browser.
/// </summary>
[ProjectFileUploadOffcanvas.NonPrerenderedWebAssemblyRenderMode]
public class ProjectFileUploadOffcanvas : ComponentBase
{
    [Inject] private CustomerProjectService CustomerProjectService { get; set; } = null!;
    [Inject] private CustomerTicketService CustomerTicketService { get; set; } = null!;
    [Inject] private UtilitiesService UtilitiesService { get; set; } = null!;
    [Inject] private IHxMessengerService MessengerService { get; set; } = null!;
    [Inject] private StateContainer StateContainer { get; set; } = null!;
    [Inject] private IAuthorizationService AuthService { get; set; } = null!;
    /// <summary>
    /// Set by the reference capture in BuildRenderTree and null until the first render, so calling
    /// ShowAsync before then throws a NullReferenceException.
    /// </summary>
    private HxOffcanvas _uploadOffcanvas = null!;
    /// <summary>
    /// Holds files that have been uploaded but not yet created as project files; SaveProjectFiles
    /// removes each entry once its create call succeeds.
    /// </summary>
    private readonly List<ProjectFile> _addedProjectFiles = [];
    /// <summary>
    /// Maps the upload control's file id to the ProjectFile built from its response, so a Remove
    /// event can find and drop that same entry from _addedProjectFiles.
    /// </summary>
    private readonly Dictionary<string, ProjectFile> _uploadedFileIds = new();
    /// <summary>
    /// Each entry renders as its own line in the invalid-feedback block, and ShowAsync empties the
    /// list.
    /// </summary>
    private readonly List<string> _additionalErrors = [];
    private bool _saving;

    /// <summary>
    /// Copied onto each ProjectFile just before it is created, so the value at save time decides
    /// which project the files join.
    /// </summary>
    [Parameter] public string? ProjectId { get; set; }
    /// <summary>
    /// Raised only after a fully successful save, because the Cancel button hides the panel without
    /// raising it.
    /// </summary>
    [Parameter] public EventCallback OffcanvasClosed { get; set; }

    protected override async Task OnInitializedAsync()
    {
    }

    /// <summary>
    /// Creates the pending files one at a time and stops at the first failure. For example, with
    /// three files where the second fails, the first is created and removed, and a retry creates
    /// only the other two.
    /// </summary>
    private async Task SaveProjectFiles()
    {
        _saving = true;
        // Enumerates a copy because the loop removes items from the list, and changing a List
        // while enumerating it throws InvalidOperationException.
        foreach (var projectFile in _addedProjectFiles.ToList())
        {
            projectFile.ProjectId = ProjectId;
            if (!(await CustomerProjectService.CreateProjectFile(projectFile)).IsSuccessStatusCode)
            {
                // The panel stays open with the files not yet created, for another try.
                MessengerService.AddError("An error has occurred. Please try again.");
                return;
            }
            // Removing the file only after it has been created means a retry never creates it
            // twice.
            _addedProjectFiles.Remove(projectFile);
        }

        _saving = false;
        // The panel is hidden before the parent is notified through OffcanvasClosed.
        await _uploadOffcanvas.HideAsync();
        await OffcanvasClosed.InvokeAsync();
        // The message is shown only if every CreateProjectFile call above succeeded.
        MessengerService.AddInformation("File(s) added successfully");
    }

    public async Task ShowAsync(string? ticketId = null)
    {
        // Opening starts a new set of files, so files saved (or cancelled) earlier are not created
        // again.
        _additionalErrors.Clear();
        _addedProjectFiles.Clear();
        // Depends on _uploadOffcanvas having been captured by an earlier render.
        await _uploadOffcanvas.ShowAsync();
    }

    private int _fileUploadProgressValue;
    private bool _isUploading;
    private TelerikUpload _upload = null!;

    /// <summary>
    /// Opens the browser's file picker through the captured TelerikUpload, which exists only after
    /// the panel body has rendered.
    /// </summary>
    public async Task OpenFileUpload()
    {
        await _upload.OpenFileSelectAsync();
    }

    /// <summary>
    /// Handles successful upload and remove requests. An upload adds a pending ProjectFile, a
    /// remove takes one away, and both reset the progress state.
    /// </summary>
    public async void UploadOnSuccess(UploadSuccessEventArgs e)
    {
        if (e.Operation == UploadOperationType.Upload)
        {
            // Case-insensitive matching lets the server's property casing differ from
            // UploadedFile's, and invalid JSON makes Deserialize throw a JsonException.
            var uploadedFile = JsonSerializer.Deserialize<UploadedFile>(e.Request.ResponseText, new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            });
            // A JSON null response deserializes to null, which adds nothing and records no id
            // mapping.
            if (uploadedFile != null)
            {
                var projectFile = new ProjectFile
                {
                    FileName = uploadedFile.FileName,
                    ContentType = uploadedFile.ContentType,
                    FileSizeInBytes = uploadedFile.FileSizeInBytes,
                    OriginalFileName = uploadedFile.OriginalFileName,
                    OriginalFolderName = uploadedFile.OriginalFolderName,
                    Url = uploadedFile.Url,
                    AzureFileId = uploadedFile.Id
                };
                _addedProjectFiles.Add(projectFile);
                // Every id in e.Files points to the same ProjectFile, so whichever id a later
                // remove reports, the same entry is dropped.
                foreach (var file in e.Files)
                    _uploadedFileIds[file.Id] = projectFile;
            }
        }
        else if (e.Operation == UploadOperationType.Remove)
        {
            // Ids that were never recorded, such as uploads whose response was null, make Remove
            // return false and are skipped.
            foreach (var file in e.Files)
                if (_uploadedFileIds.Remove(file.Id, out var removedFile))
                    _addedProjectFiles.Remove(removedFile);
        }

        // Both operations end here, which clears _isUploading and so re-enables the Save button.
        _fileUploadProgressValue = 0;
        _isUploading = false;
    }

    private async Task UploadOnSelect(UploadSelectEventArgs e)
    {
    }

    /// <summary>
    /// Runs before each upload request. It adds an Authorization header and sets _isUploading so
    /// that Save is disabled until success or error clears it.
    /// </summary>
    public async Task UploadOnUpload(UploadEventArgs e)
    {
        string? theToken = null;
        e.RequestHeaders.Add("Authorization", "Bearer " + theToken);
        _isUploading = true;
    }

    public async Task UploadOnProgress(UploadProgressEventArgs e)
    {
        // Stores the progress the control reports for the current request.
        _fileUploadProgressValue = e.Progress;
    }

    /// <summary>
    /// A failed request adds nothing to the pending lists and only resets the upload state, so Save
    /// becomes available again.
    /// </summary>
    public async Task UploadOnError(UploadErrorEventArgs e)
    {
        _fileUploadProgressValue = 0;
        _isUploading = false;
    }

    /// <summary>
    /// Wraps the panel in TelerikLayout. The static backdrop and the hidden close button mean
    /// clicking outside the panel does not close it, which leaves the footer buttons as the way
    /// out.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<global::QuareVex.Client.Layouts.TelerikLayout>(0);
        __builder.AddAttribute(1, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxOffcanvas>(2);
            __builder2.AddComponentParameter(3, "Size", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::Havit.Blazor.Components.Web.Bootstrap.OffcanvasSize>>(global::Havit.Blazor.Components.Web.Bootstrap.OffcanvasSize.Large));
            __builder2.AddComponentParameter(4, "Backdrop", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::Havit.Blazor.Components.Web.Bootstrap.OffcanvasBackdrop>>(global::Havit.Blazor.Components.Web.Bootstrap.OffcanvasBackdrop.Static));
            __builder2.AddComponentParameter(5, "ShowCloseButton", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<bool>>(false));
            __builder2.AddAttribute(6, "HeaderTemplate", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                __builder3.AddMarkupContent(7, "<h5 class=\"mb-0\">Add Project Files</h5>");
            }
            ));
            __builder2.AddAttribute(8, "BodyTemplate", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                __builder3.OpenElement(9, "div");
                // Bootstrap shows .invalid-feedback only when it follows an .is-invalid sibling,
                // so this empty element makes the error list below visible.
                __builder3.AddMarkupContent(10, "<div class=\"is-invalid\"></div>\r\n                ");
                __builder3.OpenElement(11, "div");
                __builder3.AddAttribute(12, "class", "invalid-feedback");
                foreach (string error in _additionalErrors)
                {
                    __builder3.OpenElement(13, "div");
                    __builder3.AddContent(14, error);
                    __builder3.CloseElement();
                }

                __builder3.CloseElement();
                __builder3.CloseElement();
                __builder3.AddMarkupContent(15, "\r\n            ");
                __builder3.OpenElement(16, "div");
                __builder3.AddAttribute(17, "class", "row gy-2");
                __builder3.OpenElement(18, "div");
                __builder3.AddAttribute(19, "class", "col-md-12");
                __builder3.AddMarkupContent(20, "<label class=\"text-muted small mb-1\">Add files to project</label>\r\n                    ");
                __builder3.OpenComponent<global::Telerik.Blazor.Components.TelerikUpload>(21);
                // Uploads post the file in the "file" form field to SaveUrl, and removals post
                // "fileToRemove" to RemoveUrl, whose success lands in UploadOnSuccess as a Remove
                // operation.
                __builder3.AddComponentParameter(22, "SaveUrl", "/api/file/UploadSecureFile");
                __builder3.AddComponentParameter(23, "RemoveUrl", "/api/Offers/RemoveUpc");
                __builder3.AddComponentParameter(24, "SaveField", "file");
                __builder3.AddComponentParameter(25, "RemoveField", "fileToRemove");
                // 1,024,000,000 bytes is about 976.6 MiB (1,024,000,000 / 1,048,576), and the
                // control does not accept larger files.
                __builder3.AddComponentParameter(26, "MaxFileSize", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<long>>(1024000000L));
                // Each selection takes one file, so each success event normally carries a single
                // file id.
                __builder3.AddComponentParameter(27, "Multiple", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
                __builder3.AddComponentParameter(28, "OnSuccess", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Telerik.Blazor.Components.UploadSuccessEventArgs>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Telerik.Blazor.Components.UploadSuccessEventArgs>(this, UploadOnSuccess)));
                __builder3.AddComponentParameter(29, "OnSelect", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Telerik.Blazor.Components.UploadSelectEventArgs>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Telerik.Blazor.Components.UploadSelectEventArgs>(this, UploadOnSelect)));
                __builder3.AddComponentParameter(30, "OnProgress", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Telerik.Blazor.Components.UploadProgressEventArgs>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Telerik.Blazor.Components.UploadProgressEventArgs>(this, UploadOnProgress)));
                __builder3.AddComponentParameter(31, "OnUpload", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Telerik.Blazor.Components.UploadEventArgs>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Telerik.Blazor.Components.UploadEventArgs>(this, UploadOnUpload)));
                __builder3.AddComponentParameter(32, "OnError", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Telerik.Blazor.Components.UploadErrorEventArgs>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Telerik.Blazor.Components.UploadErrorEventArgs>(this, UploadOnError)));
                // Gives OpenFileUpload the component instance it needs.
                __builder3.AddComponentReferenceCapture(33, (__value) => {
                    _upload = (global::Telerik.Blazor.Components.TelerikUpload)__value;
                }
                );
                __builder3.CloseComponent();
                __builder3.CloseElement();
                __builder3.CloseElement();
            }
            ));
            __builder2.AddAttribute(34, "FooterTemplate", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                __builder3.OpenElement(35, "div");
                __builder3.AddAttribute(36, "class", "w-100");
                __builder3.AddMarkupContent(37, "<div style=\"float: left;\"></div>\r\n                ");
                __builder3.OpenElement(38, "div");
                __builder3.AddAttribute(39, "style", "float: right;");
                __builder3.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxButton>(40);
                // Cancel only hides the panel, and any files still pending are discarded by the
                // next ShowAsync.
                __builder3.AddComponentParameter(41, "onclick", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, async () =>
                {
                    await _uploadOffcanvas.HideAsync();
                }
                ));
                __builder3.AddComponentParameter(42, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::Havit.Blazor.Components.Web.Bootstrap.ThemeColor>>(global::Havit.Blazor.Components.Web.Bootstrap.ThemeColor.Secondary));
                __builder3.AddAttribute(43, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                    __builder4.AddContent(44, "Cancel");
                }
                ));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(45, "\r\n                    ");
                __builder3.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxButton>(46);
                // Saving runs SaveProjectFiles, and Enabled follows _isUploading so that files
                // cannot be saved while a request is still in flight.
                __builder3.AddComponentParameter(47, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, SaveProjectFiles)));
                __builder3.AddComponentParameter(48, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::Havit.Blazor.Components.Web.Bootstrap.ThemeColor>>(global::Havit.Blazor.Components.Web.Bootstrap.ThemeColor.Primary));
                __builder3.AddComponentParameter(49, "Enabled", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<bool>>(!_isUploading));
                __builder3.AddAttribute(50, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                    __builder4.AddContent(51, "Save");
                }
                ));
                __builder3.CloseComponent();
                __builder3.CloseElement();
                __builder3.CloseElement();
            }
            ));
            // Supplies the _uploadOffcanvas reference that ShowAsync, SaveProjectFiles and Cancel
            // use.
            __builder2.AddComponentReferenceCapture(52, (__value) => {
                _uploadOffcanvas = (global::Havit.Blazor.Components.Web.Bootstrap.HxOffcanvas)__value;
            }
            );
            __builder2.CloseComponent();
        }
        ));
        __builder.CloseComponent();
    }

    private sealed class NonPrerenderedWebAssemblyRenderModeAttribute : RenderModeAttribute
    {
        /// <summary>
        /// Passing false turns prerendering off for the interactive WebAssembly mode used by this
        /// component.
        /// </summary>
        public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(false);
    }
}
