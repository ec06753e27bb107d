// Stand-in for Telerik.SvgIcons (not served by any registry): the named icons the client hands to Telerik components.
namespace Telerik.SvgIcons;

public interface ISvgIcon
{
    string Name { get; }
}

public class SvgIcon : ISvgIcon
{
    private SvgIcon(string name) => Name = name;

    public string Name { get; }

    public static SvgIcon ClipboardCode { get; } = new("clipboard-code");
    public static SvgIcon Copy { get; } = new("copy");
    public static SvgIcon Export { get; } = new("export");
    public static SvgIcon File { get; } = new("file");
    public static SvgIcon Folder { get; } = new("folder");
    public static SvgIcon InfoCircle { get; } = new("info-circle");
}
