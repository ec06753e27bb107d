using QuareVex.Client.Services.ApiServices;
using QuareVex.Shared.Entities;

namespace QuareVex.Client.Pages.Administration.Employees;

public partial class EmployeeResourceAllocationEditOffcanvas : IOffcanvas<EmployeeResourceAllocation> {
}
