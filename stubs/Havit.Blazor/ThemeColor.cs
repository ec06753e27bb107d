// Stand-in for Havit Blazor (not served by any registry): the Bootstrap theme colours.
namespace Havit.Blazor.Components.Web.Bootstrap;

public enum ThemeColor
{
    None, Primary, Secondary, Success, Danger, Warning, Info, Light, Dark
}
