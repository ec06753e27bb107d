using Blazored.LocalStorage;
using QuareVex.Client.Services.ApiServices;
using QuareVex.Client.Services.EmailServices;
using QuareVex.Shared.Entities;

namespace QuareVex.Client.Pages.Administration.Employees;

public partial class EmployeeEditOffcanvas {
}
