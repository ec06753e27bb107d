/*
 * Checks small client-side helpers in isolation, with no page rendered. They cover claim checks on
 * the signed-in principal, turning HTTP responses into API responses, and turning error responses
 * into form messages. They also cover formatting, debouncing and model mapping. ToApiResponse
 * results feed ProcessServerValidation, so together those tests show how a failed save's field
 * errors reach an edit form.
 */
using System.Net;
using System.Net.Http.Json;
using System.Security.Claims;
using System.Text;
using Microsoft.AspNetCore.Components.Forms;
using QuareVex.Client.Extensions;
using QuareVex.Client.Helpers;
using QuareVex.Shared.Models.Clients;
using QuareVex.Shared.Models.Generic;
using Xunit;

namespace QuareVex.Tests;

// The client's own rules that the frame and the pages rest on.
public class ClientHelpersTests
{
    /// <summary>
    /// The non-empty authentication type makes the identity count as authenticated.
    /// </summary>
    private static ClaimsPrincipal User(params (string Type, string Value)[] claims) =>
        new(new ClaimsIdentity(claims.Select(c => new Claim(c.Type, c.Value)), "test"));

    /// <summary>
    /// The claim value can list several permissions separated by commas, and any one of them
    /// matching, in any case, is enough.
    /// </summary>
    [Theory]
    [InlineData("Permissions.Clients.ViewList", "permissions.clients.viewlist", true)]
    [InlineData("Permissions.Clients.ViewList,Permissions.Clients.Delete", "Permissions.Clients.Delete", true)]
    [InlineData("Permissions.Clients.ViewList", "Permissions.Clients.Delete", false)]
    public void HasPermission_MatchesAnyListedPermissionIgnoringCase(string claim, string permission, bool expected) =>
        Assert.Equal(expected, User(("Permission", claim)).HasPermission(permission));

    /// <summary>
    /// Unlike a permission, an account type must match exactly, case included.
    /// </summary>
    [Theory]
    [InlineData("Company User", true)]
    [InlineData("company user", false)]
    public void HasAccountType_MatchesExactly(string accountType, bool expected) =>
        Assert.Equal(expected, User(("AccountType", "Company User")).HasAccountType(accountType));

    [Fact]
    public async Task ToApiResponse_ReadsJsonAndPlainTextData()
    {
        var json = await new HttpResponseMessage(HttpStatusCode.OK) { Content = JsonContent.Create(new ClientEditViewModel { Name = "Acme" }) }
            .ToApiResponse<ClientEditViewModel>();
        // A plain text body is read as the string itself, not parsed as JSON.
        var text = await new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent("new-id") }.ToApiResponse<string>();

        Assert.Equal("Acme", json.Data.Name);
        Assert.Equal("new-id", text.Data);
    }

    [Fact]
    public async Task ToApiResponse_SortsErrorsByTheirShape()
    {
        // A dictionary of lists becomes field errors. A JSON string, or a plain text body on a
        // server error, becomes an additional error.
        var fields = await new HttpResponseMessage(HttpStatusCode.BadRequest) { Content = JsonContent.Create(new Dictionary<string, List<string>> { ["Name"] = ["Required"] }) }
            .ToApiResponse<string>();
        var message = await new HttpResponseMessage(HttpStatusCode.BadRequest) { Content = JsonContent.Create("Name taken") }.ToApiResponse<string>();
        var failure = await new HttpResponseMessage(HttpStatusCode.InternalServerError) { Content = new StringContent("boom") }.ToApiResponse<string>();

        Assert.Equal(["Required"], fields.ModelStateErrors["Name"]);
        Assert.Equal(["Name taken"], message.AdditionalErrors);
        Assert.Equal(["boom"], failure.AdditionalErrors);
    }

    [Fact]
    public async Task ProcessServerValidation_PutsFieldErrorsOnTheFormUntilTheFieldChanges()
    {
        var model = new ClientEditViewModel();
        var editContext = new EditContext(model);
        var response = await new HttpResponseMessage(HttpStatusCode.BadRequest) { Content = JsonContent.Create(new Dictionary<string, List<string>> { ["Name"] = ["Name taken"] }) }
            .ToApiResponse<string>();

        // Places each field's messages on the matching field of the edit context.
        ApiResponseHelper.ProcessServerValidation(editContext, response);
        Assert.Equal(["Name taken"], editContext.GetValidationMessages(editContext.Field(nameof(model.Name))));

        // Changing the field clears the server's messages, which leaves no messages on the form at
        // all.
        editContext.NotifyFieldChanged(editContext.Field(nameof(model.Name)));
        Assert.Empty(editContext.GetValidationMessages());
    }

    /// <summary>
    /// 1536 / 1024 = 1.5, which gives 1.5 KB. 1048576 is 1024 × 1024, so it is exactly 1 MB.
    /// </summary>
    [Theory]
    [InlineData(512, "512 B")]
    [InlineData(1536, "1.5 KB")]
    [InlineData(1048576, "1 MB")]
    public void FormatFileSize_PicksTheLargestUnit(long length, string expected) =>
        Assert.Equal(expected, FileHelper.FormatFileSize(length));

    [Fact]
    public void RemoveHtmlTagsCharArray_KeepsOnlyText() =>
        Assert.Equal("Hello world", "<p>Hello <b>world</b></p>".RemoveHtmlTagsCharArray());

    [Fact]
    public async Task DebounceAsync_SkipsShortSearchesAndLetsTheLatestThrough()
    {
        // Too short a term resolves true at once. A newer call cancels the pending one, which then
        // throws, and the newest call resolves false after its own delay.
        var debounce = new DebounceHelper();

        Assert.True(await debounce.DebounceAsync("a", minimumChars: 2));
        var first = debounce.DebounceAsync("acm", debounceDelay: 200);
        var second = debounce.DebounceAsync("acme", debounceDelay: 10);

        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => first);
        Assert.False(await second);
    }

    [Fact]
    public void ClientEditViewModel_KeepsOnlyTheTimeOfDayOfThePublishTime()
    {
        // Only the time of day of PublishTime is kept; the date part is dropped on the way to the
        // entity.
        var model = new ClientEditViewModel { Id = "c1", Name = "Acme", PublishTime = new DateTime(2026, 5, 4, 9, 30, 0), PublishTimezone = "Central" };

        var entity = model.ToEntity();
        var back = new ClientEditViewModel().FromEntity(entity);

        Assert.Equal(new TimeSpan(9, 30, 0), entity.PublishTime);
        Assert.Equal(("c1", "Acme", new TimeSpan(9, 30, 0), "Central"), (back.Id, back.Name, back.PublishTime.Value.TimeOfDay, back.PublishTimezone));
        // An unset PublishTime comes back as null through both mappings.
        Assert.Null(new ClientEditViewModel().FromEntity(new ClientEditViewModel().ToEntity()).PublishTime);
    }

    [Fact]
    public void DropdownItem_NameAndValueFallBackOnEachOther()
    {
        // Name falls back to Value and Value falls back to Name. With neither set, Name is empty.
        Assert.Equal(("A", "A"), (new DropdownItem { Value = "A" }.Name, new DropdownItem { Name = "A" }.Value));
        Assert.Equal("", new DropdownItem().Name);
    }
}
