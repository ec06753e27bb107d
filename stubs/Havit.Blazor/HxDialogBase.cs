// Stand-in for Havit Blazor (not served by any registry): what HxModal and HxOffcanvas share: templates, show/hide and the close triggers.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace Havit.Blazor.Components.Web.Bootstrap;

public abstract class HxDialogBase : ComponentBase
{
    [Parameter] public string? Title { get; set; }
    [Parameter] public RenderFragment? HeaderTemplate { get; set; }
    [Parameter] public RenderFragment? BodyTemplate { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }
    [Parameter] public RenderFragment? FooterTemplate { get; set; }
    [Parameter] public bool? ShowCloseButton { get; set; }
    [Parameter] public bool? CloseOnEscape { get; set; }
    [Parameter] public string? CssClass { get; set; }
    [Parameter] public EventCallback OnShown { get; set; }
    [Parameter] public EventCallback OnClosed { get; set; }

    protected bool Opened { get; private set; }

    public async Task ShowAsync()
    {
        Opened = true;
        await InvokeAsync(StateHasChanged);
        // OnShown fires right after the re-render here, whereas Havit Blazor raises it from
        // Bootstrap's shown event, after the show transition.
        await OnShown.InvokeAsync();
    }

    public async Task HideAsync()
    {
        if (!Opened)
        {
            return;
        }
        Opened = false;
        await InvokeAsync(StateHasChanged);
        await OnClosed.InvokeAsync();
    }

    protected Task OnKeyDown(KeyboardEventArgs e) => e.Key == "Escape" && CloseOnEscape != false ? HideAsync() : Task.CompletedTask;
}
