/*
 * Holds a ticket comment for display. It has the same fields as the comment edit model, including
 * the required Comment, plus an Editing flag.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace QuareVex.Shared.Models.Tickets
{
    public class TicketCommentViewModel
    {
        public string Id { get; set; }
        public string TicketId { get; set; }
        [Required(ErrorMessage = "Please enter a comment")]
        public string Comment { get; set; }
        public string CreatedByUserId { get; set; }
        public string CreatedBy { get; set; }
        public bool IsInternal { get; set; }
        public DateTime? CreatedOn { get; set; }
        public bool Editing { get; set; }
    }
}
