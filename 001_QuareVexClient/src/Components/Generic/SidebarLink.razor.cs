using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading.Tasks;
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
	/// Sidebar entry that navigates on click and marks itself active when the current path is Url
	/// or a page under it.
	/// </summary>
	[RenderModeInteractiveWebAssembly(Prerender = false)]
	public class SidebarLink : ComponentBase
	{
		[Inject] private NavigationManager NavigationManager { get; set; }
		
		[Parameter] [EditorRequired] public string Url { get; set; }

		[Parameter] [EditorRequired] public string Text { get; set; }

		[Parameter] public IconBase Icon { get; set; }

		private bool ShouldBeHighlighted { get; set; }

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "cursor-pointer");
			// Click is handled on the wrapping div, so the whole row navigates, not just the item
			// text.
			builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => NavigationManager.NavigateTo(Url)));
			builder.OpenComponent<HxSidebarItem>(3);
			builder.AddAttribute(4, "Text", Text);
			builder.AddAttribute(5, "CssClass", LinkCssClasses);
			builder.AddAttribute(6, "Icon", Icon);
			builder.CloseComponent();
			builder.CloseElement();
		}

		protected override async Task OnInitializedAsync()
		{
			// Highlighting is set only after a location change, so a link is not active on first
			// render even if the page already matches.
			NavigationManager.LocationChanged += (a, b) =>
			{
				// Compares the base-relative path (without query or fragment) with Url, ignoring
				// leading and trailing slashes: Url itself and the pages under it match, so "/a"
				// matches "/a/1" but not "/abc", and a root Url matches the root only.
				var currentPath = NavigationManager.ToBaseRelativePath(NavigationManager.Uri).Split('?', '#')[0].Trim('/');
				var url = (Url ?? string.Empty).Trim('/');
				ShouldBeHighlighted = string.Equals(currentPath, url, StringComparison.Ordinal)
					|| (url.Length > 0 && currentPath.StartsWith(url + "/", StringComparison.Ordinal));
				StateHasChanged();
			};
		}

		/// <summary>
		/// Returns "active" or an empty string.
		/// </summary>
		private string LinkCssClasses
		{
			get
			{
				var css = new List<string>();
				if (ShouldBeHighlighted) css.Add("active");
				return string.Join(' ', css);
			}
		}
		
		[Inject] private StateContainer StateContainer { get; set; }

		[Inject] private IAuthorizationService AuthService { get; set; }
		
	}
}
