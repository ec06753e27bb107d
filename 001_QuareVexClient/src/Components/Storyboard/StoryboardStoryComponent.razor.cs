using QuareVex.Client.Mappers;
using QuareVex.Client.Services.ApiServices;
using QuareVex.Client.Services.EmailServices;
using QuareVex.Shared.Entities.CustomEntities;
using Telerik.Blazor.Components;

namespace QuareVex.Client.Components.Storyboard;

public partial class StoryboardStoryComponent
{
}
