/*
 * On initialization, sends the browser to Account/Login and passes the current absolute URL as an
 * escaped returnUrl query value.
 */
using System;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.DataSource;
using Telerik.DataSource.Extensions;

namespace QuareVex.Client
{
    public class RedirectToLogin : ComponentBase
    {
        [Inject]
        private NavigationManager NavigationManager { get; set; }
        [Inject]
        private StateContainer StateContainer { get; set; }
        [Inject]
        private IAuthorizationService AuthService { get; set; }

        protected override void OnInitialized()
        {
            // Uri.EscapeDataString percent-escapes ':', '/', '?', '&' and '=' so the whole URL
            // stays one query value. forceLoad true makes a full browser load instead of
            // client-side routing.
            NavigationManager.NavigateTo($"Account/Login?returnUrl={Uri.EscapeDataString(NavigationManager.Uri)}", true);
        }

    }
}
