/*
 * Renders a static, centred "Page Not Found" page: it sets the title through EnvironmentPageTitle
 * and shows a logo with a fixed apology. It keeps no state and handles no events, and it uses a
 * tertiary body background.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.JSInterop;
using QuareVex.Shared.Enums;
using QuareVex.Shared.Extensions;

namespace QuareVex.Client.Components.Generic
{
	/// <summary>
	/// Prerendering is off, so this renders only in the interactive WebAssembly runtime.
	/// </summary>
	[RenderModeInteractiveWebAssembly(Prerender = false)]
	public class PageNotFound : ComponentBase
	{
		[Inject] private StateContainer StateContainer { get; set; }

		[Inject] private IAuthorizationService AuthService { get; set; }

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenComponent<Environment.EnvironmentPageTitle>(0);
			builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Page Not found")));
			builder.CloseComponent();

			// The outer div fills its parent. The inner flex column stacks the logo above the
			// message and centres both.
			builder.OpenElement(3, "div");
			builder.AddAttribute(4, "class", "w-100 h-100 bg-body-tertiary");
			builder.OpenElement(5, "div");
			builder.AddAttribute(6, "class", "d-flex flex-column justify-content-center align-items-center w-100 h-100");
			builder.OpenElement(7, "img");
			builder.AddAttribute(8, "src", "https://assets.example/profileimages/logo-200h.png");
			builder.AddAttribute(9, "class", "mb-4 app-logo");
			builder.CloseElement();
			// The block is inserted as raw markup and must stay valid HTML.
			builder.AddMarkupContent(10, "<div class=\"d-flex flex-column align-items-center p-3\"><h2 class=\"fw-bold mb-4\">Page Not Found</h2>\r\n            <span>Sorry, there's nothing at this address.</span></div>");
			builder.CloseElement();
			builder.CloseElement();
		}
	}
}
