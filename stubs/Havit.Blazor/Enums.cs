// Stand-in for Havit Blazor (not served by any registry): the option enums of the components and their Bootstrap class names.
namespace Havit.Blazor.Components.Web.Bootstrap;

public enum ButtonSize { Regular, Small, Large, ExtraSmall }
public enum ModalSize { Regular, Small, Large, ExtraLarge, Default }
public enum ModalBackdrop { True, False, Static }
public enum ModalFullscreen { Disabled, Always, SmallDown, MediumDown, LargeDown, ExtraLargeDown, ExtraExtraLargeDown }
public enum OffcanvasSize { Regular, Small, Large }
public enum OffcanvasBackdrop { True, False, Static }
public enum OffcanvasPlacement { End, Start, Top, Bottom }
public enum ToastContainerPosition { TopRight, TopLeft, BottomRight, BottomLeft }
public enum BadgeType { Regular, RoundedPill }
public enum NavVariant { Standard, Tabs, Pills, Underline }
public enum TabPanelRenderMode { ActiveTabOnly, AllTabs, LazyWithPersistedState, DefaultContentOnly, InitializedVisible }
public enum ValidationMessageMode { Regular, None }
public enum BindEvent { OnChange, OnInput }
public enum InputSize { Regular, Small, Large }
public enum InputType { Text, Email, Password, Search, Tel, Url }
public enum SpinnerSize { Regular, Small }
public enum TabPanelVariant { Standard, Card }
public enum LabelType { Regular, Floating }
public enum TooltipPlacement { Auto, Top, Bottom, Left, Right }

internal static class Css
{
    public static string Name(this ThemeColor color) => color.ToString().ToLowerInvariant();

    public static string Join(params string?[] classes) => string.Join(" ", classes.Where(c => !string.IsNullOrWhiteSpace(c)));
}
