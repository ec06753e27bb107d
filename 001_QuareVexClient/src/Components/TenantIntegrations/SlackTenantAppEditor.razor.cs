/*
 * Edits the ApiToken field of a SlackTypeModel with a single text input. The input writes typed
 * text straight into the model object the parent passed, and the component exposes no callback to
 * tell the parent about the change.
 */
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using QuareVex.Shared.Models.TenantIntegrationTypeModels;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace QuareVex.Client.Components.TenantIntegrations
{
    [InteractiveWebAssemblyWithoutPrerendering]
    public class SlackTenantAppEditor : ComponentBase
    {
        [Parameter] public SlackTypeModel TypeModel { get; set; }
        [Inject] private StateContainer StateContainer { get; set; }
        [Inject] private IAuthorizationService AuthService { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // Defers to ComponentBase only; the component loads no data and keeps no state of its
            // own.
            await base.OnInitializedAsync();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            builder.AddAttribute(2, "style", "margin-top: 8px;");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "col-md");
            builder.OpenComponent<HxInputText>(5);
            builder.AddComponentParameter(6, "Label", "API Token");
            // TypeModel must be non-null before the first render, because its ApiToken is read
            // here directly.
            builder.AddComponentParameter(7, "Value", TypeModel.ApiToken);
            // Creating the callback with this as receiver makes the component re-render after the
            // assignment. The ValueExpression below lets validation messages attach to ApiToken.
            builder.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<string>(this, value => TypeModel.ApiToken = value));
            builder.AddComponentParameter(9, "ValueExpression", (Expression<Func<string>>)(() => TypeModel.ApiToken));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
