// Stand-in for Telerik UI for Blazor (not served by any registry): the editor's toolbar tools and commands; the textarea editor stand-in draws them as its toolbar, each named by its title or its spaced type name.
namespace Telerik.Blazor.Components
{
    public interface IEditorTool
    {
        string Name { get; }
    }
}

namespace Telerik.Blazor.Components.Editor
{
    public class ButtonTool : IEditorTool
    {
        public virtual string Name => Title ?? System.Text.RegularExpressions.Regex.Replace(GetType().Name, "(?<=[a-z])(?=[A-Z])", " ");
        public string? Title { get; set; }
        public Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs> OnClick { get; set; }
        public Telerik.SvgIcons.ISvgIcon? Icon { get; set; }
    }

    public class HtmlCommandArgs(string commandName, string value)
    {
        public string CommandName { get; } = commandName;
        public string Value { get; } = value;
    }

    public class EditorButtonGroup : IEditorTool
    {
        public EditorButtonGroup(params ButtonTool[] tools) => Tools = tools;

        public ButtonTool[] Tools { get; }

        public string Name => string.Join(", ", Tools.Select(t => t.Name));
    }

    public class Bold : ButtonTool { }
    public class Italic : ButtonTool { }
    public class Underline : ButtonTool { }
    public class OrderedList : ButtonTool { }
    public class UnorderedList : ButtonTool { }
    public class CreateLink : ButtonTool { }
    public class Unlink : ButtonTool { }
}
