// Stand-in for Telerik UI for Blazor (not served by any registry): which fields a tree level's text, children, id and parent id are read from.
using Microsoft.AspNetCore.Components;

namespace Telerik.Blazor.Components;

public class TreeViewBinding : ComponentBase
{
    [CascadingParameter] private TelerikTreeView? TreeView { get; set; }
    [Parameter] public int? Level { get; set; }
    [Parameter] public string TextField { get; set; } = "Text";
    [Parameter] public string ItemsField { get; set; } = "Items";
    [Parameter] public string IdField { get; set; } = "Id";
    [Parameter] public string? ParentIdField { get; set; }

    protected override void OnInitialized() => TreeView?.Add(this);
}

public enum TreeViewCheckBoxMode { None, Single, Multiple }

public class TreeViewExpandEventArgs
{
    public object? Item { get; set; }
    public bool Expanded { get; set; }
}

public class TreeViewItemClickEventArgs
{
    public object? Item { get; set; }
}
