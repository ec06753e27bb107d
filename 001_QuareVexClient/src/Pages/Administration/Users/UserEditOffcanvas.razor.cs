using QuareVex.Client.Components.Calendars;
using QuareVex.Client.Services.EmailServices;
using QuareVex.Shared.Entities;

namespace QuareVex.Client.Pages.Administration.Users;

public partial class UserEditOffcanvas {
}
