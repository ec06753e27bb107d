using QuareVex.Shared.Entities.Examples;
using Telerik.Blazor.Components;

namespace QuareVex.Client.Components.Global;

public partial class ShareToSlackModal {
}
