/*
 * Partial Edit page logic that recomputes the statement-of-work totals and loads the stories that
 * can still be picked for an epic. UpdateComputation reads the page's shared _model, _epics and
 * _selectedSowStories fields. It fills the total fields for the billing type of the model, then
 * restyles the floating header according to whether the selected stories match the model's stored
 * story ids. RetrieveEpicStoryModels fills the epic story selector from ProjectService, leaving
 * out stories that any epic already holds.
 */
using Havit.Blazor.Components.Web;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using QuareVex.Client.Extensions;
using Microsoft.AspNetCore.Authorization;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Billables;
using QuareVex.Client.Services.Api.Clients;
using QuareVex.Client.Services.Api.Content;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Client.Services.Api.Sprints;
using QuareVex.Client.Services.Api.StatementsOfWork;
using QuareVex.Client.Services.Api.Utilities;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.Billables;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.StatementsOfWork;
using System.Linq.Expressions;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace QuareVex.Client.Pages.StatementsOfWork
{
    public partial class Edit
    {
        [Inject]
        private ContentService ContentService { get; set; } = default!;

        [Inject]
        private UtilitiesService UtilitiesService { get; set; } = default!;

        [Inject]
        private BillablesService BillablesService { get; set; } = default!;







        [Inject]
        private StateContainer StateContainer { get; set; } = default!;

        [Inject]
        private IAuthorizationService AuthService { get; set; } = default!;

        private async Task UpdateComputation()
        {
            // The header stays hidden while totals are rebuilt, and stays hidden if the method
            // throws before it is made visible again.
            _floatStyle = "visibility: hidden;";
            this.StateHasChanged();

            try
            {
                // With no billing type set, the totals keep their previous values and the header
                // stays hidden.
                if (_model?.BillingTypeId is not null)
                {
                    // Every total is reset first, so only the matched branch's values remain; an
                    // unrecognised billing type leaves them all at zero.
                    _totalEstimatedHours = 0;
                    _totalEstimatedCost = 0;
                    _totalAdjustedHours = 0;
                    _totalAdjustedCost = 0;

                    _totalEstimatedCost = 0;
                    _totalPerSprintCost = 0;
                    _totalPerSprintHours = 0;
                    _totalNumberOfSprints = 0;

                    switch (_model.BillingTypeId)
                    {
                        case "e62cd35f-bbf6-4968-a249-919c8133006e":
                            {
                                _totalEstimatedCost = _epics.Sum(x => x.EstimatedCost);
                                _totalNumberOfSprints = _epics.Sum(x => x.EstimatedNumberOfSprints);
                                break;
                            }
                        case "9e6405fc-6dd2-4800-b8b2-c9ad98ce31c2":
                            {
                                _totalEstimatedHours = _selectedSowStories.Sum(x => x.EstimatedHours);
                                // A null HourlyRate throws here, and the catch below only logs it.
                                _totalEstimatedCost = _totalEstimatedHours * _model.HourlyRate!.Value;

                                _totalAdjustedHours = _selectedSowStories.Sum(x => x.ActualHours);
                                _totalAdjustedCost = _totalAdjustedHours * _model.HourlyRate!.Value;
                                break;
                            }
                        case "d28dd11b-9fdc-4c56-a435-32ec28362004":
                            {
                                _totalEstimatedCost = _model.FixedBillingAmount;
                                _totalNumberOfSprints = (decimal?)(_model.FixedBillingNumberOfSprints);
                                break;
                            }
                        case "27f67375-f1da-4e2d-9fdd-b4179c8618a9":
                            {
                                _totalPerSprintCost = _model.PerSprintBillingAmount;
                                _totalNumberOfSprints = (decimal?)(_model.PerSprintBillingNumberOfSprints);

                                // Lifted nullable multiplication: 5000 per sprint over 4 sprints
                                // gives 20000, and a null on either side gives null.
                                _totalEstimatedCost = _model.PerSprintBillingAmount * (decimal?)(_model.PerSprintBillingNumberOfSprints);
                                break;
                            }
                        case "c20e9405-f60d-419a-985f-dec5e973c545":
                            {
                                _totalPerSprintHours = (decimal?)(_model.LeasedHoursPerSprint);

                                // With a rate of 100 and 40 hours per sprint, the per-sprint cost
                                // is 4000; the overall estimated cost stays 0 in this branch.
                                _totalPerSprintCost = _model.LeasedHoursHourlyRate * (decimal?)(_model.LeasedHoursPerSprint);
                                break;
                            }
                    }

                    var existingStoryIds = _model.SelectedStoryIds;
                    var currentStoryIds = _selectedSowStories.Select(x => x.StoryId).ToList();
                    // Except works as a set difference both ways, so order and duplicates are
                    // ignored. Stored {A,B} against selected {B,C} gives {A} and {C}, which
                    // selects the danger style.
                    var extrasInLeft = existingStoryIds.Except(currentStoryIds).ToList();
                    var extrasInRight = currentStoryIds.Except(existingStoryIds).ToList();

                    _floatClass = !(extrasInLeft.Any() || extrasInRight.Any())
                        ? "shadow-sm position-fixed end-0 top-0 bg-primary text-white sow-header"
                        : "shadow-sm position-fixed end-0 top-0 bg-danger text-white sow-header";

                    _floatStyle = "visibility: visible;";
                    this.StateHasChanged();
                }
            }
            catch (Exception e)
            {
                // Errors are only written to the console, so some totals may already have been
                // changed when this runs.
                Console.WriteLine(e.Message);
            }
        }

        public async Task RetrieveEpicStoryModels(string? epicId)
        {
            // The chosen epic id is stored even when it is null, which clears the selection.
            _selectedProjectEpicId = epicId;

            // Should we enable the project epic story selector?
            // To get this result, the method must first check if other stories already are occupied
            // by another epic
            if (epicId != null)
            {
                var existingStoryIds = new List<string>();

                // First, gather all existing story ids from current epic list
                foreach (var epic in _epics)
                {
                    // Null epics or epics without stories contribute no ids.
                    existingStoryIds.AddRange(epic?.Stories?.Select(x => x.ProjectStoryId) ?? Enumerable.Empty<string>());
                }

                // Second, retrieve existing stories list ONLY if the existing story is not already in the list.
                _projectEpicStories = (await ProjectService.GetProjectEpicStorySelectors(epicId))
                    ?.Where(s => !existingStoryIds.Contains(s.Value)).ToList();

                // If the service returns null, the count is null and the comparison is false, so
                // the selector stays disabled.
                _projectStoriesEnabled = _projectEpicStories?.Count > 0;

                // All remaining stories start out selected. If epics already hold S1 and the
                // service offers S1 and S2, only S2 is listed and selected.
                _selectedProjectEpicStoryIds = _projectEpicStories?.Select(x => x.Value).ToList();
            }
            else
            {
                // Clearing the epic empties the selector and disables it.
                _projectEpicStories = null;
                _selectedProjectEpicStoryIds = null;
                _projectStoriesEnabled = false;
            } 
        }
    }
}
