/*
 * Describes a QuickBooks invoice to create as a customer id and a list of sales lines, each
 * pointing at an item.
 */
namespace QuareVex.Shared.Models.Quickbooks;

public class QuickbooksCreateInvoiceModel {
    public string CustomerId { get; set; }
    /// <summary>
    /// Starts as an empty list, so lines can be added without a null check.
    /// </summary>
    public List<SalesItemLine> SalesItems { get; set; } = new();

    public class SalesItemLine {
        /// <summary>
        /// This is a public field, not a property, and every line starts with the value
        /// "SalesItemLineDetail".
        /// </summary>
        public string DetailType = "SalesItemLineDetail";
        public string Id { get; set; }
        public decimal Amount { get; set; }
        public string Description { get; set; }
        public int LineNum { get; set; }
        /// <summary>
        /// The nested detail and item reference are created up front, so ItemRef.Value can be set
        /// straight away.
        /// </summary>
        public SalesItemLineDetail SalesItemLineDetail { get; set; } = new();
    }

    public class SalesItemLineDetail {
        public ItemRef ItemRef { get; set; } = new();
    }

    public class ItemRef {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
