/*
 * A Blazor page that lists Google team drives in a tree and creates a Google Doc, Sheet or Slides
 * file in whichever drive or folder the user clicks. Users who fail the "Company User" policy are
 * redirected to "/". On startup the page loads the top-level drives and prepares a create model.
 * Expanding a node fetches that node's children and swaps them into its SubItems. Clicking a node
 * stores its Id, and that reveals the create form; a successful create reloads the drive list. The
 * render tree is built by hand, so each call site keeps its own fixed sequence number for Blazor's
 * diffing.
 */
using System.Linq.Expressions;
using QuareVex.Client.Services.Api.Google;
using QuareVex.Client.Layouts;
using QuareVex.Client.Components.Generic;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using QuareVex.Shared.Models.Google;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;

namespace QuareVex.Client.Pages.Google;

[Layout(typeof(MainLayout))]
[Route("/google/teamdrives")]
[TeamDrives.WebAssemblyRenderModeAttribute]
public class TeamDrives : ComponentBase
{
    [Inject] private GoogleService GoogleService { get; set; }
    [Inject] private StateContainer StateContainer { get; set; }
    [Inject] private IAuthorizationService AuthService { get; set; }

    /// <summary>
    /// Filled by the reference capture in BuildCardBody after the tree renders, not by injection.
    /// </summary>
    public TelerikTreeView _tree { get; set; }
    /// <summary>
    /// Stays null until GetTeamDrives returns, and BuildCardBody leaves the tree out while it is
    /// null.
    /// </summary>
    public List<GoogleDriveItemViewmodel> _drivesViewModels { get; set; }

    /// <summary>
    /// Stays null until the first tree click, and BuildCardBody hides the create form while it is
    /// null; it holds either a drive Id or a folder Id.
    /// </summary>
    public string _selectedFolderId { get; set; }

    /// <summary>
    /// These are the choices in the Type dropdown: the Name is displayed, and the MimeType becomes
    /// _createModel.MimeType.
    /// </summary>
    private List<DocType> _docTypes = new List<DocType>()
    {
        new DocType(){Name = "Google Doc", MimeType = "application/vnd.google-apps.document"},
        new DocType(){Name = "Google Sheet", MimeType = "application/vnd.google-apps.spreadsheet"},
        new DocType(){Name = "Google Slides", MimeType="application/vnd.google-apps.presentation" },
    };

    /// <summary>
    /// The drives are fetched before _createModel is assigned, and the form that reads _createModel
    /// only appears after a tree click, so the model exists by the time the form uses it.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        base.OnInitializedAsync();

        await GetTeamDrives();
        // The name starts as the current local date in eight digits followed by " - ", for the
        // user to complete in the Filename box.
        _createModel = new()
        {
            Name = (DateTime.Now.ToString("yyyyMMdd - "))??"",
        };
    }

    /// <summary>
    /// Replaces the whole list with a fresh one; Blazor re-renders after the calling handler
    /// finishes.
    /// </summary>
    private async Task GetTeamDrives()
    {
        _drivesViewModels = await GoogleService.GetTeamDrives();
    }

    /// <summary>
    /// Any clicked item that is a GoogleDriveItemViewmodel, whether drive or folder, becomes the
    /// target; a later click overwrites the earlier one.
    /// </summary>
    private async Task OnSelect(TreeViewItemClickEventArgs args)
    {
        if (args.Item is GoogleDriveItemViewmodel item)
        {
            _selectedFolderId = item.Id;
        }

    }

    /// <summary>
    /// A single instance is kept for the page's lifetime; the form bindings write Name and MimeType
    /// into it directly.
    /// </summary>
    private GoogleDocCreateModel _createModel;
    /// <summary>
    /// FolderId is copied in at send time, so the most recent selection wins. On a non-success
    /// status nothing changes, and the model keeps its values so the user can try again.
    /// </summary>
    private async Task OnCreate()
    {
        _createModel.FolderId = _selectedFolderId;
        var result = await GoogleService.CreateGoogleDoc(_createModel);
        if (result.IsSuccessStatusCode)
        {
            await GetTeamDrives();
        }
    }

    /// <summary>
    /// Collapsing does nothing. Each expand fetches the children again, so the tree picks up any
    /// changes made since the last expand.
    /// </summary>
    private async Task OnExpand(TreeViewExpandEventArgs args)
    {
        if (args.Expanded)
        {
            var item = args.Item as GoogleDriveItemViewmodel;
            if (item != null)
            {
                // Drives and folders use different service calls, so the IsDrive flag decides
                // which endpoint lists the children.
                if (item.IsDrive)
                {
                    var subFolders = await GoogleService.GetTeamDriveFolders(item.Id);
                    if (subFolders != null)
                    {
                        // Children replace the existing list, so expanding the same node again
                        // shows each folder once; if SubItems is null nothing is added and the
                        // node stays empty.
                        item.SubItems?.Clear();
                        item.SubItems?.AddRange(subFolders);
                    }
                }
                else
                {
                    var subFolders = await GoogleService.GetTeamFolderSubFolders(item.Id);
                    if (subFolders != null)
                    {
                        item.SubItems?.Clear();
                        item.SubItems?.AddRange(subFolders);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The TelerikLayout wraps an AuthorizeView whose Authorized and NotAuthorized templates are
    /// set as attributes.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikLayout>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(layoutBuilder =>
        {
            layoutBuilder.OpenComponent<AuthorizeView>(2);
            layoutBuilder.AddComponentParameter(3, "Policy", "Company User");
            // The authentication state is ignored here; authorized users always get the same
            // content built by BuildAuthorizedContent.
            layoutBuilder.AddAttribute(4, "Authorized", (RenderFragment<AuthenticationState>)(authContext => BuildAuthorizedContent));
            layoutBuilder.AddAttribute(5, "NotAuthorized", (RenderFragment<AuthenticationState>)(authContext => redirectBuilder =>
            {
                // RedirectTo receives "/" as its Url.
                redirectBuilder.OpenComponent<RedirectTo>(6);
                redirectBuilder.AddComponentParameter(7, "Url", "/");
                redirectBuilder.CloseComponent();
            }));
            layoutBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildAuthorizedContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "col-md");
        builder.OpenComponent<HxCard>(4);
        builder.AddComponentParameter(5, "CssClass", "");
        // The card header is fixed text; the body is passed as a method group so that it renders
        // from the page's current state.
        builder.AddAttribute(6, "HeaderTemplate", (RenderFragment)(headerBuilder =>
        {
            headerBuilder.AddContent(7, "Google Team Drives");
        }));
        builder.AddAttribute(8, "BodyTemplate", (RenderFragment)BuildCardBody);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }

    private void BuildCardBody(RenderTreeBuilder builder)
    {
        if (_selectedFolderId != null)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-md-6");
            builder.OpenComponent<HxInputText>(4);
            builder.AddComponentParameter(5, "Label", "Filename");
            builder.AddComponentParameter(6, "LabelCssClass", "small text-muted");
            // Value, ValueChanged and ValueExpression together act as a two-way binding:
            // ValueChanged writes edits back into the model, and ValueExpression identifies the
            // bound field.
            builder.AddComponentParameter(7, "Value", _createModel.Name);
            builder.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _createModel.Name = value));
            builder.AddComponentParameter(9, "ValueExpression", (Expression<Func<string>>)(() => _createModel.Name));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "col-md-3");
            builder.OpenComponent<HxSelect<string, DocType>>(12);
            builder.AddComponentParameter(13, "Label", "Type");
            builder.AddComponentParameter(14, "Data", (IEnumerable<DocType>)_docTypes);
            builder.AddComponentParameter(15, "TextSelector", (Func<DocType, string>)(p => p.Name));
            builder.AddComponentParameter(16, "ValueSelector", (Func<DocType, string>)(p => p.MimeType));
            // The select allows null and shows "select" until the user picks something, so
            // MimeType stays null until a choice is made.
            builder.AddComponentParameter(17, "Nullable", (bool?)true);
            builder.AddComponentParameter(18, "NullText", "select");
            builder.AddComponentParameter(19, "NullDataText", "Loading...");
            builder.AddComponentParameter(20, "LabelCssClass", "small text-muted");
            builder.AddComponentParameter(21, "Value", _createModel.MimeType);
            builder.AddComponentParameter(22, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _createModel.MimeType = value));
            builder.AddComponentParameter(23, "ValueExpression", (Expression<Func<string>>)(() => _createModel.MimeType));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "col-md-3");
            builder.OpenComponent<HxButton>(26);
            builder.AddComponentParameter(27, "Text", "Create");
            builder.AddComponentParameter(28, "Color", (ThemeColor?)ThemeColor.Primary);
            // An EventCallback created with this re-renders the page once OnCreate finishes.
            builder.AddComponentParameter(29, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCreate));
            builder.AddComponentParameter(30, "style", "margin-top: 30px;");
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }

        builder.OpenElement(31, "div");
        builder.AddAttribute(32, "class", "row");
        builder.OpenElement(33, "div");
        builder.AddAttribute(34, "class", "col-md");
        if (_drivesViewModels != null)
        {
            builder.OpenComponent<TelerikTreeView>(35);
            // The tree starts with only the drive list; deeper levels appear as OnExpand fills
            // SubItems.
            builder.AddComponentParameter(36, "Data", (IEnumerable<object>)_drivesViewModels);
            builder.AddComponentParameter(37, "OnExpand", EventCallback.Factory.Create<TreeViewExpandEventArgs>(this, OnExpand));
            builder.AddComponentParameter(38, "OnItemClick", EventCallback.Factory.Create<TreeViewItemClickEventArgs>(this, OnSelect));
            builder.AddAttribute(39, "TreeViewBindings", (RenderFragment)BuildTreeBindings);
            // Runs on every render, and each time it re-points _tree at the live component
            // instance.
            builder.AddComponentReferenceCapture(40, value => _tree = (TelerikTreeView)value);
            builder.CloseComponent();
        }
        builder.CloseElement();
        builder.CloseElement();
    }

    private void BuildTreeBindings(RenderTreeBuilder builder)
    {
        // The first binding has no Level; it maps node text to Name and children to SubItems.
        builder.OpenComponent<TreeViewBinding>(0);
        builder.AddComponentParameter(1, "TextField", "Name");
        builder.AddComponentParameter(2, "ItemsField", "SubItems");
        builder.CloseComponent();

        // Adds one binding for each of levels 1 through 10, all with the same mapping. Reusing
        // sequence numbers 3 to 6 on each pass follows the usual Blazor pattern for loops.
        for (int level = 1; level <= 10; level++)
        {
            builder.OpenComponent<TreeViewBinding>(3);
            builder.AddComponentParameter(4, "Level", (int?)level);
            builder.AddComponentParameter(5, "TextField", "Name");
            builder.AddComponentParameter(6, "ItemsField", "SubItems");
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Defines one option in the document-type dropdown.
    /// </summary>
    public class DocType
    {
        public string Name { get; set; }
        public string MimeType { get; set; }
    }

    /// <summary>
    /// Applied to the page in the TeamDrives.WebAssemblyRenderModeAttribute form above.
    /// </summary>
    private sealed class WebAssemblyRenderModeAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(false);
    }
}
