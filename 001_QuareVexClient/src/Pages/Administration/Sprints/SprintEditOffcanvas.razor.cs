using QuareVex.Client.Services.ApiServices;
using QuareVex.Shared.Entities;

namespace QuareVex.Client.Pages.Administration.Sprints;

public partial class SprintEditOffcanvas : IOffcanvas<Sprint> {
}
