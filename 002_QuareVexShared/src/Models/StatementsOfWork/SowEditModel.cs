/*
 * Binds the statement-of-work edit form, with validation on its required fields. It also holds the
 * per-type billing options, the stories picked as JSON text and the two signatures. ToEntity turns
 * the form into a StatementOfWork entity.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json;
using QuareVex.Shared.Entities;

namespace QuareVex.Shared.Models.StatementsOfWork;

public class SowEditModel
{
    public string Id { get; set; }
    [Required(ErrorMessage = "Title is required")]
    public string Title { get; set; }
    public string SowNumber { get; set; }
    public string Description { get; set; }
    public string InternalNote { get; set; }
    [Required(ErrorMessage = "Client is required")]
    public string ClientId { get; set; }
    [Required(ErrorMessage = "Project is required")]
    public string ProjectId { get; set; }
    public DateTime? StartDate { get; set; }
    public string StartingSprintId { get; set; }
    [Required(ErrorMessage = "Status is required")]
    public string StatusId { get; set; }
    [Required(ErrorMessage = "Type is required")]
    public string TypeId { get; set; }

    // Billing info
    [Required(ErrorMessage = "Please select a billing type")]
    public string BillingTypeId { get; set; }
    /// <summary>
    /// Each billing type has its own amount, sprint-count or hours fields. All are nullable so that
    /// unused ones can stay empty.
    /// </summary>
    public decimal? PerSprintBillingAmount { get; set; }
    public int? PerSprintBillingNumberOfSprints { get; set; }
    public decimal? FixedBillingAmount { get; set; }
    public int? FixedBillingNumberOfSprints { get; set; }
    public int? LeasedHoursPerSprint { get; set; }
    public decimal? LeasedHoursHourlyRate { get; set; }

    public decimal? HourlyRate { get; set; }
    public bool UseAdjustedHours { get; set; }

    // Stories
    public string SelectedStoryIdsJson { get; set; }
    /// <summary>
    /// Each read parses SelectedStoryIdsJson again and returns a new list, so changing the returned
    /// list does not change the model. To change the selection, set SelectedStoryIdsJson.
    /// </summary>
    public List<string> SelectedStoryIds
    {
        get
        {
            if (SelectedStoryIdsJson != null)
            {
                // For example, ["a","b"] yields two ids. Text that is not valid JSON throws
                // JsonException, and the JSON literal null yields null rather than an empty list.
                return JsonSerializer.Deserialize<List<string>>(SelectedStoryIdsJson);
            }

            // If the JSON text is null, the getter returns an empty list, so a form with no
            // selection still gives a usable list.
            return new List<string>();
        }
    }

    //signatures
    public StatementOfWorkSignature ObnoliaSignature { get; set; }
    public StatementOfWorkSignature ClientSignature { get; set; }

    /// <summary>
    /// Copies the scalar fields one to one, with StartDate going unchanged into StartDateUtc.
    /// SowNumber, UseAdjustedHours, the selected story ids and both signatures are not carried into
    /// the entity.
    /// </summary>
    public StatementOfWork ToEntity()
    {
        return new StatementOfWork
        {
            Id = Id,
            Title = Title,
            Description = Description,
            InternalNote = InternalNote,
            ClientId = ClientId,
            ProjectId = ProjectId,
            StartDateUtc = StartDate,
            StartingSprintId = StartingSprintId,
            StatusId = StatusId,
            TypeId = TypeId,
            HourlyRate = HourlyRate,
            BillingTypeId = BillingTypeId,
            PerSprintBillingAmount = PerSprintBillingAmount,
            FixedBillingAmount = FixedBillingAmount,
            PerSprintBillingNumberOfSprints = PerSprintBillingNumberOfSprints,
            FixedBillingNumberOfSprints = FixedBillingNumberOfSprints,
            LeasedHoursPerSprint = LeasedHoursPerSprint,
            LeasedHoursHourlyRate = LeasedHoursHourlyRate
        };
    }
}
