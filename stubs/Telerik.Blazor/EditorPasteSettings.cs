// Stand-in for Telerik UI for Blazor (not served by any registry): the editor's paste clean-up options; the textarea stand-in pastes plain text.
using Microsoft.AspNetCore.Components;

namespace Telerik.Blazor.Components;

public class EditorPasteSettings : ComponentBase
{
    [Parameter] public bool ConvertMsLists { get; set; }
    [Parameter] public bool RemoveMsClasses { get; set; }
    [Parameter] public bool RemoveMsStyles { get; set; }
    [Parameter] public bool RemoveHtmlComments { get; set; }
    [Parameter] public bool RemoveAllAttributes { get; set; }
}
