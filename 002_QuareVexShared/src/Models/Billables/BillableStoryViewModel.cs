using QuareVex.Shared.Entities;

namespace QuareVex.Shared.Models.Billables
{
    /// <summary>
    ///     BillableStoryViewModel
    /// </summary>
    public class BillableStoryViewModel
    {
        //properties

        /// <summary>
        ///     StoryId
        /// </summary>
        public string StoryId { get; set; }

        /// <summary>
        ///     StoryNumber
        /// </summary>
        public long? StoryNumber { get; set; }
        /// <summary>
        /// StoryName
        /// </summary>
        public string StoryName { get; set; }

        /// <summary>
        ///     ProjectId
        /// </summary>
        public string ProjectId { get; set; }

        /// <summary>
        /// ProjectName
        /// </summary>
        public string ProjectName { get; set; }

        /// <summary>
        ///     EpicId
        /// </summary>
        public string EpicId { get; set; }

        /// <summary>
        /// EpicName
        /// </summary>
        public string EpicName { get; set; }
        /// <summary>
        ///     CompletedSprintId
        /// </summary>
        public string CompletedSprintId { get; set; }

        /// <summary>
        /// CompletedSprintName
        /// </summary>
        public string CompletedSprintName { get; set; }
        /// <summary>
        ///     ClientId
        /// </summary>
        public string ClientId { get; set; }

        /// <summary>
        /// ClientName
        /// </summary>
        public string ClientName { get; set; }
        /// <summary>
        ///     ClientHourlyRate
        /// </summary>
        public decimal? ClientHourlyRate { get; set; }

        /// <summary>
        ///     AssignedToId
        /// </summary>
        public string AssignedToId { get; set; }

        /// <summary>
        /// AssignedToName
        /// </summary>
        public string AssignedToName { get; set; }
        /// <summary>
        ///     EstimatedHours
        /// </summary>
        public decimal? EstimatedHours { get; set; }

        /// <summary>
        ///     BillableHours
        /// </summary>
        public decimal? BillableHours { get; set; }

        /// <summary>
        ///     Amount
        /// </summary>
        public decimal? Amount => BillableHours * ClientHourlyRate;

        /// <summary>
        /// Amount above is BillableHours times ClientHourlyRate and is null if either is null. For
        /// example, 6 hours at 120 gives 720. BillableId links the story to a billable that already
        /// exists.
        /// </summary>
        public string BillableId { get; set; }

        /// <summary>
        /// The user who created the billable for this story.
        /// </summary>
        public string CreatedById { get; set; }
        public string CreatedByName { get; set; }
    }
}
