using System.Threading.Tasks;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.JSInterop;
using QuareVex.Shared.Enums;
using QuareVex.Shared.Extensions;

namespace QuareVex.Client.Components.Generic
{
	/// <summary>
	/// Renders nothing; it only navigates, by default once when it initializes.
	/// </summary>
	public class RedirectTo : ComponentBase
	{
		[Inject] public NavigationManager NavigationManager { get; set; }

		[Parameter] [EditorRequired] public string Url { get; set; }

		/// <summary>
		/// Set false to leave navigation to an explicit Trigger call by the parent.
		/// </summary>
		[Parameter] public bool AutoTrigger { get; set; } = true;

		/// <summary>
		/// Navigation is client-side, without forceLoad, so the app is not reloaded.
		/// </summary>
		public async Task Trigger()
		{
			if (NavigationManager == null)
				return;

			if (Url == null)
				return;

			//Do to the fact that some providers do not seem to like our User data in various links, we are going to
			//flatten this to lower
			string flatUrl = Url.ToLower();

			// The whole address is lowercased, including query values; a case-sensitive path or
			// parameter will not survive.
			NavigationManager.NavigateTo(flatUrl);
		}
		protected override async Task OnInitializedAsync()
		{
			if (AutoTrigger)
			{
				await Trigger();
			}
		}

		[Inject] private StateContainer StateContainer { get; set; }

		[Inject] private IAuthorizationService AuthService { get; set; }
		
	}
}
