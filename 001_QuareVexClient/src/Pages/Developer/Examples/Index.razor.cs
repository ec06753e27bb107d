/*
 * Renders a searchable catalogue of developer example pages as a component built directly with
 * RenderTreeBuilder instead of Razor markup. OnInitialized fills _examples with fixed entries and
 * copies them into _filteredExamples, which is the only list the rendering methods read. The
 * search box writes SearchText through its ValueChanged callback, and the property setter rebuilds
 * _filteredExamples, so filtering happens when the value is assigned, not during rendering.
 * RenderExample draws one card per filtered entry, and that card's View button navigates to the
 * entry's Url.
 */
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using QuareVex.Client.Layouts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace QuareVex.Client.Pages.Developer.Examples;

/// <summary>
/// Index for developer examples. Requires NavigationManager, StateContainer and AuthService injection.
/// </summary>
[Layout(typeof(MainLayout))]
[Route("/developer/examples")]
[Index.NoPrerenderRenderMode]
public class Index : ComponentBase
{
    /// <summary>
    /// Setting this property is what recomputes the visible list. A null or empty value shows every
    /// example sorted by Title. Any other value keeps the entries whose Title or any tag contains
    /// it, ignoring case, and leaves them in the order they were added in OnInitialized. For
    /// example, "signalr" matches the "Signalr" and "SignalR Chat Room" titles, and it matches
    /// "Drag and Drop" through its "SignalR" tag. Every Example needs a non-null Tags array,
    /// because Any is called on it.
    /// </summary>
    public string SearchText
    {
        get => _searchText;
        set
        {
            _searchText = value;
            
            if (string.IsNullOrEmpty(_searchText)) {
                _filteredExamples = _examples.OrderBy(x => x.Title).ToList();
                return;
            }
            
            _filteredExamples = _examples.Where(x => x.Title.ToLower().Contains(_searchText.ToLower())
                                                     || x.Tags.Any(t => t.ToLower().Contains(_searchText.ToLower()))
            ).ToList();
        }
    }
    /// <summary>
    /// Starts as null, so the search box is empty at first and the first render uses the list
    /// prepared in OnInitialized.
    /// </summary>
    private string _searchText;
    
    [Inject] private NavigationManager NavigationManager { get; set; }
    [Inject] private StateContainer StateContainer { get; set; }
    [Inject] private IAuthorizationService AuthService { get; set; }

    /// <summary>
    /// The full set of entries, filled once in OnInitialized; searching only reads it.
    /// </summary>
    private List<Example> _examples = new List<Example>();
    /// <summary>
    /// The subset that is rendered; each SearchText assignment replaces it with a new list instead
    /// of editing it in place.
    /// </summary>
    private List<Example> _filteredExamples = new List<Example>();

    /// <summary>
    /// Data for one catalogue card; Tags drives both the badges and the tag half of the search.
    /// </summary>
    private class Example
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string[] Tags { get; set; }
        public string Url { get; set; }
    }

    /// <summary>
    /// Applied to the class as [Index.NoPrerenderRenderMode]; passing false to
    /// InteractiveWebAssemblyRenderMode turns prerendering off, so the page renders only once it
    /// runs interactively in WebAssembly.
    /// </summary>
    private sealed class NoPrerenderRenderModeAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(false);
    }

    /// <summary>
    /// Wraps the whole page in TelerikLayout by passing RenderPage as its ChildContent fragment.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikLayout>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)RenderPage);
        builder.CloseComponent();
    }

    /// <summary>
    /// Emits the breadcrumb, heading, search box and one alert card per filtered example. The
    /// numeric sequence arguments mark source positions for Blazor's diffing, so they stay constant
    /// on every pass, including inside the loop.
    /// </summary>
    private void RenderPage(RenderTreeBuilder builder)
    {
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "row");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "col-md");
        builder.OpenComponent<HxBreadcrumb>(6);
        builder.AddComponentParameter(7, "Divider", ">");
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(crumbs =>
        {
            crumbs.OpenComponent<HxBreadcrumbItem>(9);
            crumbs.AddComponentParameter(10, "Href", "/developer");
            crumbs.AddComponentParameter(11, "Text", "Developer");
            crumbs.CloseComponent();
            // Active marks this crumb as the current page.
            crumbs.OpenComponent<HxBreadcrumbItem>(13);
            crumbs.AddComponentParameter(14, "Href", "#");
            crumbs.AddComponentParameter(15, "Text", "Examples");
            crumbs.AddComponentParameter(16, "Active", true);
            crumbs.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        // Static HTML goes in as a single markup frame because none of it changes between renders.
        builder.AddMarkupContent(18, "<div class=\"row\"><div class=\"col-md\"><h4>Developer Examples</h4>\r\n        <p>These examples are to be used when laying out similar controls for client projects.</p></div></div>\r\n");

        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "row");
        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class", "col-md");
        builder.OpenComponent<HxInputText>(23);
        // With OnChange binding, SearchText (and with it the filter) updates when the input's
        // change event fires, not on every keystroke.
        builder.AddComponentParameter(24, "BindEvent", BindEvent.OnChange);
        builder.AddComponentParameter(25, "Value", SearchText);
        // Creating the callback with this as receiver makes Blazor re-render this component after
        // the callback runs, which is how the new _filteredExamples reaches the screen.
        builder.AddComponentParameter(26, "ValueChanged", EventCallback.Factory.Create<string>(this, value => SearchText = value));
        // Input components use ValueExpression to identify the bound member, so it points at the
        // same property as Value and ValueChanged.
        builder.AddComponentParameter(27, "ValueExpression", (Expression<Func<string>>)(() => SearchText));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        // When the search matches nothing, only the breadcrumb, heading and search box are
        // rendered.
        if (_filteredExamples != null && _filteredExamples.Count > 0)
        {
            foreach (var example in _filteredExamples)
            {
                builder.OpenElement(28, "div");
                builder.AddAttribute(29, "class", "row");
                builder.AddAttribute(30, "style", "margin-top: 10px;");
                builder.OpenElement(31, "div");
                builder.AddAttribute(32, "class", "col-md");
                builder.OpenComponent<HxAlert>(33);
                builder.AddComponentParameter(34, "Color", ThemeColor.Info);
                builder.AddComponentParameter(35, "CssClass", "bg-white");
                // The lambda captures the foreach variable, and each iteration gets its own copy,
                // so each card renders its own entry when the fragment runs later.
                builder.AddAttribute(36, "ChildContent", (RenderFragment)(card => RenderExample(card, example)));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }
        }
    }

    /// <summary>
    /// Fills one card with the title, the muted description, one badge per tag and then a View
    /// button. It is called from each HxAlert's ChildContent fragment, so this builder writes into
    /// that alert's content, not into the page.
    /// </summary>
    private void RenderExample(RenderTreeBuilder builder, Example example)
    {
        builder.OpenElement(37, "h5");
        builder.AddContent(38, example.Title);
        builder.CloseElement();

        builder.OpenElement(40, "p");
        builder.AddAttribute(41, "class", "text-muted");
        builder.AddContent(42, example.Description);
        builder.CloseElement();

        builder.OpenElement(44, "div");
        // An empty Tags array leaves an empty div here.
        foreach (var tag in example.Tags)
        {
            builder.OpenComponent<HxBadge>(45);
            builder.AddComponentParameter(46, "CssClass", "me-1");
            builder.AddComponentParameter(47, "Type", (BadgeType?)BadgeType.RoundedPill);
            builder.AddComponentParameter(48, "Color", (ThemeColor?)ThemeColor.Primary);
            builder.AddAttribute(49, "ChildContent", (RenderFragment)(badge => badge.AddContent(50, tag)));
            builder.CloseComponent();
        }
        builder.CloseElement();

        builder.OpenComponent<HxButton>(52);
        builder.AddComponentParameter(53, "style", "margin-top: 10px;");
        builder.AddComponentParameter(54, "Text", "View");
        builder.AddComponentParameter(55, "Color", (ThemeColor?)ThemeColor.Success);
        // The handler reads example.Url at click time, so navigation goes to the entry this card
        // was built for; NavigateTo resolves a relative Url against the app's base address.
        builder.AddComponentParameter(56, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigationManager.NavigateTo(example.Url)));
        builder.CloseComponent();
    }
    
    /// <summary>
    /// Runs before the first render, so the list is complete before BuildRenderTree reads it.
    /// Entries keep this insertion order until a search is cleared, and after that the setter sorts
    /// them by Title.
    /// </summary>
    protected override void OnInitialized()
    {
        _examples.Add(new Example
        {
            Title = "Documentation",
            Description = "Useful information to support project development",
            Tags = new[]
            {
                "Documentation", "Swagger",
                "Bootstrap", "Sendgrid",
                "Twilio", "Stripe",
                "Blazor Local Storage", "Form Validation",
                "EditForm", "DataAnnotationsValidator"
            },
            Url = "/developer/examples/documentation",
        });
        
        _examples.Add(new Example
        {
            Title = "Customers Grid",
            Description = "An example of a typical grid with search, clickable rows, and add/update modals.",
            Tags = new[]
            {
                "Telerik",
                "Modal",
                "Grid",
                "Debounce",
                "Add/Edit",
                "Filter"
            },
            Url = "/developer/examples/customers",
        });
        
        _examples.Add(new Example
        {
            Title = "Report Viewer",
            Description = "Using Telerik Report viewer in Blazor.",
            Tags = new[]
            {
                "Telerik",
                "Reporting",
            },
            Url = "developer/reporting/viewreport",
        });
        
        _examples.Add(new Example
        {
            Title = "Report Designer",
            Description = "An online Telerik report designer implementation.",
            Tags = new[]
            {
                "Telerik",
                "Reporting",
            },
            Url = "/developer/reporting/design",
        });
        
        _examples.Add(new Example
        {
            Title = "Invoices Grid",
            Description = "An invoice grid with add / edit functionality.",
            Tags = new[]
            {
                "Invoices",
                "Forms",
                "Reporting"
            },
            Url = "/developer/examples/invoices",
        });
        
        _examples.Add(new Example
        {
            Title = "Signalr",
            Description = "Real-time communication example",
            Tags = new[]
            {
                "Signalr",
                "Real-time",
            },
            Url = "/developer/examples/signalr",
        });
        
        _examples.Add(new Example
        {
            Title = "SignalR Chat Room",
            Description = "A more extensive example of SignalR illustrating how to create user chat.",
            Tags = new[]
            {
                "Signalr",
                "Real-time",
            },
            Url = "/developer/examples/chatroom",
        });
        
        _examples.Add(new Example
        {
            Title = "Nav Page",
            Description = "Use a HxNav to tab between pages to simulate sections",
            Tags = new[]
            {
                "Nav",
                "Havit",
            },
            Url = "/developer/examples/nav",
        });
        
        _examples.Add(new Example
        {
            Title = "Telerik Map",
            Description = "Example of creating a page that uses the Telerik Blazor Map control",
            Tags = new[]
            {
                "Telerik",
                "Map",
            },
            Url = "/developer/examples/map",
        });

        _examples.Add(new Example
        {
            Title = "Photo Gallery",
            Description = "Masonry and Photoswipe libraries to create a Photo Gallery",
            Tags = new[]
            {
                "Gallery",
                "Masonry",
                "Photoswipe",
                "JS",
                "Interop",
                "InvokeAsync",
                "DotNetObjectReference",
            },
            Url = "/developer/examples/photogallery",
        });
        
        // This tag is lowercase, but the search lowercases both sides, so casing does not affect
        // matching.
        _examples.Add(new Example
        {
            Title = "Application State Container",
            Description = "Example showing how to create, mutate and consume an Application State Container in Blazor WASM",
            Tags = new[]
            {
                "state",
            },
            Url = "/developer/examples/firststatecontainer",
        });
        
        _examples.Add(new Example
        {
            Title = "Blazored Video Player",
            Description = "A capable video player component with support for events, duration and other actions.",
            Tags = new[]
            {
                "video",
            },
            Url = "/developer/examples/videoplayer2",
        });
        
        _examples.Add(new Example
        {
            Title = "Virtualized Custom Components",
            Description = "This example illustrates how to create a list view of custom components that supports various methods of virtualization.",
            Tags = new[]
            {
                "virtualization",
            },
            Url = "/developer/examples/virtualizerecords",
        });
        
        _examples.Add(new Example
        {
            Title = "Drag and Drop",
            Description = "An example of a KanBan board that enables drag and drop in Blazor, uses SignalR for UI updates across user sessions, uses the App State container and Telerik GridLayout component.",
            Tags = new[]
            {
                "drag and drop",
                "SignalR",
                "App State Container",
                "dynamic ui",
                "Telerik GridLayout"
            },
            Url = "/developer/examples/draganddrop",
        });

        _examples.Add(new Example
        {
            Title = "ACH Authorization Form",
            Description = "A UI example showing how to layout an ACH authorization form.",
            Tags = new[]
            {
                "forms",
                "layout",
                "UI",
                "ACH API",
                "Animation",
            },
            Url = "/developer/examples/achform",
        });

        // Initially, display all examples
        _filteredExamples = new List<Example>(_examples);
    }
}
