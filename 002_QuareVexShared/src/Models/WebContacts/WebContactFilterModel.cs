/*
 * Filters web contacts by search text and by whether inactive ones are shown.
 */
using System;

namespace QuareVex.Shared.Models.WebContacts
{
    public class WebContactFilterModel
    {
        public String SearchText { get; set; }
        public bool ShowInactive { get; set; }
    }
}
