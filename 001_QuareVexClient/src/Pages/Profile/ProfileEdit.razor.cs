/*
 * Shows the signed-in user's profile as read-only text and lets the user edit it through a modal
 * dialog. On initialization the page fetches the profile from ProfileService into UserEditModel,
 * and the hand-written render tree reads that model for the photo, name, birthday, contact and
 * address fields. The pencil icon in the card header calls into the ProfileEditModal instance,
 * which is captured during rendering. When the modal reports that it closed, the page fetches the
 * profile again and re-renders. Visitors who are not authorized get a RedirectTo component pointed
 * at the site root instead of the page content.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using QuareVex.Client.Components.Generic;
using QuareVex.Client.Components.Generic.Environment;
using QuareVex.Client.Components.Global;
using QuareVex.Client.Services.Api.Users;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.Users;

namespace QuareVex.Client.Pages.Profile;

/// <summary>
/// The page uses the main layout, answers at /profile, and takes its render mode from the nested
/// attribute class at the bottom of this file.
/// </summary>
[Layout(typeof(Layouts.MainLayout))]
[Route("/profile")]
[WebAssemblyRenderMode]
public class ProfileEditPage : ComponentBase
{
    [Inject] private NavigationManager NavigationManager { get; set; }
    /// <summary>
    /// Supplies the profile data that LoadAsync reads.
    /// </summary>
    [Inject] private ProfileService ProfileService { get; set; }
    [Inject] private StateContainer StateContainer { get; set; }
    [Inject] private IAuthorizationService AuthService { get; set; }

    /// <summary>
    /// Starts as an empty model so the first render, which can run while OnInitializedAsync is
    /// still awaiting the fetch, reads null field values instead of dereferencing a null model.
    /// </summary>
    private UserEditModel UserEditModel { get; set; } = new UserEditModel();

    /// <summary>
    /// Null until the Authorized branch has rendered and the reference capture below has run, so
    /// any caller must check it before use.
    /// </summary>
    private ProfileEditModal ProfileEditModal { get; set; }

    /// <summary>
    /// Blazor calls this once per component instance, and ComponentBase renders again after the
    /// awaited load finishes, so the fetched values replace the empty placeholders.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await LoadAsync();
    }

    /// <summary>
    /// Also used as the modal's ModalClosed callback, so every close triggers a fresh fetch; a null
    /// result is replaced with an empty model so rendering never sees a null model.
    /// </summary>
    protected async Task LoadAsync()
    {
        var result = await ProfileService.GetAsync();

        UserEditModel = result ?? new UserEditModel();
    }

    /// <summary>
    /// Click handler for the pencil icon; it does nothing if the modal reference has not been
    /// captured yet.
    /// </summary>
    private async Task AddEditAsync()
    {
        if (ProfileEditModal == null) return;

        await ProfileEditModal.AddEditAsync();
    }

    /// <summary>
    /// Sequence numbers are fixed literals tied to each source position so the diffing can match
    /// frames between renders; new frames need their own unused numbers, and the two address
    /// branches use separate numbers (77 versus 78 to 93).
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Layouts.TelerikLayout>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(layoutBuilder =>
        {
            layoutBuilder.OpenComponent<AuthorizeView>(2);
            // The authentication state passed to this fragment is not read; it only decides which
            // branch AuthorizeView renders.
            layoutBuilder.AddAttribute(3, "Authorized", (RenderFragment<AuthenticationState>)(authContext => pageBuilder =>
            {
                pageBuilder.OpenElement(4, "div");
                pageBuilder.AddAttribute(5, "class", "profile-page");
                pageBuilder.OpenElement(6, "div");
                pageBuilder.AddAttribute(7, "style", "max-width:900px");

                pageBuilder.OpenComponent<EnvironmentPageTitle>(8);
                pageBuilder.AddAttribute(9, "ChildContent", (RenderFragment)(titleBuilder =>
                {
                    titleBuilder.AddMarkupContent(10, "\r\n                        Profile - ");
                    titleBuilder.AddContent(11, "Spark");
                }));
                pageBuilder.CloseComponent();
                pageBuilder.AddMarkupContent(12, "\r\n                    ");

                pageBuilder.OpenElement(13, "div");
                pageBuilder.AddAttribute(14, "class", "d-flex align-items-end mb-2");
                pageBuilder.OpenComponent<PageHeader>(15);
                pageBuilder.AddAttribute(16, "ChildContent", (RenderFragment)(headerBuilder =>
                {
                    headerBuilder.AddMarkupContent(17, "\r\n                            Profile\r\n                        ");
                }));
                pageBuilder.CloseComponent();
                pageBuilder.CloseElement();
                pageBuilder.AddMarkupContent(18, "\r\n                    ");

                pageBuilder.OpenElement(19, "div");
                pageBuilder.OpenElement(20, "div");
                pageBuilder.AddAttribute(21, "class", "FlexStatic d-flex");
                pageBuilder.OpenElement(22, "img");
                // When ProfileImageUrl is null, the null-conditional operator yields a null src,
                // and the builder omits a null-valued attribute on an element, so the img is
                // rendered without a source.
                pageBuilder.AddAttribute(23, "src", UserEditModel.ProfileImageUrl?.ToFileServiceSize(FileServiceImageSizeExtensions.ImageSizes.Small));
                pageBuilder.AddAttribute(24, "class", "rounded mx-auto d-block mb-4 cover");
                pageBuilder.AddAttribute(25, "style", "width:200px;height:200px;");
                pageBuilder.CloseElement();
                pageBuilder.CloseElement();
                pageBuilder.CloseElement();
                pageBuilder.AddMarkupContent(26, "\r\n\r\n                    ");

                pageBuilder.OpenComponent<HxCard>(27);
                pageBuilder.AddAttribute(28, "HeaderTemplate", (RenderFragment)(cardHeaderBuilder =>
                {
                    cardHeaderBuilder.OpenComponent<HxIcon>(29);
                    cardHeaderBuilder.AddComponentParameter(30, "style", "cursor: pointer;");
                    cardHeaderBuilder.AddComponentParameter(31, "CssClass", "mb-2");
                    cardHeaderBuilder.AddComponentParameter(32, "Icon", (IconBase)BootstrapIcon.PencilFill);
                    // Created with this page as the receiver, so after AddEditAsync completes the
                    // page itself re-renders.
                    cardHeaderBuilder.AddComponentParameter(33, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddEditAsync));
                    cardHeaderBuilder.CloseComponent();
                }));
                pageBuilder.AddAttribute(34, "BodyTemplate", (RenderFragment)(cardBodyBuilder =>
                {
                    cardBodyBuilder.OpenElement(35, "div");
                    cardBodyBuilder.AddAttribute(36, "class", "row gy-2");

                    cardBodyBuilder.OpenElement(37, "div");
                    cardBodyBuilder.AddAttribute(38, "class", "col-12 col-sm-6 col-md-6 col-lg-5 col-xl-5");
                    cardBodyBuilder.AddMarkupContent(39, "<div class=\"fw-bold\">\r\n                                        First Name\r\n                                    </div>\r\n                                    ");
                    cardBodyBuilder.OpenElement(40, "div");
                    cardBodyBuilder.AddAttribute(41, "aria-label", "First Name");
                    // Null name, email and phone values render as empty text instead of throwing.
                    cardBodyBuilder.AddContent(42, UserEditModel.FirstName);
                    cardBodyBuilder.CloseElement();
                    cardBodyBuilder.CloseElement();
                    cardBodyBuilder.AddMarkupContent(43, "\r\n                                ");

                    cardBodyBuilder.OpenElement(44, "div");
                    cardBodyBuilder.AddAttribute(45, "class", "col-12 col-sm-6 col-md-6 col-lg-5 col-xl-5");
                    cardBodyBuilder.AddMarkupContent(46, "<div class=\"fw-bold\">\r\n                                        Last Name\r\n                                    </div>\r\n                                    ");
                    cardBodyBuilder.OpenElement(47, "div");
                    cardBodyBuilder.AddAttribute(48, "aria-label", "Last Name");
                    cardBodyBuilder.AddContent(49, UserEditModel.LastName);
                    cardBodyBuilder.CloseElement();
                    cardBodyBuilder.CloseElement();
                    cardBodyBuilder.AddMarkupContent(50, "\r\n\r\n                                ");

                    cardBodyBuilder.OpenElement(51, "div");
                    cardBodyBuilder.AddAttribute(52, "class", "col-12 col-sm-4 col-md-4 col-lg-2 col-xl-2");
                    cardBodyBuilder.AddMarkupContent(53, "<div class=\"fw-bold\">\r\n                                        Birthday\r\n                                    </div>\r\n                                    ");
                    cardBodyBuilder.OpenElement(54, "div");
                    cardBodyBuilder.AddAttribute(55, "aria-label", "Birthday");
                    // A null birthday renders nothing. The slash is the culture's date separator,
                    // so 7 March 1990 shows as 03/07/1990 under a culture that uses a slash, and
                    // with that culture's separator elsewhere.
                    cardBodyBuilder.AddContent(56, UserEditModel.DateBirthdayLocal?.ToString("MM/dd/yyyy"));
                    cardBodyBuilder.CloseElement();
                    cardBodyBuilder.CloseElement();
                    cardBodyBuilder.AddMarkupContent(57, "\r\n\r\n                                ");

                    cardBodyBuilder.OpenElement(58, "div");
                    cardBodyBuilder.AddAttribute(59, "class", "col-12 col-sm-6 col-md-6 col-lg-5 col-xl-5");
                    cardBodyBuilder.AddMarkupContent(60, "<div class=\"fw-bold\">\r\n                                        Email\r\n                                    </div>\r\n                                    ");
                    cardBodyBuilder.OpenElement(61, "div");
                    cardBodyBuilder.AddAttribute(62, "aria-label", "Email");
                    cardBodyBuilder.AddContent(63, UserEditModel.Email);
                    cardBodyBuilder.CloseElement();
                    cardBodyBuilder.CloseElement();
                    cardBodyBuilder.AddMarkupContent(64, "\r\n\r\n                                ");

                    cardBodyBuilder.OpenElement(65, "div");
                    cardBodyBuilder.AddAttribute(66, "class", "col-12 col-sm-6 col-md-6 col-lg-4 col-xl-3");
                    cardBodyBuilder.OpenElement(67, "div");
                    cardBodyBuilder.AddAttribute(68, "class", "hx-form-group position-relative");
                    cardBodyBuilder.AddMarkupContent(69, "<div class=\"fw-bold\">\r\n                                            Phone Number\r\n                                        </div>\r\n                                        ");
                    cardBodyBuilder.OpenElement(70, "div");
                    cardBodyBuilder.AddAttribute(71, "aria-label", "Phone Number");
                    cardBodyBuilder.AddContent(72, UserEditModel.PhoneNumber);
                    cardBodyBuilder.CloseElement();
                    cardBodyBuilder.CloseElement();
                    cardBodyBuilder.CloseElement();
                    cardBodyBuilder.AddMarkupContent(73, "\r\n\r\n                                ");

                    cardBodyBuilder.OpenElement(74, "div");
                    cardBodyBuilder.AddAttribute(75, "class", "col-12 col-sm-12 col-md-12 col-lg-6 col-xl-6");
                    cardBodyBuilder.AddMarkupContent(76, "<div class=\"fw-bold\">\r\n                                        Address:\r\n                                    </div>");
                    // Concatenating null strings produces an empty string, so this never throws.
                    // If every part is null or whitespace, for example Address " " with the rest
                    // null, the result trims to empty and the No Address text is shown.
                    var fullAddress = UserEditModel.Address + UserEditModel.Address2 + UserEditModel.City + UserEditModel.State + UserEditModel.Zip;
                    if (string.IsNullOrWhiteSpace(fullAddress.Trim()))
                    {
                        // Static markup, because nothing from the model appears in this branch.
                        cardBodyBuilder.AddMarkupContent(77, "<div aria-label=\"Address\" class=\"col-12 text-muted\">\r\n                                            No Address\r\n                                        </div>");
                    }
                    else
                    {
                        cardBodyBuilder.OpenElement(78, "div");
                        cardBodyBuilder.AddAttribute(79, "aria-label", "Address");
                        cardBodyBuilder.OpenElement(80, "div");
                        cardBodyBuilder.AddAttribute(81, "aria-label", "Address1");
                        cardBodyBuilder.AddAttribute(82, "class", "col-12");
                        // Address and Address2 each get their own line even when one of them is
                        // empty, so an empty Address2 leaves an empty div.
                        cardBodyBuilder.AddContent(83, UserEditModel.Address);
                        cardBodyBuilder.CloseElement();
                        cardBodyBuilder.AddMarkupContent(84, "\r\n                                            ");
                        cardBodyBuilder.OpenElement(85, "div");
                        cardBodyBuilder.AddAttribute(86, "aria-label", "Address2");
                        cardBodyBuilder.AddAttribute(87, "class", "col-12");
                        cardBodyBuilder.AddContent(88, UserEditModel.Address2);
                        cardBodyBuilder.CloseElement();
                        cardBodyBuilder.AddMarkupContent(89, "\r\n                                            ");
                        cardBodyBuilder.OpenElement(90, "div");
                        cardBodyBuilder.AddAttribute(91, "aria-label", "CityStateZip");
                        cardBodyBuilder.AddAttribute(92, "class", "col-12");
                        // With City "Austin", State "TX" and Zip "78701" this reads "Austin, TX
                        // 78701". Missing parts keep the comma and spaces, so a City with no State
                        // or Zip still ends in ", ".
                        cardBodyBuilder.AddContent(93, $"{UserEditModel.City}, {UserEditModel.State} {UserEditModel.Zip}");
                        cardBodyBuilder.CloseElement();
                        cardBodyBuilder.CloseElement();
                    }
                    cardBodyBuilder.CloseElement();
                    cardBodyBuilder.CloseElement();
                }));
                pageBuilder.CloseComponent();
                pageBuilder.CloseElement();
                pageBuilder.CloseElement();
                pageBuilder.AddMarkupContent(94, "\r\n\r\n            ");

                // Rendered only inside the Authorized branch, so the modal reference exists only
                // for authorized users.
                pageBuilder.OpenComponent<ProfileEditModal>(95);
                // Hooks the modal's close notification to LoadAsync; because this page is the
                // receiver, the reloaded model is rendered once the fetch completes.
                pageBuilder.AddComponentParameter(96, "ModalClosed", EventCallback.Factory.Create(this, LoadAsync));
                // Runs after the component is created during rendering and stores the instance
                // that AddEditAsync calls into.
                pageBuilder.AddComponentReferenceCapture(97, modal => ProfileEditModal = (ProfileEditModal)modal);
                pageBuilder.CloseComponent();
            }));
            // Unauthorized visitors render only a RedirectTo component with "/" as its Url, and
            // none of the profile markup or modal.
            layoutBuilder.AddAttribute(98, "NotAuthorized", (RenderFragment<AuthenticationState>)(authContext => redirectBuilder =>
            {
                redirectBuilder.OpenComponent<RedirectTo>(99);
                redirectBuilder.AddComponentParameter(100, "Url", "/");
                redirectBuilder.CloseComponent();
            }));
            layoutBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Nested and private, so this render mode belongs to this page only.
    /// </summary>
    private sealed class WebAssemblyRenderModeAttribute : RenderModeAttribute
    {
        /// <summary>
        /// The false argument turns off prerendering, so the page renders only as interactive
        /// WebAssembly in the browser.
        /// </summary>
        public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(false);
    }
}
