// Stand-in for Telerik UI for Blazor (not served by any registry): the editor's toolbar tools; the textarea editor stand-in lists the tools' names as its toolbar hint.
namespace Telerik.Blazor.Components
{
    public interface IEditorTool
    {
        string Name { get; }
    }
}

namespace Telerik.Blazor.Components.Editor
{
    public abstract class ButtonTool : IEditorTool
    {
        public virtual string Name => GetType().Name;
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
