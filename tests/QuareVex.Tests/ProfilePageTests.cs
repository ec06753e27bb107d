/*
 * Renders the profile page and its edit modal against the test host's data and checks what they
 * show and save. It covers the seeded admin's names and address, a first-name edit saved through
 * the modal, and a picture url read from a camelCase upload answer. It also checks how image urls
 * get a size prefix, and the user edit model's validation messages and derived strings. Each page
 * check retries until the asynchronous load shows, then reads fields by their aria-label.
 */
using System.ComponentModel.DataAnnotations;
using Bunit;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using QuareVex.Client.Pages.Profile;
using QuareVex.Server;
using QuareVex.Shared.Constants.Authentication;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.Users;
using Telerik.Blazor.Components;
using Xunit;
using static QuareVex.Shared.Extensions.FileServiceImageSizeExtensions;

namespace QuareVex.Tests;

// The profile page shows the signed-in user's record, and its modal saves changes to it.
public class ProfilePageTests : ClientPageContext
{
    /// <summary>
    /// Upper limit for each WaitForAssertion in this class; the assertion is retried until it
    /// passes or this time runs out.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    /// <summary>
    /// Find throws when no element carries the aria-label, so a missing field fails the test
    /// instead of comparing against empty text.
    /// </summary>
    private string Shown(IRenderedComponent<ProfileEditPage> page, string label) => page.Find($"[aria-label=\"{label}\"]").TextContent.Trim();

    [Fact]
    public async Task Saving_a_new_first_name_shows_it_on_the_page()
    {
        var page = Render<ProfileEditPage>();
        // Waiting on the first name proves the record has loaded, which lets the last name be read
        // next without a retry.
        page.WaitForAssertion(() => Assert.Equal("Sample", Shown(page, "First Name")), Wait);
        Assert.Equal("Admin", Shown(page, "Last Name"));

        // The icon in the card header opens the edit modal.
        await page.InvokeAsync(() => page.Find(".card-header i").ClickAsync(new MouseEventArgs()));
        page.WaitForAssertion(() => Assert.NotEmpty(page.FindAll(".modal label")), Wait);
        // The input is reached through its label's for attribute, so the test finds it by visible
        // text and not by a generated id.
        var input = page.FindAll(".modal label").First(l => l.TextContent == "First Name").GetAttribute("for");
        page.Find($"#{input}").Change("Samantha");
        page.Find("#UserForm").Submit();

        page.WaitForAssertion(() => Assert.Equal("Samantha", Shown(page, "First Name")), Wait);
        // A successful save removes the modal from the markup altogether.
        Assert.Empty(page.FindAll(".modal"));
    }

    [Theory]
    [InlineData(" ", null, null, "No Address")]
    [InlineData(null, "Austin", "78701", "Austin,  78701")]
    [InlineData(null, null, "78701", ",  78701")]
    public void Address_shows_No_Address_only_when_every_part_is_blank(string address2, string city, string zip, string expected)
    {
        var store = Host.Services.GetRequiredService<Store>();
        // The seeded admin is changed in place under a lock on the store, before the page renders,
        // so the page reads the new address parts.
        lock (store)
        {
            var admin = store.Find("User", DefaultUsers.SystemAdminUser.Id)!;
            (admin["address2"], admin["city"], admin["zip"]) = (address2, city, zip);
        }
        var page = Render<ProfileEditPage>();
        page.WaitForAssertion(() => Assert.Equal("Sample", Shown(page, "First Name")), Wait);
        // When a city or zip part is set, a CityStateZip element renders; otherwise the Address
        // field carries No Address. For example, city null and zip 78701 give ",  78701", with the
        // comma and both spaces kept.
        Assert.Equal(expected, page.FindAll("[aria-label=\"CityStateZip\"]").FirstOrDefault()?.TextContent ?? Shown(page, "Address"));
    }

    [Fact]
    public async Task An_uploaded_picture_is_read_from_a_camelCase_answer()
    {
        var modal = Render<ProfileEditModal>();
        // Opens the modal first so that its image element exists to take the uploaded url.
        await modal.InvokeAsync(modal.Instance.AddEditAsync);
        // Simulates a finished upload whose response uses camelCase keys; the modal must take its
        // img src from the url key.
        modal.Instance.UploadOnSuccess(new UploadSuccessEventArgs { Operation = UploadOperationType.Upload, Request = { ResponseText = "{\"id\":\"f1\",\"url\":\"/api/file/Download/f1\"}" } });
        // UploadOnSuccess is called outside the renderer, so a manual Render is needed before the
        // new src shows.
        modal.Render();
        Assert.Equal("/api/file/Download/f1", modal.Find(".modal img").GetAttribute("src"));
    }

    [Theory]
    [InlineData("http://files.example/a/pic.png", "http://files.example/a/Smallpic.png")]
    [InlineData("https://files.example/pic.png", "https://files.example/Smallpic.png")]
    [InlineData("/api/file/Download/f1", "/api/file/Download/f1")]
    [InlineData("", "")]
    [InlineData(null, null)]
    public void ToFileServiceSize_prefixes_only_absolute_urls(string url, string expected)
    {
        // Only absolute http or https urls get the size name put before their last segment, so
        // pic.png becomes Smallpic.png. A relative path, an empty string or null comes back
        // unchanged.
        Assert.Equal(expected, url.ToFileServiceSize(ImageSizes.Small));
        Assert.Equal("Mediumpic.png", "pic.png".GetImageSizeFileName(ImageSizes.Medium));
    }

    [Fact]
    public void UserEditModel_messages_name_and_address()
    {
        var model = new UserEditModel { FirstName = "Sam", Address = "12 Elm St", City = "Austin", State = "TX", Zip = "78701" };
        var results = new List<ValidationResult>();
        Validator.TryValidateObject(model, new ValidationContext(model), results, true);
        // Two default DataAnnotations messages and one custom account-type message, compared in
        // this exact order.
        Assert.Equal(new[] { "The Email field is required.", "The Last Name field is required.", "Account Type is required" }, results.Select(r => r.ErrorMessage));
        // Name joins the first and last names with a space, so a missing last name leaves a
        // trailing space.
        Assert.Equal("Sam ", model.Name);
        Assert.Equal("12 Elm St Austin, TX 78701", model.AddressString);
        // Address2, once set, sits between Address and City in the joined string.
        model.Address2 = "Apt 4";
        Assert.Equal("12 Elm St Apt 4 Austin, TX 78701", model.AddressString);
    }
}
