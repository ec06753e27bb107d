/*
 * Drives the invoice example pages against the in-process host and checks the arithmetic and
 * validation of the example models. Page tests create records through EX_InvoiceService, whose
 * requests reach the host signed in as the system admin. They then render a page and poll with
 * WaitForAssertion for up to ten seconds, since the data arrives after the first render. Model
 * tests need no host. Items and Payment build the same lines and payment everywhere, so the
 * figures 130, 5, 2, 20 and 107 recur in both kinds of test.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;
using AngleSharp.Dom;
using Bunit;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using QuareVex.Client.Pages.Developer.Examples;
using QuareVex.Client.Services.Api.Examples;
using QuareVex.Shared.Entities.Examples;
using QuareVex.Shared.Models.Examples;
using Xunit;

namespace QuareVex.Tests;

// The invoice example shows the totals of what was posted for an invoice; the rules its pages rest on.
public class DeveloperExamplesTests : ClientPageContext
{
    /// <summary>
    /// Widget is 3 × 10 with a 5 discount, taxable at 8; Support is 2 × 50 with no discount or tax.
    /// A null invoiceId suits the tests that only compute.
    /// </summary>
    private static List<EX_InvoiceItem> Items(string? invoiceId = null) =>
    [
        new() { Id = Guid.NewGuid().ToString(), InvoiceId = invoiceId, Description = "Widget", SKU = "W-1", Quantity = 3, UnitPrice = 10, Discount = 5, IsTaxable = true, TaxRate = 8 },
        new() { Id = Guid.NewGuid().ToString(), InvoiceId = invoiceId, Description = "Support", SKU = "S-1", Quantity = 2, UnitPrice = 50 }
    ];

    /// <summary>
    /// The confirmation CHK-77 is what the edit page test later looks for.
    /// </summary>
    private static EX_InvoicePayment Payment(string? invoiceId = null) =>
        new() { Id = Guid.NewGuid().ToString(), InvoiceId = invoiceId, Amount = 20, PaymentMethodId = "ex-payment-method-2", Confirmation = "CHK-77", PaymentDateUtc = DateTime.UtcNow };

    [Fact]
    public async Task Edit_invoice_page_shows_the_totals_of_the_posted_items_and_payment()
    {
        var invoices = Services.GetRequiredService<EX_InvoiceService>();
        var invoice = new EX_Invoice
        {
            Id = Guid.NewGuid().ToString(), InvoiceNumber = "INV-1001", InvoiceDate = DateTime.Today, DueDate = DateTime.Today.AddDays(30),
            CustomerId = Guid.NewGuid().ToString(), InvoiceStatusId = "ex-invoice-status-1"
        };
        // Each create travels over HTTP to the host's store, so a failed status stops the test
        // here rather than surfacing later as a wrong total.
        Assert.True((await invoices.CreateInvoice(invoice)).IsSuccessStatusCode);
        foreach (var item in Items(invoice.Id))
            Assert.True((await invoices.CreateInvoiceItem(item)).IsSuccessStatusCode);
        Assert.True((await invoices.CreateInvoicePayment(Payment(invoice.Id))).IsSuccessStatusCode);

        var page = Render<EditInvoice>(p => p.Add(x => x.InvoiceId, invoice.Id));

        page.WaitForAssertion(() =>
        {
            // All node text is joined and whitespace runs become one space, so labels and amounts
            // in separate elements read as one line.
            var text = Regex.Replace(string.Concat(page.Nodes.Select(n => n.TextContent)), @"\s+", " ");
            // \D* admits any currency sign before an amount. Worked: subtotal 30 + 100 = 130, tax
            // 8% of (30 − 5) = 2, total 130 − 5 + 2 − 20 = 107.
            Assert.Matches(@"SUBTOTAL: \D*130\.00 DISCOUNTS: \(\D*5\.00\) TAX: \D*2\.00 PAYMENTS: \D*20\.00 TOTAL DUE: \D*107\.00", text);
            Assert.Contains("CHK-77", text);
        }, TimeSpan.FromSeconds(10));
    }

    [Fact]
    public async Task Invoice_number_emptied_after_an_item_is_added_is_refused_and_not_saved()
    {
        var invoices = Services.GetRequiredService<EX_InvoiceService>();
        var invoice = new EX_Invoice
        {
            Id = Guid.NewGuid().ToString(), InvoiceNumber = "INV-1002", InvoiceDate = DateTime.Today, DueDate = DateTime.Today.AddDays(30),
            CustomerId = Guid.NewGuid().ToString(), InvoiceStatusId = "ex-invoice-status-1"
        };
        Assert.True((await invoices.CreateInvoice(invoice)).IsSuccessStatusCode);
        var page = Render<EditInvoice>(p => p.Add(x => x.InvoiceId, invoice.Id));
        // Matches the label by trimmed text and takes the first input under the label's parent, so
        // a caption and its input must share a parent.
        IElement Input(string label) => page.FindAll("label").First(l => l.TextContent.Trim() == label).ParentElement!.QuerySelector("input")!;
        // Seeing the stored number first ensures the form holds the loaded invoice before it is
        // edited.
        page.WaitForAssertion(() => Assert.Equal("INV-1002", Input("Invoice Number").GetAttribute("value")), TimeSpan.FromSeconds(10));

        await page.InvokeAsync(() => page.FindAll("button").First(b => b.TextContent.Trim() == "Add New Item").ClickAsync(new()));
        page.WaitForAssertion(() => Assert.NotNull(Input("SKU")), TimeSpan.FromSeconds(10));
        await page.InvokeAsync(() => Input("Description").ChangeAsync(new() { Value = "Widget" }));
        await page.InvokeAsync(() => Input("SKU").ChangeAsync(new() { Value = "W-1" }));
        // Submitting the form that holds the SKU input adds the item; the next wait sees W-1
        // before the invoice form is touched.
        await page.InvokeAsync(() => Input("SKU").Closest("form")!.SubmitAsync());
        page.WaitForAssertion(() => Assert.Contains("W-1", page.Markup), TimeSpan.FromSeconds(10));
        await page.InvokeAsync(() => Input("Invoice Number").ChangeAsync(new() { Value = "" }));
        await page.InvokeAsync(() => Input("Invoice Number").Closest("form")!.SubmitAsync());

        page.WaitForAssertion(() =>
        {
            Assert.Contains("Invoice Number is required", page.Markup);
            // The store still holds INV-1002, so the refused submit sent no update.
            Assert.Equal("INV-1002", Store.Find("EX_Invoice", invoice.Id)!["invoiceNumber"]?.ToString());
        }, TimeSpan.FromSeconds(10));
    }

    [Fact]
    public async Task A_policy_search_lists_its_matches_with_no_rows_left_loading()
    {
        // POL-1040 in the markup shows the unfiltered list has loaded before the search.
        var page = Render<VirtualizeRecords>();
        page.WaitForAssertion(() => Assert.Contains("POL-1040", page.Markup), TimeSpan.FromSeconds(10));

        await page.InvokeAsync(() => page.Find("input[placeholder='Search...']").Change("POL-1001"));
        await page.InvokeAsync(() => page.Find("input[placeholder='Search...']").KeyUp(new KeyboardEventArgs { Code = "Enter" }));

        // Virtualize shows a placeholder for each row the count promises and no page brings.
        page.WaitForAssertion(() => Assert.DoesNotContain("POL-1040", page.Markup), TimeSpan.FromSeconds(10));
        Assert.Contains("POL-1001", page.Markup);
        // No Loading... row means the count given for the search matches the rows it returned.
        Assert.DoesNotContain("Loading...", page.Markup);
    }

    [Fact]
    public void Documentation_sections_with_several_links_stretch_none_over_the_others()
    {
        var page = Render<DocumentationPage>();

        page.WaitForAssertion(() => Assert.Equal(6, page.FindAll(".alert").Count), TimeSpan.FromSeconds(10));
        var sections = page.FindAll(".alert").Where(a => a.QuerySelectorAll("a").Length > 1).ToList();
        Assert.Equal(2, sections.Count);
        // Bootstrap's stretched-link spreads a link's click area over its whole containing block,
        // so in a section with several links it would cover the others.
        Assert.All(sections, section => Assert.Empty(section.QuerySelectorAll("a.stretched-link")));
    }

    [Fact]
    public void Report_view_model_totals_tax_the_discounted_amount_and_subtract_payments()
    {
        var model = new EX_InvoiceReportViewModel { InvoiceItems = Items(), InvoicePayments = [Payment()] };

        Assert.Equal(130m, model.Subtotal);
        Assert.Equal(5m, model.Discount);
        Assert.Equal(2m, model.Tax);
        Assert.Equal(20m, model.Payments);
        Assert.Equal(107m, model.Total);

        var empty = new EX_InvoiceReportViewModel();
        // With no items or payments every figure is zero, including the nullable Discount.
        Assert.Equal((0m, 0m, 0m, 0m, 0m), (empty.Subtotal, empty.Discount!.Value, empty.Tax, empty.Payments, empty.Total));
    }

    [Fact]
    public void Item_amount_is_price_times_quantity_less_the_discount_if_any()
    {
        var items = Items();
        // 25 = 3 × 10 − 5; 100 = 2 × 50 with nothing off.
        Assert.Equal(25m, items[0].Amount);
        Assert.Equal(100m, items[1].Amount);
    }

    /// <summary>
    /// 011000015 has the 3-7-1 weighted digit sum 0 + 14 + 6 = 20, a multiple of ten; 123456789
    /// gives 159. Short, lettered and null inputs must give false.
    /// </summary>
    [Theory]
    [InlineData("011000015", true)]
    [InlineData("123456789", false)]
    [InlineData("01100001", false)]
    [InlineData("01100001a", false)]
    [InlineData(null, false)]
    public void Ach_routing_number_must_pass_the_checksum(string? routingNumber, bool authentic) =>
        Assert.Equal(authentic, new AchForm().RoutingNumberIsAuthentic(routingNumber!));

    [Fact]
    public void Invoice_and_item_annotations_name_what_is_missing()
    {
        static IEnumerable<string?> Errors(object model)
        {
            var results = new List<ValidationResult>();
            Validator.TryValidateObject(model, new ValidationContext(model), results, true);
            return results.Select(r => r.ErrorMessage);
        }

        // The invoice messages are sorted before comparing; the two item messages are compared in
        // the order reported.
        Assert.Equal(["Customer is required", "Due Date is required", "Invoice Date is required", "Invoice Number is required", "Select a status"],
            Errors(new EX_Invoice()).Order());
        Assert.Equal(["Description is required", "SKU is required"], Errors(new EX_InvoiceItem()));
        Assert.Empty(Errors(Items()[0]));
    }
}
