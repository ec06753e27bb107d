using System.Collections.Generic;

namespace QuareVex.Shared.Models.Billables
{
    /// <summary>
    ///     BillablesFromSupportCreateModel
    /// </summary>
    public class BillablesFromSupportCreateModel
    {
        /// <summary>
        ///     SprintId
        /// </summary>
        public string SprintId { get; set; }

        /// <summary>
        ///     SupportStorys
        /// </summary>
        public List<BillableStoryViewModel> SupportStorys { get; set; }
    }
}
