/*
 * Lets a page write a timestamped string into the shared StateContainer and re-render whenever
 * that container raises OnChange. The handler is attached in OnInitialized and detached in
 * Dispose, so those two must stay paired.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using QuareVex.Client.Layouts;

namespace QuareVex.Client.Pages.Developer.Examples
{
    [Layout(typeof(MainLayout))]
    [Route("/developer/examples/firststatecontainer")]
    public partial class FirstStateContainer : IDisposable
    {
        [Inject]
        private NavigationManager NavigationManager { get; set; } = default!;

        [Inject]
        private StateContainer StateContainer { get; set; } = default!;

        [Inject]
        private IAuthorizationService AuthService { get; set; } = default!;

        protected override void OnInitialized()
        {
            // Subscribing here means a change made through the container by any component also
            // re-renders this one.
            StateContainer.OnChange += StateHasChanged;
        }

        private void ChangePropertyValue()
        {
            StateContainer.Property =
                $"New value set in the State " +
                $"Container Example component: {DateTime.Now}";
        }

        /// <summary>
        /// Removing the handler stops the container's delegate from still holding this disposed
        /// component.
        /// </summary>
        public void Dispose() =>
            StateContainer.OnChange -= StateHasChanged;

    }
}
