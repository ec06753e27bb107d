/*
 * Holds a ticket's editable fields and related display data in one object. Validation attributes
 * require Name, TypeId and ProjectId. The other identifiers, such as severity, sprint, status and
 * assignee, may stay null. WatcherUserIds and TicketLogs have no initializer, so they are null
 * until assigned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace QuareVex.Shared.Models.Tickets
{
    public class TicketEditModel
    {
        public string Id { get; set; }
        public string ClientId { get; set; }
        [Required(ErrorMessage = "Name is required")]
        public string Name { get; set; }
        public string Description { get; set; }
        [Required(ErrorMessage = "Type is required")]
        public string TypeId { get; set; }
        public string SeverityId { get; set; }
        public bool IsActive { get; set; }
        [Required(ErrorMessage = "Project is required")]
        public string ProjectId { get; set; }
        public long TicketNumber { get; set; }
        public string SprintId { get; set; }
        public string StatusId { get; set; }
        public string AssignedToId { get; set; }
        public List<string> WatcherUserIds { get; set; }
        public DateTime? DateCreatedUtc { get; set; }
        public string CreatedByName { get; set; }
        public bool IsStarred { get; set; }
        public List<TicketLogViewModel> TicketLogs { get; set; }
    }
}
