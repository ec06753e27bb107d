/*
 * Holds an invoice with its items and payments and computes report totals on each read. Every
 * total starts at zero and skips a null list, so a missing list counts as no items or no payments.
 * Tax and Total treat TaxRate as a percentage and work from each item's Amount. Total subtracts
 * Payments.
 */
using QuareVex.Shared.Entities.Examples;

namespace QuareVex.Shared.Models.Examples;

public class EX_InvoiceReportViewModel
{
    public EX_Invoice Invoice { get; set; }
    public List<EX_InvoiceItem> InvoiceItems { get; set; }
    public List<EX_InvoicePayment> InvoicePayments { get; set; }

    /// <summary>
    /// Sums UnitPrice times Quantity per item; for example 3 at 10 plus 1 at 5 gives 35.
    /// </summary>
    public decimal Subtotal
    {
        get
        {
            decimal retVal = 0;

            if (InvoiceItems != null)
            {
                foreach (var item in InvoiceItems)
                {
                    retVal += item.UnitPrice * item.Quantity;
                }
            }
            return retVal;
        }
    }

    /// <summary>
    /// Adds up each item's discount, treating a null discount as zero, and returns zero rather than
    /// null when there are no items.
    /// </summary>
    public decimal? Discount
    {
        get
        {
            decimal retVal = 0;

            if (InvoiceItems != null)
            {
                foreach (var item in InvoiceItems)
                {
                    retVal += item.Discount ?? 0;
                }
            }
            return retVal;
        }
    }

    /// <summary>
    /// Adds Amount times TaxRate over 100 for each taxable item with a non-zero rate; for example
    /// Amount 200 at rate 8 adds 16.
    /// </summary>
    public decimal Tax
    {
        get
        {
            var adjustDecimalToPercent = 100;
            decimal retVal = 0;

            if (InvoiceItems != null)
            {
                foreach (var item in InvoiceItems)
                {
                    if (item.IsTaxable && item.TaxRate != null && item.TaxRate != 0)
                    {
                        retVal += item.Amount * (item.TaxRate / adjustDecimalToPercent ?? 0m);
                    }
                }
            }
            return retVal;
        }
    }

    public decimal Payments
    {
        get
        {
            decimal retVal = 0;

            if (InvoicePayments != null)
            {
                foreach (var item in InvoicePayments)
                {
                    retVal += item.Amount;
                }
            }

            return retVal;
        }
    }

    /// <summary>
    /// Adds each item's Amount plus its tax, then subtracts Payments; for example 100 taxable at
    /// 10, 50 untaxed and 30 paid gives 110 + 50 - 30 = 130. Subtotal and Discount are not read
    /// here.
    /// </summary>
    public decimal Total
    {
        get
        {
            decimal retVal = 0;

            if (InvoiceItems != null)
            {
                foreach (var item in InvoiceItems)
                {
                    if (item.IsTaxable && item.TaxRate != null && item.TaxRate != 0)
                    {
                        retVal += item.Amount + (item.Amount * (item.TaxRate.Value / 100));
                    }
                    else
                    {
                        retVal += item.Amount;
                    }
                }

            }
            return retVal - Payments;
        }
    }
}
