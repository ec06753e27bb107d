/*
 * Task entity with an optional assignee and status. New tasks default to placeholder text and a
 * due date one week out.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Havit.Blazor.Components.Web.Bootstrap;
using QuareVex.Shared.Entities.Base;

namespace QuareVex.Shared.Entities.Examples
{
    public class EX_Task : IBaseEntity<string>
    {
        public string Id { get; set; }
        public DateTime DateCreatedUtc { get; set; }
        public DateTime? DateDeletedUtc { get; set; }
        public bool IsActive { get; set; }

        /// <summary>
        /// Not stored. It matches Status.Name exactly and case-sensitively, so a null Status or a
        /// name such as "Done" falls through to Dark.
        /// </summary>
        [NotMapped]
        public ThemeColor ThemeColor =>
            Status?.Name switch
            {
                "DRAFT" => ThemeColor.Light,
                "TODO" => ThemeColor.Secondary,
                "IN PROGRESS" => ThemeColor.Primary,
                "COMPLETE" => ThemeColor.Success,
                "IMPEDIMENT" => ThemeColor.Warning,
                _ => ThemeColor.Dark
            };
        

        public string? AssignedToId { get; set; }

        public virtual ApplicationUser? AssignedTo { get; set; }

        public string Name { get; set; } = "Task Name";
        public string Description { get; set; } = "Task Description";
        /// <summary>
        /// Uses local DateTime.Now at construction, unlike the UTC date fields, so the due date is
        /// seven days after creation in server-local time.
        /// </summary>
        public DateTime DueDate { get; set; } = DateTime.Now.AddDays(7);
        public string? StatusId { get; set; }

        public virtual EX_TaskStatus? Status { get; set; }
    }

}
