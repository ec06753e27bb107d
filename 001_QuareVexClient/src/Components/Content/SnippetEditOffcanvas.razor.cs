/*
 * Renders, in code rather than markup, an offcanvas panel for choosing, editing, saving and
 * deleting content snippets. A parent opens it through AddEditAsync, which clears the edit model,
 * shows the panel and then loads the type list, the snippet list and the edit model from
 * ContentService. While the model is null the body shows a loader. Changing either dropdown
 * reloads the snippet list or swaps the model. The footer's Save button submits the form by its
 * id, which runs Save, and the editor toolbar's "Send to form" button passes the editor's current
 * HTML to the parent through SnippetCopied.
 */
using Havit.Blazor.Components.Web;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using QuareVex.Client.Components.Generic;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services;
using QuareVex.Client.Services.Api.Content;
using QuareVex.Shared.Models.Content;
using QuareVex.Shared.Models.Generic;
using System.Linq.Expressions;
using System.Net;
using Havit.Blazor.Components.Web.Bootstrap;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.Blazor.Components.Editor;
using Microsoft.AspNetCore.Authorization;

namespace QuareVex.Client.Components.Content;

/// <summary>
/// Makes the component run interactively in WebAssembly with prerendering turned off, using the
/// nested attribute class at the end of this class.
/// </summary>
[SnippetEditOffcanvas.WebAssemblyRenderModeAttribute]
public class SnippetEditOffcanvas : ComponentBase
{
    /// <summary>
    /// Policy checked by the AuthorizeView wrappers around the Delete and Save buttons. A signed-in
    /// user without it can still browse and edit the fields but sees neither button.
    /// </summary>
    private const string EditSnippetsPolicy = "Permissions.Content.EditSnippets";

    [Inject] private ClipboardService ClipboardService { get; set; }
    [Inject] private IHxMessageBoxService MessageBoxService { get; set; }
    [Inject] private IHxMessengerService MessengerService { get; set; }
    [Inject] private ContentService ContentService { get; set; }
    [Inject] private StateContainer StateContainer { get; set; }
    [Inject] private IAuthorizationService AuthService { get; set; }

    [Parameter] public EventCallback SnippetSaved { get; set; }
    [Parameter] public EventCallback SnippetDeleted { get; set; }
    [Parameter] public EventCallback<string> SnippetCopied { get; set; }

    /// <summary>
    /// Built once in OnInitialized and passed unchanged to the editor's Tools parameter on every
    /// render.
    /// </summary>
    public List<IEditorTool> _editorTools { get; set; }

    private string _title = "Manage Snippets";
    /// <summary>
    /// Null means data is still loading. RenderBody then shows a loader instead of the form, and
    /// Save and Delete return early. The dropdown handlers dereference it without a check, which
    /// holds only because they are rendered inside the form and the form needs a non-null model.
    /// </summary>
    private SnippetEditModel _editModel;

    /// <summary>
    /// Set by the reference capture in RenderOffcanvas, so it stays null until the first render.
    /// AddEditAsync therefore needs the component to have rendered before it is called.
    /// </summary>
    private HxOffcanvas _offcanvas;
    private List<DropdownItem> _snippetTypes;
    private List<DropdownItem> _snippets;
    /// <summary>
    /// Set by the reference capture in RenderDetails. SendToForm reads its Value when the toolbar
    /// button is clicked.
    /// </summary>
    private TelerikEditor _editor;

    protected override void OnInitialized()
    {
        BuildEditorMenu();
    }

    public async Task AddEditAsync(string snippetId = null, string snippetTypeId = null)
    {
        // Clearing the model first makes the panel open on the loader rather than on the
        // previously edited snippet.
        _editModel = null;
        await _offcanvas.ShowAsync();

        await LoadDataAsync(snippetId, snippetTypeId);
    }

    /// <summary>
    /// Loads the types, then the snippets for the given type, then the model. A missing snippetId,
    /// or a lookup that returns null, falls back to a blank model with the type preset. For
    /// example, (null, "t1") yields a model with ContentSnippetTypeId "t1" and a null Id, so Save
    /// will create a new snippet.
    /// </summary>
    protected async Task LoadDataAsync(string snippetId = null, string snippetTypeId = null)
    {
        await LoadSnippetTypes();
        await LoadSnippets(snippetTypeId);

        _editModel = snippetId != null ? await ContentService.GetSnippetEditModel(snippetId) ?? new SnippetEditModel { ContentSnippetTypeId = snippetTypeId } : new SnippetEditModel { ContentSnippetTypeId = snippetTypeId };
        // Called when AddEditAsync is invoked from a parent rather than from this component's own
        // event handler, so the re-render is requested explicitly.
        StateHasChanged();
    }

    private async Task LoadSnippetTypes()
    {
        _snippetTypes = await ContentService.GetSnippetTypeSelectors();
    }

    /// <summary>
    /// A null result from the service becomes an empty list, so the sentinel entry with value "new"
    /// is always appended last. OnSnippetChanged recognises that value.
    /// </summary>
    private async Task LoadSnippets(string? snippetTypeId = null)
    {
        var snippets = await ContentService.GetSnippetSelectors(snippetTypeId);
        _snippets = snippets ?? new List<DropdownItem>();
        _snippets?.Add(new DropdownItem
        {
            Name = "Create new snippet...",
            Value = "new"
        });
    }

    /// <summary>
    /// Reached only through the form's OnValidSubmit, so data-annotation validation has already
    /// passed. A null Id means create and anything else means update. Only a 200 OK status counts
    /// as success, and any other status, including other 2xx codes, shows the error message.
    /// </summary>
    private async Task Save()
    {
        if (_editModel == null)
            return;

        HttpResponseMessage response;
        if (_editModel.Id == null)
        {
            response = await ContentService.CreateSnippet(_editModel);
        }
        else
        {
            response = await ContentService.UpdateSnippet(_editModel);
        }

        if (response.StatusCode == HttpStatusCode.OK)
        {
            // The parent is notified before the confirmation toast is added.
            await SnippetSaved.InvokeAsync();
            MessengerService.AddInformation("Successfully saved snippet");
        }
        else
        {
            MessengerService.AddError("Error saving snippet");
        }
    }

    /// <summary>
    /// The footer renders the Delete button only when the model has a non-blank Id, so the Id sent
    /// here is set in that path. A declined confirmation leaves everything unchanged.
    /// </summary>
    private async Task Delete()
    {
        if (_editModel == null)
            return;

        var confirm = await MessageBoxService.ConfirmAsync("Are you sure you want to delete this snippet?", "Delete Snippet");

        if (!confirm)
            return;

        var response = await ContentService.DeleteSnippet(_editModel.Id);

        if (response.StatusCode == HttpStatusCode.OK)
        {
            MessengerService.AddInformation("Successfully deleted snippet");
            // Reloads with the deleted snippet's type, so the list stays filtered the same way and
            // the form resets to a blank snippet of that type.
            await LoadDataAsync(null, _editModel.ContentSnippetTypeId);
        }
        else
        {
            MessengerService.AddError("Error deleting snippet");
        }
    }

    /// <summary>
    /// Called when the Snippet dropdown changes. The "new" sentinel, a cleared selection (null) or
    /// a failed lookup each produce a blank model that keeps the current type. Any other value
    /// loads that snippet.
    /// </summary>
    private async Task OnSnippetChanged(string arg)
    {
        if (arg == "new")
        {
            _editModel = new SnippetEditModel { ContentSnippetTypeId = _editModel.ContentSnippetTypeId };
            return;
        }

        _editModel = (arg != null ? await ContentService.GetSnippetEditModel(arg) : null) ?? new SnippetEditModel { ContentSnippetTypeId = _editModel.ContentSnippetTypeId };
    }

    /// <summary>
    /// Changes the type in place, so the name and content being edited are kept. It then reloads
    /// the snippet list for the new type. Clearing the selection ("All Types") passes null straight
    /// through to the service.
    /// </summary>
    private async Task OnSnippetTypeChanged(string arg)
    {
        _editModel.ContentSnippetTypeId = arg;
        await LoadSnippets(arg);
    }

    /// <summary>
    /// Builds four button groups in a fixed order: text formatting, lists, links, then the custom
    /// send-to-form button. Inserting at indexes 0 to 3 into the new empty list is the same as
    /// appending them in turn.
    /// </summary>
    private void BuildEditorMenu()
    {
        _editorTools = new List<IEditorTool>();

        EditorButtonGroup bold = new EditorButtonGroup(
        new Bold(),
        new Italic(),
        new Underline()
        );

        _editorTools.Insert(0, bold);

        EditorButtonGroup list = new EditorButtonGroup(
            new OrderedList(),
            new UnorderedList()
        );

        _editorTools.Insert(1, list);

        EditorButtonGroup link = new EditorButtonGroup(
            new CreateLink(),
            new Unlink()
        );

        _editorTools.Insert(2, link);

        EditorButtonGroup snippet = new EditorButtonGroup(
            new ButtonTool { Title = "Send to form", OnClick = SendToForm(), Icon = Telerik.SvgIcons.SvgIcon.Export }
        );

        _editorTools.Insert(3, snippet);
    }

    /// <summary>
    /// The lambda reads _editor.Value at click time, not when the callback is created, so the
    /// parent gets the HTML as it is at that moment. It relies on _editor having been captured,
    /// which happens once the form has rendered.
    /// </summary>
    private EventCallback<MouseEventArgs> SendToForm()
    {
        return EventCallback.Factory.Create<MouseEventArgs>(this, async () =>
        {

            await SnippetCopied.InvokeAsync(_editor.Value);
            MessengerService.AddInformation("Snippet sent to form");

            return;
        });
    }

    /// <summary>
    /// Wraps everything in a TelerikLayout. The AuthorizeView here has no policy, so any
    /// authenticated user gets the panel, and an unauthenticated user is redirected to "/".
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikLayout>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(layout =>
        {
            // The sc-tab class is applied to the Details tab through ContentCssClass. It limits
            // the tab to the viewport height minus 240px and scrolls it vertically.
            layout.AddMarkupContent(2, "<style>\r\n        .sc-tab {\r\n            height: calc(100vh - 240px);\r\n            overflow-y: auto;\r\n            overflow-x: hidden;\r\n        }\r\n    </style>\r\n    ");
            layout.OpenComponent<AuthorizeView>(3);
            layout.AddAttribute(4, "Authorized", (RenderFragment<AuthenticationState>)(authContext => RenderOffcanvas));
            layout.AddAttribute(5, "NotAuthorized", (RenderFragment<AuthenticationState>)(authContext => redirect =>
            {
                redirect.OpenComponent<RedirectTo>(0);
                redirect.AddComponentParameter(1, "Url", "/");
                redirect.CloseComponent();
            }));
            layout.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Uses a static backdrop, so clicking outside does not close the panel and the Close button is
    /// the way out. The reference capture is what populates _offcanvas for AddEditAsync.
    /// </summary>
    private void RenderOffcanvas(RenderTreeBuilder builder)
    {
        builder.OpenComponent<HxOffcanvas>(0);
        builder.AddComponentParameter(1, "Size", (OffcanvasSize?)OffcanvasSize.Large);
        builder.AddComponentParameter(2, "Backdrop", (OffcanvasBackdrop?)OffcanvasBackdrop.Static);
        builder.AddAttribute(3, "HeaderTemplate", (RenderFragment)(header =>
        {
            header.OpenElement(0, "h5");
            header.AddAttribute(1, "class", "mb-0");
            header.AddContent(2, _title);
            header.CloseElement();
        }));
        builder.AddAttribute(4, "BodyTemplate", (RenderFragment)RenderBody);
        builder.AddAttribute(5, "FooterTemplate", (RenderFragment)RenderFooter);
        builder.AddComponentReferenceCapture(6, value => _offcanvas = (HxOffcanvas)value);
        builder.CloseComponent();
    }

    private void RenderBody(RenderTreeBuilder builder)
    {
        // The form branch uses sequence numbers 0–4 and the loader branch uses 5–7. Because the
        // two branches never share numbers, the renderer's diff treats them as distinct when
        // loading finishes.
        if (_editModel != null)
        {
            builder.OpenComponent<EditForm>(0);
            builder.AddComponentParameter(1, "Model", _editModel);
            builder.AddComponentParameter(2, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, Save));
            // The footer lives outside the form, so the Save button finds the form through this
            // "snippetForm" id.
            builder.AddComponentParameter(3, "id", "snippetForm");
            builder.AddAttribute(4, "ChildContent", (RenderFragment<EditContext>)(context => form =>
            {
                form.OpenComponent<DataAnnotationsValidator>(0);
                form.CloseComponent();

                form.OpenComponent<HxTabPanel>(1);
                form.AddComponentParameter(2, "NavVariant", NavVariant.Underline);
                // Only the active tab is rendered, and with a single "details" tab that means the
                // Details card is always shown.
                form.AddComponentParameter(3, "RenderMode", TabPanelRenderMode.ActiveTabOnly);
                form.AddComponentParameter(4, "InitialActiveTabId", "details");
                form.AddAttribute(5, "ChildContent", (RenderFragment)(tabs =>
                {
                    tabs.OpenComponent<HxTab>(0);
                    tabs.AddComponentParameter(1, "Title", "Details");
                    tabs.AddComponentParameter(2, "Id", "details");
                    tabs.AddComponentParameter(3, "ContentCssClass", "sc-tab");
                    tabs.AddAttribute(4, "Content", (RenderFragment)(tab =>
                    {
                        tab.OpenComponent<HxCard>(0);
                        tab.AddComponentParameter(1, "CssClass", "");
                        tab.AddAttribute(2, "BodyTemplate", (RenderFragment)RenderDetails);
                        tab.CloseComponent();
                    }));
                    tabs.CloseComponent();
                }));
                form.CloseComponent();
            }));
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<TelerikLoaderContainer>(5);
        builder.AddComponentParameter(6, "Visible", true);
        builder.AddComponentParameter(7, "Text", "Loading details...");
        builder.CloseComponent();
    }

    /// <summary>
    /// Lays out four full-width rows: type dropdown, snippet dropdown, name input and rich-text
    /// editor, all bound to _editModel.
    /// </summary>
    private void RenderDetails(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row gy-2");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "col-md-12");
        builder.OpenComponent<HxSelect<string, DropdownItem>>(4);
        builder.AddComponentParameter(5, "Label", "Type");
        builder.AddComponentParameter(6, "Data", (IEnumerable<DropdownItem>)_snippetTypes);
        builder.AddComponentParameter(7, "Value", _editModel.ContentSnippetTypeId);
        builder.AddComponentParameter(8, "ValueExpression", (Expression<Func<string>>)(() => _editModel.ContentSnippetTypeId));
        // Type changes go through OnSnippetTypeChanged rather than a plain assignment, because the
        // snippet list must be reloaded for the new type.
        builder.AddComponentParameter(9, "ValueChanged", EventCallback.Factory.Create<string>(this, OnSnippetTypeChanged));
        builder.AddComponentParameter(10, "TextSelector", (Func<DropdownItem, string>)(p => p.Name));
        builder.AddComponentParameter(11, "ValueSelector", (Func<DropdownItem, string>)(p => p.Value));
        builder.AddComponentParameter(12, "Nullable", (bool?)true);
        builder.AddComponentParameter(13, "NullText", "All Types");
        builder.AddComponentParameter(14, "NullDataText", "Loading...");
        builder.AddComponentParameter(15, "LabelCssClass", "small text-muted");
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "col-md-12");
        builder.OpenComponent<HxSelect<string, DropdownItem>>(18);
        builder.AddComponentParameter(19, "Label", "Snippet");
        builder.AddComponentParameter(20, "Data", (IEnumerable<DropdownItem>)_snippets);
        // The dropdown shows the model's Id. A blank model has a null Id, so it shows "Select a
        // snippet..." rather than the "Create new snippet..." entry.
        builder.AddComponentParameter(21, "Value", _editModel.Id);
        builder.AddComponentParameter(22, "ValueExpression", (Expression<Func<string>>)(() => _editModel.Id));
        builder.AddComponentParameter(23, "ValueChanged", EventCallback.Factory.Create<string>(this, OnSnippetChanged));
        builder.AddComponentParameter(24, "TextSelector", (Func<DropdownItem, string>)(p => p.Name));
        builder.AddComponentParameter(25, "ValueSelector", (Func<DropdownItem, string>)(p => p.Value));
        builder.AddComponentParameter(26, "Nullable", (bool?)true);
        builder.AddComponentParameter(27, "NullText", "Select a snippet...");
        builder.AddComponentParameter(28, "NullDataText", "Loading...");
        builder.AddComponentParameter(29, "LabelCssClass", "small text-muted");
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(30, "div");
        builder.AddAttribute(31, "class", "col-md-12");
        builder.OpenComponent<HxInputText>(32);
        builder.AddComponentParameter(33, "Label", "Name");
        builder.AddComponentParameter(34, "ValidationMessageMode", (ValidationMessageMode?)ValidationMessageMode.Regular);
        builder.AddComponentParameter(35, "LabelCssClass", "small text-muted");
        builder.AddComponentParameter(36, "Value", _editModel.Name);
        // The bound lambda writes straight to the model, so the typed name survives a type change,
        // which edits the same model.
        builder.AddComponentParameter(37, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _editModel.Name = value));
        builder.AddComponentParameter(38, "ValueExpression", (Expression<Func<string>>)(() => _editModel.Name));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(39, "div");
        builder.AddAttribute(40, "class", "col-md-12");
        builder.AddMarkupContent(41, "<label class=\"small text-muted\">Content</label>\r\n");
        builder.OpenComponent<TelerikEditor>(42);
        builder.AddComponentParameter(43, "Height", "300px");
        builder.AddComponentParameter(44, "EditMode", EditorEditMode.Div);
        builder.AddComponentParameter(45, "Tools", _editorTools);
        builder.AddComponentParameter(46, "Value", _editModel.Content);
        builder.AddComponentParameter(47, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _editModel.Content = value));
        builder.AddComponentParameter(48, "ValueExpression", (Expression<Func<string>>)(() => _editModel.Content));
        // On paste, Word list markup is converted, and Word classes and styles, HTML comments and
        // all attributes are stripped from the pasted HTML.
        builder.AddAttribute(49, "EditorSettings", (RenderFragment)(settings =>
        {
            settings.OpenComponent<EditorPasteSettings>(0);
            settings.AddComponentParameter(1, "ConvertMsLists", true);
            settings.AddComponentParameter(2, "RemoveMsClasses", true);
            settings.AddComponentParameter(3, "RemoveMsStyles", true);
            settings.AddComponentParameter(4, "RemoveHtmlComments", true);
            settings.AddComponentParameter(5, "RemoveAllAttributes", true);
            settings.CloseComponent();
        }));
        builder.AddComponentReferenceCapture(50, value => _editor = (TelerikEditor)value);
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// The footer puts Delete on the left and Close and Save on the right. Save is an HxSubmit
    /// aimed at the form id, so clicking it runs validation before Save. Close only hides the
    /// panel, and the model is reset the next time AddEditAsync runs.
    /// </summary>
    private void RenderFooter(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "w-100");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "col-md");

        // The null-conditional covers the loading state, when there is no model yet and Delete is
        // not rendered.
        if (!string.IsNullOrWhiteSpace(_editModel?.Id))
        {
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "style", "float: left;");
            builder.OpenComponent<AuthorizeView>(6);
            builder.AddComponentParameter(7, "Policy", EditSnippetsPolicy);
            builder.AddAttribute(8, "Authorized", (RenderFragment<AuthenticationState>)(saveContext => delete =>
            {
                delete.OpenComponent<HxButton>(0);
                delete.AddComponentParameter(1, "Text", "Delete");
                delete.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, async _ => await Delete()));
                delete.AddComponentParameter(3, "Color", (ThemeColor?)ThemeColor.Danger);
                delete.AddComponentParameter(4, "Outline", (bool?)true);
                delete.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "style", "float: right;");
        builder.OpenComponent<HxButton>(11);
        builder.AddComponentParameter(12, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, async _ => await _offcanvas.HideAsync()));
        builder.AddComponentParameter(13, "Color", (ThemeColor?)ThemeColor.Secondary);
        builder.AddAttribute(14, "ChildContent", (RenderFragment)(close => close.AddContent(0, "Close")));
        builder.CloseComponent();
        builder.AddMarkupContent(15, "\r\n");
        builder.OpenComponent<AuthorizeView>(16);
        builder.AddComponentParameter(17, "Policy", EditSnippetsPolicy);
        builder.AddAttribute(18, "Authorized", (RenderFragment<AuthenticationState>)(saveContext => save =>
        {
            save.OpenComponent<HxSubmit>(0);
            save.AddComponentParameter(1, "FormId", "snippetForm");
            save.AddComponentParameter(2, "Color", (ThemeColor?)ThemeColor.Primary);
            save.AddAttribute(3, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Save")));
            save.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Nested attribute that supplies the render mode named on the class: interactive WebAssembly
    /// without prerendering.
    /// </summary>
    private sealed class WebAssemblyRenderModeAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(prerender: false);
    }
}
