/*
 * Exercises the shared helpers with fixed inputs: phone formatting and validation, initials, email
 * shape, HTML stripping, publish time, template copying and claim lookups. Each test is
 * independent, and the file-copy test cleans up its temporary directories itself. The publish-time
 * test cannot know the current time. It checks properties of the result rather than a fixed value.
 */
using System.Security.Claims;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Helpers;
using Xunit;

namespace QuareVex.Tests;

public class SharedHelpersTests
{
    /// <summary>
    /// Ten digits format the same whatever separators surround them. Empty input, input without
    /// digits and null give null.
    /// </summary>
    [Theory]
    [InlineData("3125550100", "(312) 555-0100")]
    [InlineData("312.555.0100", "(312) 555-0100")]
    [InlineData("(312) 555-0100", "(312) 555-0100")]
    [InlineData("", null)]
    [InlineData("abc", null)]
    [InlineData(null, null)]
    public void FormatPhoneNumber_FormatsDigitsOrGivesNull(string input, string expected)
        => Assert.Equal(expected, PhoneNumberFormatter.FormatPhoneNumber(input));

    /// <summary>
    /// Only the digit count matters. "+1 312 555 0100" has 11 digits and "555-0100" has 7, so both
    /// fail.
    /// </summary>
    [Theory]
    [InlineData("312-555-0100", true)]
    [InlineData("(312) 555 0100", true)]
    [InlineData("+1 312 555 0100", false)]
    [InlineData("555-0100", false)]
    [InlineData("", false)]
    [InlineData(null, false)]
    public void IsValidPhonenumber_NeedsExactlyTenDigits(string input, bool expected)
        => Assert.Equal(expected, PhoneNumberValidator.IsValidPhonenumber(input));

    /// <summary>
    /// A run of spaces adds no letter, so "ann lee  ross" gives "ALR". Letters come out upper case,
    /// and empty or null input gives "".
    /// </summary>
    [Theory]
    [InlineData("ann lee  ross", "ALR")]
    [InlineData("Mary", "M")]
    [InlineData("", "")]
    [InlineData(null, "")]
    public void GetUserInitials_TakesFirstLetterOfEachWord(string name, string expected)
        => Assert.Equal(expected, StringHelper.GetUserInitials(name));

    /// <summary>
    /// The domain needs a dot, a space or a second @ fails, and a non-ASCII domain is accepted.
    /// </summary>
    [Theory]
    [InlineData("ann@example.com", true)]
    [InlineData("ann.lee+x@mail.example.co.uk", true)]
    [InlineData("ann@bücher.de", true)]
    [InlineData("ann@example", false)]
    [InlineData("ann lee@example.com", false)]
    [InlineData("ann@@example.com", false)]
    [InlineData("  ", false)]
    public void IsValidEmail_ChecksShape(string email, bool expected)
        => Assert.Equal(expected, RegexHelper.IsValidEmail(email));

    [Fact]
    public void StripHTML_RemovesEachTagAndKeepsText()
        => Assert.Equal("Hello world!", RegexHelper.StripHTML("<p>Hello <b>world</b>!</p>"));

    /// <summary>
    /// The hour is a local time of day in the given zone. A null hour and a null zone fall back to
    /// PublishTimeDefault and PublishTimezoneDefault.
    /// </summary>
    [Theory]
    [InlineData(20, "Central Standard Time")]
    [InlineData(9, "Eastern Standard Time")]
    [InlineData(null, null)]
    public void GetPublishTimeUtc_IsNextLocalPublishTimeAvoidingFridayAndSaturday(int? hour, string zone)
    {
        var now = DateTime.UtcNow;
        var result = ReleaseTimePublishHelper.GetPublishTimeUtc(hour.HasValue ? TimeSpan.FromHours(hour.Value) : null, zone);

        var local = TimeZoneInfo.ConvertTimeFromUtc(result, TimeZoneInfo.FindSystemTimeZoneById(zone ?? ReleaseTimePublishHelper.PublishTimezoneDefault));
        var central = TimeZoneInfo.ConvertTimeFromUtc(result, TimeZoneInfo.FindSystemTimeZoneById("Central Standard Time"));
        Assert.Equal(DateTimeKind.Utc, result.Kind);
        // The result must lie after the moment captured before the call and less than four days
        // ahead of it.
        Assert.True(result > now);
        Assert.True(result < now.AddDays(4));
        Assert.Equal(hour.HasValue ? TimeSpan.FromHours(hour.Value) : ReleaseTimePublishHelper.PublishTimeDefault, local.TimeOfDay);
        // The weekday is checked in Central time for every case, even when the publish zone is
        // Eastern.
        Assert.DoesNotContain(central.DayOfWeek, new[] { DayOfWeek.Friday, DayOfWeek.Saturday });
    }

    /// <summary>
    /// Text files get "BlazorTemplate" replaced by the given name in both their content and their
    /// file name. The binary file must come back with identical bytes.
    /// </summary>
    [Fact]
    public void CopyFilesFromRepo_RenamesTheTemplateInTextFilesAndKeepsBinaryFilesByteForByte()
    {
        var source = Directory.CreateTempSubdirectory();
        var destination = Directory.CreateTempSubdirectory();
        // The finally deletes both temporary directories recursively, even when an assertion
        // fails.
        try
        {
            byte[] png = [0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0x00, 0xFF, 0xFE, 0x80, 0xC3];
            File.WriteAllBytes(Path.Combine(source.FullName, "logo.png"), png);
            File.WriteAllText(Path.Combine(source.FullName, "BlazorTemplate.csproj"), "<RootNamespace>BlazorTemplate</RootNamespace>");

            source.CopyFilesFromRepo(destination.FullName, "Acme");

            Assert.Equal(png, File.ReadAllBytes(Path.Combine(destination.FullName, "logo.png")));
            Assert.Equal("<RootNamespace>Acme</RootNamespace>", File.ReadAllText(Path.Combine(destination.FullName, "Acme.csproj")));
        }
        finally
        {
            source.Delete(true);
            destination.Delete(true);
        }
    }

    /// <summary>
    /// Passing an authentication type makes the identity authenticated. Each tuple becomes one
    /// claim.
    /// </summary>
    private static ClaimsPrincipal User(params (string Type, string Value)[] claims)
        => new(new ClaimsIdentity(claims.Select(c => new Claim(c.Type, c.Value)), "test"));

    [Fact]
    public void GetIdAndTenantId_ReadTheirClaimsOrNull()
    {
        var user = User((ClaimTypes.NameIdentifier, "u1"), ("TenantId", "t1"));
        Assert.Equal("u1", user.GetId());
        Assert.Equal("t1", user.GetTenantId());
        // Claim types are matched case-sensitively, so "tenantid" does not count as "TenantId".
        Assert.Null(User(("tenantid", "t1")).GetTenantId());
    }

    /// <summary>
    /// The user has Permission=B and AccountType=X. Permission with {A,B} matches, {C} does not,
    /// and AccountType with {A} fails because X is not listed.
    /// </summary>
    [Theory]
    [InlineData("Permission", new[] { "A", "B" }, true)]
    [InlineData("Permission", new[] { "C" }, false)]
    [InlineData("AccountType", new[] { "A" }, false)]
    public void HasClaimAnyValue_NeedsTypeAndOneOfTheValues(string type, string[] values, bool expected)
        => Assert.Equal(expected, User(("Permission", "B"), ("AccountType", "X")).Claims.HasClaimAnyValue(type, values));

    /// <summary>
    /// True when the user has a claim of any one of the listed types.
    /// </summary>
    [Theory]
    [InlineData(new[] { "Other", "TenantId" }, true)]
    [InlineData(new[] { "Other" }, false)]
    public void HasAnyClaim_MatchesAnyType(string[] types, bool expected)
        => Assert.Equal(expected, User(("TenantId", "t1")).Claims.HasAnyClaim(types));
}
