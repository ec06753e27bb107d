using QuareVex.Client.Services.ApiServices;
using QuareVex.Client.Services.EmailServices;
using QuareVex.Shared.Entities.Examples;
using Telerik.Blazor.Components;

namespace QuareVex.Client.Components.Global;

public partial class ShareToSlackModal {
}
