/*
 * Renders an authorized developer page that lists reference links and short usage notes, built by
 * hand with RenderTreeBuilder instead of Razor markup. BuildRenderTree wraps everything in
 * TelerikLayout by passing BuildContent as its child content. BuildContent then emits a page
 * title, a breadcrumb trail from BuildBreadcrumbs, and one alert card per HTML constant through
 * AddSection. A nested render-mode attribute makes the page run interactively in WebAssembly
 * without server prerendering.
 */
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using QuareVex.Client.Components.Generic.Environment;
using QuareVex.Client.Layouts;

namespace QuareVex.Client.Pages.Developer.Examples;

[Authorize]
[Layout(typeof(MainLayout))]
[Route("/developer/examples/documentation")]
[DocumentationPage.InteractiveWebAssemblyNoPrerender]
public class DocumentationPage : ComponentBase
{
    [Inject]
    private StateContainer StateContainer { get; set; } = default!;

    [Inject]
    private IAuthorizationService AuthService { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikLayout>(0);
        // The method group becomes a RenderFragment, so BuildContent runs inside the layout's
        // child content with its own sequence numbering starting at 0.
        builder.AddAttribute(1, "ChildContent", (RenderFragment)BuildContent);
        builder.CloseComponent();
    }

    private void BuildContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<EnvironmentPageTitle>(0);
        // AddContent writes the title as encoded text, not markup.
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "Documentation - Spark")));
        builder.CloseComponent();
        builder.AddMarkupContent(2, "\n");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "row");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "col-md");
        builder.OpenComponent<HxBreadcrumb>(7);
        builder.AddComponentParameter(8, "Divider", ">");
        // Breadcrumb items are produced in a separate fragment so their sequence numbers (0 to 8)
        // do not collide with this method's.
        builder.AddAttribute(9, "ChildContent", (RenderFragment)BuildBreadcrumbs);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        // Each section gets a distinct outer sequence number (10 to 15), which must stay constant
        // per call site so Blazor's diffing can match sections between renders; reordering these
        // calls changes which number belongs to which section.
        AddSection(builder, 10, ApiSection);
        AddSection(builder, 11, UiControlsSection);
        AddSection(builder, 12, ThemeSection);
        AddSection(builder, 13, ServicesSection);
        AddSection(builder, 14, LibrariesSection);
        AddSection(builder, 15, FormValidationSection);
    }

    private static void BuildBreadcrumbs(RenderTreeBuilder builder)
    {
        builder.OpenComponent<HxBreadcrumbItem>(0);
        builder.AddComponentParameter(1, "Href", "/developer");
        builder.AddComponentParameter(2, "Text", "Developer");
        builder.CloseComponent();

        builder.OpenComponent<HxBreadcrumbItem>(3);
        builder.AddComponentParameter(4, "Href", "/developer/examples");
        builder.AddComponentParameter(5, "Text", "Examples");
        builder.CloseComponent();

        builder.OpenComponent<HxBreadcrumbItem>(6);
        builder.AddComponentParameter(7, "Text", "Documentation");
        // The last item has no Href and is flagged active, marking it as the current page rather
        // than a link.
        builder.AddComponentParameter(8, "Active", true);
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds one card from a markup string; callers must pass a sequence number unused elsewhere
    /// in the same fragment.
    /// </summary>
    private static void AddSection(RenderTreeBuilder builder, int sequence, string markup)
    {
        // A region starts a fresh sequence scope, so the inner numbers 0 to 4 can repeat across
        // every AddSection call without clashing with each other or with the outer frames.
        builder.OpenRegion(sequence);
        builder.AddMarkupContent(0, "\n");
        builder.OpenComponent<HxAlert>(1);
        // The light alert color combined with the bg-white class gives each card a white
        // background.
        builder.AddComponentParameter(2, "Color", ThemeColor.Light);
        builder.AddComponentParameter(3, "CssClass", "bg-white");
        // AddMarkupContent inserts the string as raw HTML without encoding, which is why the
        // constants below escape angle brackets as &lt; and &gt; wherever code should be shown as
        // text.
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(0, markup)));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Raw string literals strip the indentation up to the closing quotes, so the HTML is stored
    /// without the leading spaces.
    /// </summary>
    private const string ApiSection = """
        <h5>API</h5>
        <div><a href="/swagger/index.html" target="_blank" class="stretched-link">Swagger API Docs</a></div>
        """;

    private const string UiControlsSection = """
        <h5>UI Controls</h5>
        <p class="mb-1 text-muted">3rd Party Blazor Control Libraries</p>
        <div><a href="https://docs.telerik.com/blazor-ui/components/grid/overview" target="_blank">Telerik</a></div>
        <div><a href="https://havit.blazor.eu/" target="_blank">Havit</a></div>
        """;

    /// <summary>
    /// The stretched-link class makes the link's click area cover the enclosing card, which is
    /// positioned by the alert.
    /// </summary>
    private const string ThemeSection = """
        <h5>UI Theme and Layout</h5>
        <p class="mb-1 text-muted">Design, Colors, Layout</p>

        <a href="https://getbootstrap.com/docs/5.3/getting-started/introduction/" target="_blank" class="stretched-link">Bootstrap v5.3</a>
        """;

    private const string ServicesSection = """
        <h5>Services</h5>
        <p class="mb-1 text-muted">3rd Party services we integrate with</p>

        <div><a href="https://docs.sendgrid.com/api-reference/how-to-use-the-sendgrid-v3-api/authentication" target="_blank">SendGrid</a>
            - Email
        </div>
        <div><a href="https://www.twilio.com/docs" target="_blank">Twilio</a>
            - SMS
        </div>
        <div><a href="https://stripe.com/docs" target="_blank">Stripe</a>
            - Payment Processing
        </div>
        """;

    /// <summary>
    /// The escaped &amp;lt;string&amp;gt; renders as a literal generic argument inside the code
    /// sample.
    /// </summary>
    private const string LibrariesSection = """
        <h5>Libraries</h5>
        <p class="mb-1 text-muted">3rd Party libraries</p>

        <div>
            <a href="https://github.com/Blazored/LocalStorage" target="_blank" class="stretched-link">Blazored LocalStorage</a>
            <div>
                <code>await localStorage.SetItemAsync("name", "John Smith")</code>
            </div>
            <div>
                <code>var name = await localStorage.GetItemAsync&lt;string&gt;("name");</code>
            </div>
        </div>
        """;

    /// <summary>
    /// Every tag in the code samples is escaped so the browser shows the EditForm and validator
    /// markup as text instead of parsing it.
    /// </summary>
    private const string FormValidationSection = """
        <h5>Form Validation</h5>
        <p class="mb-1 text-muted">Client vs Server validation</p>

        <code>using System.ComponentModel.DataAnnotations; </code>

        <div><a href="https://www.c-sharpcorner.com/article/validation-in-blazor-app/" target="_blank" class="stretched-link">Understanding Validation in Blazor</a></div>

        <h6 class="mt-4">Client Side</h6>
        <p>Use an EditForm where the saving happens on the OnValidSubmit event.  This event is fired after the client side validation passes</p>
        <p>Client side validation is driven from Data Annotation attributes on the forms Model and the use of DataAnnotationsValidator</p>
        <code>&lt;EditForm Id="UserForm" Model=@UserEditModel OnValidSubmit="@OnValidSubmit"&gt;</code>
        <p><code class="ms-2">&lt;DataAnnotationsValidator /&gt;</code></p>

        <h6 class="mt-2">Server Side</h6>
        <p>In some cases you need server validation as well.  Example: Validation if an email already exists.</p>
        <p>Add to the Model State dictionary when your error maps to a specific Model property</p>
        <p><code>ModelState.AddModelError(nameof(UserEditModel.Email), "Email Already Exists");</code></p>

        <p>In other cases you can throw a general error or handle a unexpected error using a form summary approach</p>
        <p>Throw an ApiException when you know there can be an issue but you can't tie it to a single field</p>
        <p><code>new ApiException("Unable to save account for whatever reason");</code></p>

        <p>Handled and unhandled errors are returned to the client where you can convert the Http response object using <code>.ToApiResponse</code></p>
        <p>Call <code>ApiResponseHelper.ProcessServerValidation(editContext, response);</code> to apply any ModelState Errors and return any additional errors</p>

        <p>See the UserEditModel for an example</p>
        """;

    /// <summary>
    /// Nested here so only this page uses it; Blazor reads Mode to decide how the component is
    /// hosted.
    /// </summary>
    private sealed class InteractiveWebAssemblyNoPrerenderAttribute : RenderModeAttribute
    {
        /// <summary>
        /// Passing prerender false means nothing is rendered on the server first, so the page
        /// appears only after the WebAssembly runtime has loaded in the browser.
        /// </summary>
        public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(prerender: false);
    }
}
