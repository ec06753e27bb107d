// Stand-in for Telerik UI for Blazor (not served by any registry): option enums, the service registration and the types the client only names.
using Microsoft.AspNetCore.Components;

namespace Telerik.Blazor
{
    public enum GridSelectionMode { None, Single, Multiple }
    public enum GridFilterMode { None, FilterRow, FilterMenu }
    public enum GridEditMode { None, Incell, Inline, Popup }
    public enum GridSelectAllMode { Current, All }
    public enum ColumnTextAlign { Left, Center, Right }
    public enum EditorEditMode { Iframe, Div }
}

namespace Telerik.Blazor.Components
{
    public enum UploadOperationType { Upload, Remove, Save }
    public enum LoaderPosition { Top, Start, End }
    public enum LoaderType { Pulsing, InfiniteSpinner, ConvergingSpinner }
}

namespace Telerik.Blazor.Components
{
    // Named by the client (a field, a saved layout) but never shown by the frame or the Clients pages.
    public class TelerikNotification : ComponentBase { }

    public class TileLayoutState { }

    public class TelerikTooltip : ComponentBase { }
}

namespace Microsoft.Extensions.DependencyInjection
{
    public static class TelerikServiceCollectionExtensions
    {
        // The stand-in's components need no services of their own.
        public static IServiceCollection AddTelerikBlazor(this IServiceCollection services) => services;
    }
}
