/*
 * Offcanvas form that creates an email campaign. A caller opens it with AddEditAsync, which binds
 * a new model and shows the panel. A valid submit sends the model to the marketing service; on
 * HTTP 200 it closes the panel, shows a toast and passes the response body to the parent as the
 * new id.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using QuareVex.Client.Services.Api.Marketing;
using QuareVex.Shared.Models.Marketing;

namespace QuareVex.Client.Pages.Marketing;

public partial class AddEmailCampaignOffcanvas
{
    [Inject] private IHxMessengerService MessengerService { get; set; }
    [Inject] private MarketingService MarketingService { get; set; }

    private HxOffcanvas _offcanvas;
    private EmailTemplateEditModel _model;

    /// <summary>
    /// Raised with the id of the campaign just created.
    /// </summary>
    [Parameter]
    public EventCallback<string> TemplateSaved { get; set; }

    public async Task AddEditAsync()
    {
        // A new model is created on every open, so values typed during an earlier, cancelled entry
        // never carry over.
        _model = new EmailTemplateEditModel();
        await _offcanvas.ShowAsync();
        StateHasChanged();
    }

    private async Task OnValidSubmit()
    {
        var res = await MarketingService.CreateEmailTemplate(_model);
        // Only HTTP 200 counts as success. Any other status, including other 2xx codes, shows the
        // error toast and leaves the panel open with the entered values.
        if (res.StatusCode == System.Net.HttpStatusCode.OK)
        {
            await _offcanvas.HideAsync();
            MessengerService.AddInformation("Campaign added successfully");
            await TemplateSaved.InvokeAsync(await res.Content.ReadAsStringAsync());
        }
        else
        {
            MessengerService.AddError("Error saving campaign");
        }
    }
}
