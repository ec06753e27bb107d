using QuareVex.Client.Components.Clients.ReleaseManagementComponents;
using QuareVex.Shared.Entities;

namespace QuareVex.Client.Pages.Administration.Environments;

public partial class EnvironmentEditOffcanvas {
  
}
