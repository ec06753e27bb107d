using QuareVex.Client.Mappers;
using QuareVex.Client.Services.ApiServices;
using QuareVex.Client.Services.EmailServices;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Entities.CustomEntities;
using QuareVex.Shared.Entities.Examples;
using QuareVex.Shared.Entities.Views;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.DataSource;
using Telerik.DataSource.Extensions;
using IconName = Havit.Blazor.Components.Web.Bootstrap.IconName;

namespace QuareVex.Client.Components.Employees;

public partial class EmployeeResourceComponent {
}
