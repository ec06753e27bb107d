// Stand-in for the QuareVex server (host): the test suite routes the convention does not answer (the grid, a suite's sections and cases with each user's input, inputs, files, completion, cloning and the notification email; no mail is sent, what would be mailed is kept).
using System.Text.Json;
using System.Text.Json.Nodes;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.TestSuites;
using Telerik.DataSource;
using Telerik.DataSource.Extensions;

namespace QuareVex.Server;

public static partial class Api
{
    private static bool Is(JsonObject x, string key, string? value) => value != null && x[key]?.ToString() == value;

    private static IEnumerable<JsonObject> SectionsOf(Store store, string? suiteId) =>
        store["TestCaseSection"].Where(s => Is(s, "testSuiteId", suiteId)).OrderBy(s => Order(s));

    private static IEnumerable<JsonObject> CasesOf(Store store, string? sectionId) =>
        store["TestCase"].Where(c => Is(c, "testCaseSectionId", sectionId)).OrderBy(c => Order(c));

    // An order of 0 is unset and sorts last, as the models' ToEntity has it.
    private static int Order(JsonObject x) => (int?)x["order"] is { } order and not 0 ? order : int.MaxValue;

    private static IEnumerable<JsonObject> InputsOf(Store store, string? caseId) => store["TestCaseUserInput"].Where(i => Is(i, "testCaseId", caseId));

    private static JsonObject? Completion(Req r, string? suiteId) =>
        r.Store["TestSuiteUserCompletion"].FirstOrDefault(c => Is(c, "testSuiteId", suiteId) && Is(c, "userId", r.UserId));

    /// <summary>The signed-in user's input for a test case, made when there is none yet.</summary>
    private static JsonObject MyInput(Req r, string? caseId) =>
        InputsOf(r.Store, caseId).FirstOrDefault(i => Is(i, "userId", r.UserId))
        ?? r.Store.Save("TestCaseUserInput", new JsonObject(Store.NodeOptions) { ["testCaseId"] = caseId, ["userId"] = r.UserId }, r.UserId, r.TenantId);

    private static IResult TestSuiteGrid(Req r)
    {
        var filter = r.Body.Deserialize<TestSuiteGridFilterModel>(Store.Json)!;
        var rows = Filter(r.Store["TestSuite"], [KeyValuePair.Create("showClosed", (JsonNode?)filter.ShowClosed)])
            .Where(s => string.IsNullOrEmpty(filter.SearchText) || Store.NameOf(s)?.Contains(filter.SearchText, StringComparison.OrdinalIgnoreCase) == true)
            .Where(s => filter.ProjectIds is not { Count: > 0 } || filter.ProjectIds.Contains(s["projectId"]?.ToString()!))
            .Select(s =>
            {
                var inputs = SectionsOf(r.Store, Store.Id(s)).SelectMany(x => CasesOf(r.Store, Store.Id(x))).SelectMany(c => InputsOf(r.Store, Store.Id(c))).ToList();
                var environment = r.Store.Find("ApplicationEnvironment", s["applicationEnvironmentId"]?.ToString()) ?? r.Store.Find("Environment", s["applicationEnvironmentId"]?.ToString());
                var completion = Completion(r, Store.Id(s));
                return new TestSuiteGridModel
                {
                    Id = Store.Id(s)!, Name = Store.NameOf(s)!, StartDateUtc = (DateTime?)s["startDateUtc"], EndDateUtc = (DateTime?)s["endDateUtc"],
                    IsClosed = s["isClosed"]?.GetValueKind() == JsonValueKind.True, IsVisibleToClient = s["isVisibleToClient"]?.GetValueKind() == JsonValueKind.True,
                    ProjectName = Store.NameOf(r.Store.Find("Project", s["projectId"]?.ToString()) ?? new JsonObject()),
                    EnvironmentName = environment == null ? null! : Store.NameOf(environment)!, EnvironmentUrl = environment?["url"]?.ToString()!,
                    NumberOfTotalIssues = inputs.Count(i => i["isPassed"]?.GetValueKind() == JsonValueKind.False),
                    NumberOfUserIssues = inputs.Count(i => i["isPassed"]?.GetValueKind() == JsonValueKind.False && Is(i, "userId", r.UserId)),
                    IsUserCompleted = completion != null, UserCompletedDateUtc = (DateTime?)completion?["dateCompletedUtc"]
                };
            }).ToList();
        var request = filter.DataSourceRequest ?? new DataSourceRequest();
        return Results.Json(rows.ToDataSourceResult(request).ToTelerikDataServerResult<object>(request));
    }

    private static IResult TestCase(Req r)
    {
        if (r.Store.Find("TestCase", r.Id) is not { } testCase)
            return Results.NotFound();
        var model = (JsonObject)testCase.DeepClone();
        model["testSuiteId"] = r.Store.Find("TestCaseSection", testCase["testCaseSectionId"]?.ToString())?["testSuiteId"]?.DeepClone();
        return Results.Json(model);
    }

    /// <summary>The suite with its sections and cases; each case with the user's own result and the passes and fails of all users.</summary>
    private static IResult TestCases(Req r)
    {
        if (r.Store.Find("TestSuite", r.Id) is not { } suite)
            return Results.NotFound();
        return Results.Json(new TestSuiteModel
        {
            Id = Store.Id(suite)!, Name = Store.NameOf(suite)!, Description = suite["description"]?.ToString()!,
            StartDateUtc = (DateTime?)suite["startDateUtc"], EndDateUtc = (DateTime?)suite["endDateUtc"], IsClosed = suite["isClosed"]?.GetValueKind() == JsonValueKind.True,
            EnvironmentUrl = r.Store.Find("ApplicationEnvironment", suite["applicationEnvironmentId"]?.ToString())?["url"]?.ToString()!,
            IsUserCompleted = Completion(r, Store.Id(suite)) != null,
            TestCaseSections = SectionsOf(r.Store, Store.Id(suite)).Select(section => new TestCaseSectionModel
            {
                Id = Store.Id(section)!, Name = Store.NameOf(section)!,
                TestCases = CasesOf(r.Store, Store.Id(section)).Select(c =>
                {
                    var inputs = InputsOf(r.Store, Store.Id(c)).ToList();
                    var mine = inputs.FirstOrDefault(i => Is(i, "userId", r.UserId));
                    return new TestCaseEditModel
                    {
                        Id = Store.Id(c)!, Name = Store.NameOf(c)!, TestCaseSectionId = Store.Id(section)!, TestSuiteId = Store.Id(suite)!, Order = (int?)c["order"] ?? 0,
                        IsPassed = mine?["isPassed"]?.GetValueKind() is JsonValueKind.True or JsonValueKind.False ? (bool)mine["isPassed"]! : null,
                        Comment = mine?["comment"]?.ToString()!,
                        NumberOfFiles = mine == null ? 0 : r.Store["TestCaseUserInputFile"].Count(f => Is(f, "testCaseUserInputId", Store.Id(mine))),
                        NumberPassedTests = inputs.Count(i => i["isPassed"]?.GetValueKind() == JsonValueKind.True),
                        NumberFailedTests = inputs.Count(i => i["isPassed"]?.GetValueKind() == JsonValueKind.False)
                    };
                }).ToList()
            }).ToList()
        });
    }

    private static IResult SetMyInput(Req r, string key)
    {
        var input = MyInput(r, r.Body?["testCaseId"]?.ToString());
        input[key] = r.Body![key]?.DeepClone();
        input["dateCreatedUtc"] = DateTime.UtcNow;
        return Results.Text(Store.Id(input));
    }

    private static IResult CreateTestCaseInputFile(Req r)
    {
        var input = MyInput(r, r.Body?["testCaseId"]?.ToString());
        var file = r.Body!.AsObject();
        file["testCaseUserInputId"] = Store.Id(input);
        file["addedById"] = r.UserId;
        file["addedByName"] = Store.NameOf(r.Store.Find("User", r.UserId) ?? new JsonObject());
        file["createdDate"] = DateTime.UtcNow;
        file["fileSize"] = file["fileSizeInBytes"]?.DeepClone();
        return Results.Json(r.Store.Save("TestCaseUserInputFile", file, r.UserId, r.TenantId));
    }

    private static IResult TestCaseInputFiles(Req r)
    {
        var inputId = r.Http.Request.Query["testCaseUserInputId"].ToString() is { Length: > 0 } id ? id
            : InputsOf(r.Store, r.Http.Request.Query["testCaseId"]).FirstOrDefault(i => Is(i, "userId", r.UserId)) is { } mine ? Store.Id(mine) : null;
        return Results.Json(r.Store["TestCaseUserInputFile"].Where(f => Is(f, "testCaseUserInputId", inputId)).ToList());
    }

    /// <summary>The inputs of all users for a test case that passed (or failed), with the user's name, the files and the story made of it.</summary>
    private static IResult TestCaseInputs(Req r, bool passed) => Results.Json(InputsOf(r.Store, r.Id)
        .Where(i => i["isPassed"]?.GetValueKind() == (passed ? JsonValueKind.True : JsonValueKind.False))
        .Select(i =>
        {
            var story = r.Store.Find("ProjectStory", i["storyId"]?.ToString());
            return new TestCaseUserInputEditModel
            {
                Id = Store.Id(i)!, TestCaseId = r.Id!, IsPassed = passed, Comment = i["comment"]?.ToString()!, StoryId = story == null ? null! : Store.Id(story)!,
                DateCreatedUtc = (DateTime?)i["dateCreatedUtc"] ?? default, UserName = Store.NameOf(r.Store.Find("User", i["userId"]?.ToString()) ?? new JsonObject())!,
                NumberOfFiles = r.Store["TestCaseUserInputFile"].Count(f => Is(f, "testCaseUserInputId", Store.Id(i))),
                StoryStatusId = story?["statusId"]?.ToString()!, StoryStatusName = Store.NameOf(r.Store.Find("ProjectStoryStatus", story?["statusId"]?.ToString()) ?? new JsonObject())!
            };
        }).ToList());

    private static IResult AttachInputFilesToStory(Req r)
    {
        var storyId = r.Http.Request.Query["storyId"].ToString();
        foreach (var file in r.Store["TestCaseUserInputFile"].Where(f => Is(f, "testCaseUserInputId", r.Http.Request.Query["testCaseUserInputId"])).ToList())
            r.Store.Save("ProjectStoryFile", new JsonObject(Store.NodeOptions)
            {
                ["storyId"] = storyId, ["fileName"] = file["fileName"]?.DeepClone(), ["contentType"] = file["contentType"]?.DeepClone(), ["fileSizeInBytes"] = file["fileSizeInBytes"]?.DeepClone(),
                ["originalFileName"] = file["originalFileName"]?.DeepClone(), ["url"] = file["url"]?.DeepClone(), ["azureFileId"] = file["fileServiceId"]?.DeepClone()
            }, r.UserId, r.TenantId);
        return Results.Text(storyId);
    }

    private static IResult UpdateTestCaseOrders(Req r)
    {
        foreach (var posted in r.Body?.AsArray().OfType<JsonObject>() ?? [])
            if (r.Store.Find("TestCase", posted["id"]?.ToString()) is { } testCase)
                testCase["order"] = posted["order"]?.DeepClone();
        return Results.Ok();
    }

    private static IResult MarkTestSuiteComplete(Req r)
    {
        var suiteId = r.Http.Request.Query["testSuiteId"].ToString();
        if (r.Store.Find("TestSuite", suiteId) == null)
            return Results.NotFound();
        if (Completion(r, suiteId) == null)
            r.Store.Save("TestSuiteUserCompletion", new JsonObject(Store.NodeOptions) { ["testSuiteId"] = suiteId, ["userId"] = r.UserId, ["dateCompletedUtc"] = DateTime.UtcNow }, r.UserId, r.TenantId);
        return Results.Ok();
    }

    /// <summary>A copy of the suite, its sections and their cases; the users' inputs stay with the original.</summary>
    private static IResult CloneTestSuite(Req r)
    {
        if (r.Store.Find("TestSuite", r.Id) is not { } suite)
            return Results.NotFound();
        JsonObject Copy(JsonObject x, string? parentKey, string? parentId)
        {
            var copy = (JsonObject)x.DeepClone();
            foreach (var key in new[] { "id", "dateCreatedUtc", "createdById" })
                copy.Remove(key);
            if (parentKey != null)
                copy[parentKey] = parentId;
            return copy;
        }
        var clone = r.Store.Save("TestSuite", Copy(suite, null, null), r.UserId, r.TenantId);
        foreach (var section in SectionsOf(r.Store, Store.Id(suite)).ToList())
        {
            var sectionCopy = r.Store.Save("TestCaseSection", Copy(section, "testSuiteId", Store.Id(clone)), r.UserId, r.TenantId);
            foreach (var testCase in CasesOf(r.Store, Store.Id(section)).ToList())
                r.Store.Save("TestCase", Copy(testCase, "testCaseSectionId", Store.Id(sectionCopy)), r.UserId, r.TenantId);
        }
        return Results.Text(Store.Id(clone));
    }

    /// <summary>Keeps, per recipient, the mail that would be sent, and makes the suite visible to the client.</summary>
    private static IResult EmailTestSuite(Req r)
    {
        var email = r.Body.Deserialize<TestSuiteEmailModel>(Store.Json)!;
        if (r.Store.Find("TestSuite", email.TestSuiteId) is not { } suite)
            return Results.NotFound();
        foreach (var target in email.Targets ?? [])
            r.Store.Save("TestSuiteEmail", new JsonObject(Store.NodeOptions)
            {
                ["testSuiteId"] = email.TestSuiteId, ["email"] = target.Email, ["firstName"] = target.FirstName, ["lastName"] = target.LastName,
                ["subject"] = email.Subject, ["body"] = email.Body
            }, r.UserId, r.TenantId);
        suite["isVisibleToClient"] = true;
        return Results.Ok();
    }
}
