/*
 * Holds a web contact form submission together with status and note fields. Validation attributes
 * require the five visitor fields, while status, internal note, tenant and creation time are
 * optional. Email is only required; it has no format check.
 */
using System;
using System.ComponentModel.DataAnnotations;
using QuareVex.Shared.Entities;

namespace QuareVex.Shared.Models.WebContacts
{
    public class WebContactEditModel
    {
        #region // *** GENERAL
        public string Id { get; set; }
        public bool IsActive { get; set; }
        public string TenantId { get; set; }

        [Required(ErrorMessage = "First Name is required")]
        public string FirstName { get; set; }
        [Required(ErrorMessage = "Last Name is required")]
        public string LastName { get; set; }
        [Required(ErrorMessage = "Email is required")]
        public string Email { get; set; }
        [Required(ErrorMessage = "Phone is required")]
        public string Phone { get; set; }
        [Required(ErrorMessage = "Message is required")]
        public string Message { get; set; }
        #endregion // *** GENERAL

        #region // *** ADMIN
        public string StatusId { get; set; }
        public string StatusName { get; set; }
        public string InternalNote { get; set; }
        #endregion // *** ADMIN

        #region // *** HISTORY
        public DateTime? DateCreatedUtc { get; set; }
        #endregion // *** HISTORY

        /// <summary>
        /// Holds the client-side Google reCAPTCHA response token. It has no validation attribute,
        /// so an empty value passes model validation.
        /// </summary>
        public string GoogleCaptchaClientResponse { get; set; }
    }
}
