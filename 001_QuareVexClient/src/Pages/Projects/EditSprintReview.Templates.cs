using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace QuareVex.Client.Pages.Projects;

public partial class EditSprintReview
{
    // The status cell of the current and the next sprint's story grids: both draw _storyStatusTemplate for their row.
    private class CurrentSprintStoryStatusTemplate
    {
        public object context;

        public void Render(RenderTreeBuilder builder) => _storyStatusTemplate(context)(builder);
    }

    private class NextSprintStoryStatusTemplate : CurrentSprintStoryStatusTemplate
    {
    }

    // The page runs in WebAssembly, without prerendering.
    private sealed class __PrivateComponentRenderModeAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(prerender: false);
    }
}
