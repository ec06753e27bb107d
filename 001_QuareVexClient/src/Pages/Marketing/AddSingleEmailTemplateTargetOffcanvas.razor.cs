/*
 * Offcanvas form that adds one target to an email template. AddEditAsync binds a new model to the
 * given template id and shows the panel. A valid submit posts it, and on HTTP 200 the panel hides
 * and the parent is notified.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using QuareVex.Client.Services.Api.Marketing;
using QuareVex.Shared.Models.Marketing;

namespace QuareVex.Client.Pages.Marketing;

public partial class AddSingleEmailTemplateTargetOffcanvas
{
    [Inject] private IHxMessengerService MessengerService { get; set; }
    [Inject] private MarketingService MarketingService { get; set; }

    private HxOffcanvas _offcanvas;
    private EmailTemplateTargetEditModel _model;

    [Parameter]
    public EventCallback TargetSaved { get; set; }

    public async Task AddEditAsync(string templateId)
    {
        // The template id is fixed when the panel opens, so every target created from this panel
        // belongs to the template the caller passed in.
        _model = new EmailTemplateTargetEditModel { TemplateId = templateId };
        await _offcanvas.ShowAsync();
        StateHasChanged();
    }

    private async Task OnValidSubmit()
    {
        var res = await MarketingService.CreateEmailTemplateTarget(_model);
        if (res.StatusCode == System.Net.HttpStatusCode.OK)
        {
            await _offcanvas.HideAsync();
            // The parent callback is awaited before the success toast is queued, so an exception
            // in the parent's handler stops the message from showing.
            await TargetSaved.InvokeAsync();
            MessengerService.AddInformation("Target added successfully");
        }
        else
        {
            MessengerService.AddError("Error saving target");
        }
    }
}
