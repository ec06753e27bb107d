/*
 * Entity for an application owned by a required tenant and optionally by a client. It holds DevOps
 * project and repository identifiers, Slack channel identifiers for release, build and pull
 * request events, and its creation, deletion and active state. Edits come in through
 * ApplyChangesFrom. Related deployments, environments and per-user access rows sit in three
 * collections that start empty.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using GenericRepository.CoreInterfaces;
using QuareVex.Shared.Entities.Base;
using QuareVex.Shared.Models.Applications;

namespace QuareVex.Shared.Entities
{
    public class Application : IBaseEntity<string>
    {
        public string Id { get; set; }
        public DateTime DateCreatedUtc { get; set; }
        public DateTime? DateDeletedUtc { get; set; }
        public bool IsActive { get; set; }

        [Required]
        public string TenantId { get; set; }
        public virtual Tenant Tenant { get; set; }
        public string? ClientId { get; set; }
        public virtual Client? Client { get; set; }

        [StringLength(150)]
        public string Name { get; set; }

        [StringLength(2000)]
        public string? Description { get; set; }

        [StringLength(128)]
        public string? DevOpsTeamProjectId { get; set; }

        [StringLength(128)]
        public string? DevOpsRepositoryId { get; set; }

        /// <summary>
        /// DefaultValueAttribute is only metadata and does not assign the property, so a new
        /// instance holds 0 until something reads the attribute or sets the hour.
        /// </summary>
        [DefaultValue(20)]
        public int DeploymentHour { get; set; }

        public string? SlackChannelIdForReleaseAlerts { get; set; }
        public string? SlackChannelIdForBuildEvents { get; set; }
        public string? SlackChannelIdForPullRequestEvents { get; set; }


        /// <summary>
        /// Copies the editable fields from the model, including Id; TenantId, DeploymentHour and
        /// the created and deleted dates are left unchanged.
        /// </summary>
        public void ApplyChangesFrom(ApplicationEditModel model)
        {
            Id = model.Id;
            Name = model.Name;
            IsActive = model.IsActive;
            Description = model.Description;
            ClientId = model.ClientId;
            DevOpsTeamProjectId = model.DevOpsTeamProjectId;
            DevOpsRepositoryId = model.DevOpsRepositoryId;
            SlackChannelIdForReleaseAlerts = model.SlackChannelIdForReleaseAlerts;
            SlackChannelIdForBuildEvents = model.SlackChannelIdForBuildEvents;
            SlackChannelIdForPullRequestEvents = model.SlackChannelIdForPullRequestEvents;
        }

        public ICollection<ApplicationReleaseDeployment> ApplicationReleaseDeployments { get; set; } =
            new HashSet<ApplicationReleaseDeployment>();

        public ICollection<ApplicationEnvironment> ApplicationEnvironments { get; set; } =
            new HashSet<ApplicationEnvironment>();

        public ICollection<UserAllowedApplication> UserAllowedApplications { get; set; } =
            new HashSet<UserAllowedApplication>();
    }
}
