/*
 * Describes one context menu entry, optionally a separator, with nested child entries in Items.
 */
using Telerik.SvgIcons;

namespace QuareVex.Client.Modals;

public class ContextMenuItem
{
    public string Text { get; set; }
    public string CommandName { get; set; }
    public ISvgIcon Icon { get; set; }
    public bool Separator { get; set; }
    
    public List<ContextMenuItem> Items { get; set; }
}
