/*
 * Carries one ticket comment for create and edit forms. Only Comment is validated as required;
 * IsInternal, CreatedOn and the author fields pass through unvalidated.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace QuareVex.Shared.Models.Tickets
{
    public class TicketCommentEditModel
    {
        public string Id { get; set; }
        public string TicketId { get; set; }
        [Required(ErrorMessage = "Please enter a comment")]
        public string Comment { get; set; }
        public string CreatedByUserId { get; set; }
        public string CreatedBy { get; set; }
        public bool IsInternal { get; set; }
        public DateTime? CreatedOn { get; set; }
    }
}
