/*
 * Edits the fields of an AzureDevOpsTypeModel in place. It shows an organization name text box, a
 * link button that opens a server authorization route in a new tab, and a text box for the
 * authorize result. Both inputs write typed values straight into the model object the parent
 * passed. The parent therefore sees changes without needing a callback of its own.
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
    public class AzureDevOpsTenantAppEditor : ComponentBase
    {
        [Parameter] public AzureDevOpsTypeModel TypeModel { get; set; }
        [Inject] private StateContainer StateContainer { get; set; }
        [Inject] private IAuthorizationService AuthService { get; set; }

        /// <summary>
        /// Only defers to ComponentBase, so initialization sets up nothing of its own.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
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
            builder.AddComponentParameter(6, "Label", "Organization Name");
            // TypeModel is dereferenced here, so the parent must supply a non-null model before
            // the first render.
            builder.AddComponentParameter(7, "Value", TypeModel.OrganizationName);
            // The callback assigns into the shared model. Because it is created with this as
            // receiver, the component re-renders afterwards.
            builder.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<string>(this, value => TypeModel.OrganizationName = value));
            builder.AddComponentParameter(9, "ValueExpression", (Expression<Func<string>>)(() => TypeModel.OrganizationName));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // Static HTML with a fixed relative link. This component reads nothing back from the
            // opened tab, so the field below changes only through typing or through the parent's
            // model.
            builder.AddMarkupContent(10,
                "<div class=\"row\" style=\"margin-top: 8px;\"><div class=\"col-md\">" +
                "<a href=\"/api/DevOpAuthentication/Authorize\" target=\"_blank\" class=\"btn btn-primary\">Authorize</a>" +
                "</div></div>");

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "row");
            builder.AddAttribute(13, "style", "margin-top: 8px;");
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "col-md");
            builder.OpenComponent<HxInputText>(16);
            builder.AddComponentParameter(17, "Label", "Authorize Result");
            builder.AddComponentParameter(18, "Value", TypeModel.VsoAccessTokenData);
            builder.AddComponentParameter(19, "ValueChanged", EventCallback.Factory.Create<string>(this, value => TypeModel.VsoAccessTokenData = value));
            builder.AddComponentParameter(20, "ValueExpression", (Expression<Func<string>>)(() => TypeModel.VsoAccessTokenData));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
