// Stand-in for Havit Blazor (not served by any registry): icons; a BootstrapIcon renders as the bootstrap-icons font class.
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Havit.Blazor.Components.Web.Bootstrap;

namespace Havit.Blazor.Components.Web
{
    public abstract class IconBase
    {
        internal abstract string CssClass { get; }
    }
}

namespace Havit.Blazor.Components.Web.Bootstrap
{
    public class BootstrapIcon : IconBase
    {
        private readonly string _name;

        private BootstrapIcon(string name) => _name = name;

        internal override string CssClass => "bi bi-" + _name;

        // The member name in kebab case is the bootstrap-icons name, e.g. PencilFill -> pencil-fill.
        private static BootstrapIcon Get([CallerMemberName] string name = "")
            => new(Regex.Replace(name, "(?<=[a-z0-9])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])", "-").ToLowerInvariant());

        /// <summary>
        /// Only these icons are defined here, while Havit's BootstrapIcon has a property for every
        /// bootstrap-icons glyph, so an icon name missing from this list builds against Havit but
        /// not against this stub.
        /// </summary>
        public static BootstrapIcon ArrowDown => Get(); public static BootstrapIcon ArrowRepeat => Get(); public static BootstrapIcon ArrowUp => Get(); public static BootstrapIcon Bell => Get();
        public static BootstrapIcon BinocularsFill => Get(); public static BootstrapIcon Book => Get(); public static BootstrapIcon Box => Get(); public static BootstrapIcon Bucket => Get();
        public static BootstrapIcon Bug => Get(); public static BootstrapIcon Building => Get(); public static BootstrapIcon CalendarCheck => Get(); public static BootstrapIcon CardList => Get();
        public static BootstrapIcon Cash => Get(); public static BootstrapIcon Chat => Get(); public static BootstrapIcon ChatDotsFill => Get(); public static BootstrapIcon ChatFill => Get();
        public static BootstrapIcon ChatLeftDots => Get(); public static BootstrapIcon CheckCircle => Get(); public static BootstrapIcon CheckCircleFill => Get(); public static BootstrapIcon CheckSquare => Get();
        public static BootstrapIcon CheckSquareFill => Get(); public static BootstrapIcon Clipboard => Get(); public static BootstrapIcon Clock => Get(); public static BootstrapIcon CloudArrowDown => Get();
        public static BootstrapIcon CloudDownload => Get(); public static BootstrapIcon CloudDownloadFill => Get(); public static BootstrapIcon CloudUpload => Get(); public static BootstrapIcon CloudUploadFill => Get();
        public static BootstrapIcon CodeSlash => Get(); public static BootstrapIcon Columns => Get(); public static BootstrapIcon Copy => Get(); public static BootstrapIcon CurrencyDollar => Get();
        public static BootstrapIcon Dash => Get(); public static BootstrapIcon Database => Get(); public static BootstrapIcon DoorClosed => Get(); public static BootstrapIcon DoorOpen => Get();
        public static BootstrapIcon Envelope => Get(); public static BootstrapIcon EnvelopeAt => Get(); public static BootstrapIcon EnvelopeExclamation => Get(); public static BootstrapIcon Eye => Get();
        public static BootstrapIcon EyeFill => Get(); public static BootstrapIcon EyeSlash => Get(); public static BootstrapIcon FileEarmarkText => Get(); public static BootstrapIcon FileEarmarkTextFill => Get();
        public static BootstrapIcon FilePdf => Get(); public static BootstrapIcon FilePlus => Get(); public static BootstrapIcon Floppy => Get(); public static BootstrapIcon Gear => Get();
        public static BootstrapIcon Git => Get(); public static BootstrapIcon Globe => Get(); public static BootstrapIcon Google => Get(); public static BootstrapIcon GraphUp => Get();
        public static BootstrapIcon InfoCircle => Get(); public static BootstrapIcon InfoSquareFill => Get(); public static BootstrapIcon Lightning => Get(); public static BootstrapIcon Link => Get();
        public static BootstrapIcon ListCheck => Get(); public static BootstrapIcon ListColumnsReverse => Get(); public static BootstrapIcon LockFill => Get(); public static BootstrapIcon Paperclip => Get();
        public static BootstrapIcon PenFill => Get(); public static BootstrapIcon Pencil => Get(); public static BootstrapIcon PencilFill => Get(); public static BootstrapIcon People => Get();
        public static BootstrapIcon PeopleFill => Get(); public static BootstrapIcon Person => Get(); public static BootstrapIcon PersonFillLock => Get(); public static BootstrapIcon PersonRolodex => Get();
        public static BootstrapIcon PersonWalking => Get(); public static BootstrapIcon PlayCircle => Get(); public static BootstrapIcon Plus => Get(); public static BootstrapIcon PlusCircle => Get();
        public static BootstrapIcon PlusCircleFill => Get(); public static BootstrapIcon Printer => Get(); public static BootstrapIcon QuestionCircle => Get(); public static BootstrapIcon Receipt => Get();
        public static BootstrapIcon ReceiptCutoff => Get(); public static BootstrapIcon Recycle => Get(); public static BootstrapIcon Rocket => Get(); public static BootstrapIcon RocketTakeoff => Get();
        public static BootstrapIcon RocketTakeoffFill => Get(); public static BootstrapIcon Save2 => Get(); public static BootstrapIcon Search => Get(); public static BootstrapIcon Send => Get();
        public static BootstrapIcon SendFill => Get(); public static BootstrapIcon SignStop => Get(); public static BootstrapIcon Speedometer => Get(); public static BootstrapIcon Star => Get();
        public static BootstrapIcon StarFill => Get(); public static BootstrapIcon Table => Get(); public static BootstrapIcon ThreeDots => Get(); public static BootstrapIcon TicketPerforated => Get();
        public static BootstrapIcon TicketPerforatedFill => Get(); public static BootstrapIcon Translate => Get(); public static BootstrapIcon Trash => Get(); public static BootstrapIcon TrashFill => Get();
        public static BootstrapIcon Unlock => Get(); public static BootstrapIcon WindowStack => Get(); public static BootstrapIcon XCircleFill => Get(); public static BootstrapIcon XLg => Get();
    }
}
