/*
 * Summary of one project for display, pairing each referenced id (creator, product owner, lead
 * developer, client) with its name, plus creation time, chat channel, drive folder and sprint
 * range.
 */
namespace QuareVex.Shared.Models.Projects
{
    public class ProjectDetailsModel
    {
        public string? ProjectId { get; set; }
        public string? ProjectName { get; set; }
        public string? CustomerDescription { get; set; }

        public string? CreatedById { get; set; }
        public string? CreatedByName { get; set; }

        public string? ProductOwnerId { get; set; }
        public string? ProductOwnerName { get; set; }

        public string? LeadDeveloperId { get; set; }
        public string? LeadDeveloperName { get; set; }
        public DateTime? DateCreatedUtc { get; set; }

        public string? ClientId { get; set; }
        public string? ClientName { get; set; }

        public string? SlackChannelName { get; set; }
        public string? GoogleDriveFolderId { get; set; }

        /// <summary>
        /// Decimal, so fractional sprint estimates such as 2.5 are kept.
        /// </summary>
        public decimal? EstimatedNumberOfSprints { get; set; }
        public string? StartingSprintName { get; set;}
        public string? EndingSprintName { get; set;}
    }
}
