// Stand-in for the QuareVex server (host): answers every api/… route from the store, by convention (Get/Create/Update/Delete on a collection named by the route) plus the special handlers below.
using System.Collections;
using System.Security.Claims;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using QuareVex.Shared.Constants.Authentication;
using QuareVex.Shared.Constants.TenantIntegrations;
using QuareVex.Shared.Constants.Tickets;
using QuareVex.Shared.Constants.UserNotifications;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.ClientCredentials;
using QuareVex.Shared.Models.Clients;
using QuareVex.Shared.Models.Environments;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.Google;
using QuareVex.Shared.Models.Links;
using QuareVex.Shared.Models.Tenants;
using Telerik.DataSource;
using Telerik.DataSource.Extensions;

namespace QuareVex.Server;

/// <summary>One api request: Key is "Controller/Action" (a leading "customer/" dropped), Id the record id the route names.</summary>
public record Req(HttpContext Http, Store Store, string Ctrl, string Action, string? PathId, JsonNode? Body, IFormFile? File)
{
    public string Key => $"{Ctrl}/{Action}";
    public ClaimsPrincipal User => Http.User;
    public string? UserId => User.GetId();
    public string? TenantId => User.GetTenantId();
    public string? Id => PathId ?? Http.Request.Query["id"].FirstOrDefault() ?? Http.Request.Query.Select(q => q.Value.ToString()).FirstOrDefault()
        ?? (Body is JsonValue value ? value.ToString() : Body?["id"]?.ToString());
}

public static partial class Api
{
    // Grid reads materialize records into the view model the client reads, so the DataSourceRequest can filter and sort by member.
    private static readonly Dictionary<string, Type> GridTypes = new(StringComparer.OrdinalIgnoreCase)
    {
        ["Client/GetClientGridModels"] = typeof(ClientGridViewModel),
        ["ClientCredentials/GetGrid"] = typeof(ClientCredentialsGridViewModel),
        ["Links/GetLinkGridModels"] = typeof(AssetLinkGridViewModel),
        ["Google/GetClientGoogleDocGridViewModels"] = typeof(GoogleFileGridViewModel),
        ["Google/GetProjectGoogleDocGridViewModels"] = typeof(GoogleFileGridViewModel),
        ["Environment/GetGrid"] = typeof(EnvironmentGridViewModel),
        ["Project/GetProjectGridModels"] = typeof(QuareVex.Shared.Models.Projects.ProjectGridViewModel),
        ["Project/GetProjectNoteGridModels"] = typeof(QuareVex.Shared.Models.Projects.ProjectNoteGridViewModel),
        ["Examples_Customer/GetGrid"] = typeof(QuareVex.Shared.Models.Examples.EX_CustomerGridModel),
        ["Sprint/GetSprintGridModels"] = typeof(QuareVex.Shared.Models.Sprints.SprintGridViewModel),
        ["AccountType/GetGrid"] = typeof(QuareVex.Shared.Models.AccountTypes.AccountTypeGridViewModel),
        ["User/GetGrid"] = typeof(QuareVex.Shared.Models.Users.UserGridModel),
        ["User/GetClientUsersGrid"] = typeof(QuareVex.Shared.Models.Users.UserGridModel),
        ["Pto/GetEmployeePtoRequestGridModels"] = typeof(QuareVex.Shared.Models.Pto.EmployeePtoRequestGridViewModel),
        ["Tenant/GetGrid"] = typeof(TenantGridModel),
        ["Application/GetGrid"] = typeof(QuareVex.Shared.Models.Applications.ApplicationGridViewModel),
        ["Sow/GetSowGridModels"] = typeof(QuareVex.Shared.Models.StatementsOfWork.SowGridViewModel),
        ["Employee/GetEmployeeGridModels"] = typeof(QuareVex.Shared.Models.Employees.EmployeeGridViewModel),
        ["Pto/GetEmployeeSickDayGridModels"] = typeof(QuareVex.Shared.Models.EmployeeSickDays.EmployeeSickDayGridViewModel),
        ["SendGrid/GetEvents"] = typeof(QuareVex.Shared.Models.Sendgrid.SendGridEventViewModel),
        ["Ticket/GetTicketGridModels"] = typeof(QuareVex.Shared.Models.Tickets.TicketGridViewModel),
    };

    // "Controller/Noun" → collection, where the noun in the action does not name the collection.
    private static readonly Dictionary<string, string> Collections = new(StringComparer.OrdinalIgnoreCase)
    {
        ["Client/Contact"] = "ClientContact",
        ["Client/ClientUser"] = "User",
        ["User/ClientUser"] = "User",
        ["User/ClientUsers"] = "User",
        ["Pto/EmployeePtoRequest"] = "PtoRequest",
        ["Pto/"] = "PtoRequest",
        ["Google/ClientGoogleDoc"] = "GoogleDoc",
        ["Google/ProjectGoogleDoc"] = "GoogleDoc",
        ["Project/Type"] = "ProjectType",
        ["Project/Epic"] = "ProjectEpic",
        ["Project/Story"] = "ProjectStory",
        ["Project/ProjectEpicStory"] = "ProjectStory",
        ["Project/StoryPriorities"] = "ProjectStoryPriority",
        ["Storyboard/StoryStatus"] = "ProjectStoryStatus",
        ["Sprint/AllSprint"] = "Sprint",
        ["Sprint/OpenSprint"] = "Sprint",
        ["Quickbooks/Customer"] = "QuickbooksCustomer",
        ["Quickbooks/Terms"] = "QuickbooksTerm",
        ["Quickbooks/Items"] = "QuickbooksItem",
        ["EmployeeTask/TaskStatus"] = "EmployeeTaskStatus",
        ["Quickbooks/Invoice"] = "QuickbooksInvoice",
        ["Examples_Support/Request"] = "SupportRequest",
        ["Examples_Customer/"] = "EX_Customer",
        ["Examples_Customer/Customers"] = "EX_Customer",
        ["examples_task/Statuses"] = "EX_TaskStatus",
        ["examples_invoices/invoice"] = "EX_Invoice",
        ["examples_invoices/InvoiceItem"] = "EX_InvoiceItem",
        ["examples_invoices/ActiveInvoiceStatuses"] = "EX_InvoiceStatus",
        ["examples_invoices/InvoicePaymentMethods"] = "EX_InvoicePaymentMethod",
        ["examples_invoices/InvoicePayment"] = "EX_InvoicePayment",
        ["examples_invoices/OrgInvoiceTerms"] = "EX_InvoiceTerm",
        ["Example_Ach/Ach"] = "EX_AchAuthorization",
        ["Sprint/FinancialStatus"] = "SprintFinancialStatus",
        ["SprintReview/Status"] = "SprintReviewStatus",
        ["Billable/RecurringType"] = "BillableRecurrenceType",
        ["TestSuites/Section"] = "TestCaseSection",
        ["Project/EnhancedDropdown"] = "Project",
        ["Sow/Status"] = "StatementOfWorkStatus",
        ["Sow/Type"] = "StatementOfWorkType",
        ["Sow/BillingType"] = "StatementOfWorkBillingType",
        ["User/Obnolia"] = "User",
        ["EmployeeResource/Resource"] = "EmployeeSprintResource",
        ["EmployeeResource/ResourceAllocation"] = "EmployeeSprintResourceAllocation",
        ["Ticket/ClientTicket"] = "Ticket",
        ["Content/SnippetType"] = "ContentSnippetType",
        ["DevOps/TeamProjects"] = "DevOpsTeamProject",
        ["DevOps/Repositories"] = "DevOpsRepository",
        ["DevOps/Pipelines"] = "DevOpsPipeline",
        ["DevOps/Users"] = "DevOpsUser",
    };

    // Creates whose answer the client reads as text (the new id).
    private static readonly HashSet<string> TextAnswers = new(StringComparer.OrdinalIgnoreCase)
    {
        "Examples_Support/CreateRequest",
        "User/Add",
        "Examples_Customer/Add",
        "Examples_Customer/Update",
        "Marketing/CreateEmailTemplate",
        "TestSuites/Add", "TestSuites/Update", "TestSuites/AddSection", "TestSuites/UpdateSection", "TestSuites/AddTestCase", "TestSuites/UpdateTestCase",
        "Sow/UpdateSow",
    };

    // Fields a view model shows that the posted model names otherwise.
    private static readonly Dictionary<string, Action<JsonObject>> Views = new(StringComparer.OrdinalIgnoreCase)
    {
        ["ClientFile"] = x => Copy(x, ("name", "originalFileName"), ("fileSize", "fileSizeInBytes"), ("createdDate", "dateCreatedUtc"), ("addedById", "createdById")),
        ["GoogleDoc"] = x => Copy(x, ("dateCreated", "dateCreatedUtc")),
        ["ProjectPostFile"] = x => Copy(x, ("name", "originalFileName"), ("fileSize", "fileSizeInBytes"), ("createdDate", "dateCreatedUtc"), ("addedById", "createdById"), ("addedByName", "createdByName")),
        ["ProjectPostReplyFile"] = x => Copy(x, ("name", "originalFileName"), ("fileSize", "fileSizeInBytes"), ("createdDate", "dateCreatedUtc"), ("addedById", "createdById"), ("addedByName", "createdByName")),
        ["SowFile"] = x => Copy(x, ("name", "originalFileName"), ("fileSize", "fileSizeInBytes"), ("createdDate", "dateCreatedUtc"), ("addedById", "createdById"), ("addedByName", "createdByName")),
        ["ProjectFile"] = x => Copy(x, ("name", "originalFileName"), ("fileSize", "fileSizeInBytes"), ("createdDate", "dateCreatedUtc"), ("addedById", "createdById"), ("addedByName", "createdByName")),
        ["ProjectStoryFile"] = x => Copy(x, ("name", "originalFileName"), ("fileSize", "fileSizeInBytes"), ("createdDate", "dateCreatedUtc"), ("addedById", "createdById"), ("addedByName", "createdByName")),
        ["ProjectComment"] = x => Copy(x, ("createdOn", "dateCreatedUtc"), ("createdByUserId", "createdById")),
        ["ProjectStoryComment"] = x => Copy(x, ("createdOn", "dateCreatedUtc"), ("createdByUserId", "createdById")),
        ["ProjectNote"] = x => Copy(x, ("createdDate", "dateCreatedUtc")),
        ["User"] = x => x["accountTypes"] ??= new JsonArray(x["accountType"]?.DeepClone()),
        ["EmployeeSickDay"] = x => Copy(x, ("sickDayDate", "dateOfSickDayUTc"), ("recordedById", "createdById"), ("recordedByName", "createdByName")),
        ["Ticket"] = x => Copy(x, ("client", "clientName"), ("project", "projectName"), ("type", "typeName"), ("severity", "severityName"), ("status", "statusName"), ("dateCreated", "dateCreatedUtc")),
        ["TicketComment"] = x => Copy(x, ("createdOn", "dateCreatedUtc"), ("createdByUserId", "createdById")),
        ["TicketFile"] = x => Copy(x, ("name", "originalFileName"), ("fileSize", "fileSizeInBytes"), ("createdDate", "dateCreatedUtc"), ("addedById", "createdById"), ("addedByName", "createdByName")),
    };

    private static readonly Dictionary<string, Func<Req, IResult>> Special = new(StringComparer.OrdinalIgnoreCase)
    {
        ["Status/Status"] = r => Results.Json(new StatusModel { Database = true, Version = typeof(Api).Assembly.GetName().Version!.ToString() }),
        ["UserSetting/GetUserSetting"] = r => Results.Json(Mine(r, "UserSetting").FirstOrDefault() ?? new JsonObject { ["userId"] = r.UserId }),
        ["UserSetting/SaveUserSetting"] = r => { r.Body!["userId"] = r.UserId; return Results.Json(r.Store.Save("UserSetting", r.Body.AsObject(), r.UserId, r.TenantId)); },
        ["Notification/GetUserNotifications"] = r => Results.Json(Mine(r, "UserNotification").OrderByDescending(n => n["dateCreatedUtc"]?.ToString())),
        ["Notification/GetUnreadUserNotifications"] = r => Results.Json(Mine(r, "UserNotification").Where(n => n["isRead"]?.GetValue<bool>() != true)),
        ["Notification/MarkAsRead"] = r => Set(r, "UserNotification", "isRead", true),
        ["Notification/MarkAsUnread"] = r => Set(r, "UserNotification", "isRead", false),
        ["Ticket/GetTicketStatusCount"] = TicketCount,
        ["Sprint/GetCurrentSprint"] = r => r.Store["Sprint"].FirstOrDefault(s => s["isClosed"]?.GetValueKind() != JsonValueKind.True
            && (DateTime?)s["start"] <= DateTime.UtcNow && DateTime.UtcNow < ((DateTime?)s["end"])?.AddDays(1)) is { } sprint ? Results.Json(sprint) : Results.NoContent(),
        ["DevOps/IsEnabled"] = r => Results.Json(r.Store["TenantIntegration"].Any(t => t["tenantIntegrationTypeId"]?.ToString() == TenantApplicationTypeIds.AzureDevOps
            && t["tenantId"]?.ToString() == r.TenantId && t["isActive"]?.GetValueKind() != JsonValueKind.False)),
        ["Dashboard/GetTotalActiveReleases"] = r => Results.Text(r.Store["ApplicationRelease"].Count(a => a["isActive"]?.GetValueKind() != JsonValueKind.False && !Published(a)).ToString()),
        ["Dashboard/GetTotalOpenTickets"] = DashOpenTickets,
        ["Dashboard/GetTotalIncompleteStories"] = r => DashCount(DashStories(r).Where(s => !Completed(s))),
        ["Dashboard/GetTotalUnassignedStories"] = r => DashCount(DashStories(r).Where(s => !Completed(s) && Str(s["assignedToId"]) == null)),
        ["Dashboard/GetTotalUnplannedStories"] = r => DashCount(DashStories(r).Where(s => !Completed(s) && Str(s["sprintId"]) == null)),
        ["Dashboard/GetTotalActiveTests"] = DashActiveTests,
        ["Dashboard/GetTotalProposals"] = r => DashOfClient(r, "Sow"),
        ["Dashboard/GetTotalInvoices"] = r => DashOfClient(r, "QuickbooksInvoice"),
        ["Dashboard/GetUserStoryAssignments"] = r => Results.Json(DashPerUser(r, DashAssigned(r, false))),
        ["Dashboard/GetUserStoryCompleted"] = r => Results.Json(DashPerUser(r, DashAssigned(r, true))),
        ["Dashboard/GetUserStoryCompletedOnTime"] = r => Results.Json(DashPerUser(r, DashAssigned(r, true).Where(s => OnTime(r, s)))),
        ["Dashboard/GetUserStoryAssignmentsByProject"] = DashStoriesByProject,
        ["Dashboard/GetUserStoryEstimatesByProject"] = DashEstimatesByProject,
        ["Employee/GetUsersSickDays"] = SickDays,
        ["Project/GetUnviewedProjectPostCount"] = r => Results.Json(r.Store["ProjectPost"].Count(p => p["parentPostId"] == null && p["createdById"]?.ToString() != r.UserId
            && !r.Store["ProjectPostEvent"].Any(e => e["projectPostId"]?.ToString() == Store.Id(p) && e["createdById"]?.ToString() == r.UserId))),
        ["Utilities/RefreshUserClaims"] = r => r.Store.Find("User", r.UserId) is { } user ? SignIn(r, user, r.User.FindFirst(ClaimType.ImpersonatedById)?.Value) : Results.NotFound(),
        ["Utilities/ShareItemToSlackMessage"] = r => Results.Json(r.Store.Save("SlackMessage", r.Body!.AsObject(), r.UserId, r.TenantId)),
        ["Impersonation/StartImpersonation"] = r => r.Store.Find("User", r.Id) is { } user ? SignIn(r, user, r.User.FindFirst(ClaimType.ImpersonatedById)?.Value ?? r.UserId) : Results.NotFound(),
        ["Impersonation/EndImpersonation"] = r => r.Store.Find("User", r.User.FindFirst(ClaimType.ImpersonatedById)?.Value) is { } user ? SignIn(r, user, null) : Results.BadRequest(),
        ["User/GetSlackUserSelectors"] = r => Results.Json(r.Store["SlackUser"]),
        ["Content/GetSnippetSelectors"] = r => Results.Json(r.Store["Snippet"].Where(s => r.PathId == null || s["contentSnippetTypeId"]?.ToString() == r.PathId).OrderBy(Store.NameOf)
            .Select(s => new DropdownItem { Name = Store.NameOf(s)!, Value = Store.Id(s)! })),
        ["Client/Create"] = r => Created(r, "Client", ActionTypes.Clients),
        ["Project/Create"] = r => Created(r, "Project", ActionTypes.Projects),
        ["Client/GetClientByProjectId"] = r => Found(r.Store.Find("Client", r.Store.Find("Project", r.Id)?["clientId"]?.ToString())),
        // A company user has no client: null, as the customer dashboard loads it before sending such a user on.
        ["Client/GetUsersClient"] = r => r.Store.Find("Client", ClientOf(r)) is { } client ? Results.Json(client) : Results.Text("null", "application/json"),
        ["Client/IsClientQuickbooksConnected"] = r => Results.Json(r.Store["QuickbooksToken"].Count > 0),
        ["ClientCredentials/RequestText"] = r => r.Store.Find("ClientCredential", r.Id) is { } c ? Results.Text(c["secureText"]?.ToString() ?? "") : Results.NotFound(),
        ["Google/Authorize"] = r => Results.Json(new GoogleAuthResponse { IsAuthorized = true }),
        ["Project/GetProjectFilter"] = r => GetFilter(r, "ProjectFilter"),
        ["Project/SaveProjectFilter"] = r => SaveFilter(r, "ProjectFilter"),
        ["Project/GetProjectPlannerFilter"] = r => GetFilter(r, "ProjectPlannerFilter"),
        ["Project/SaveProjectPlannerFilter"] = r => SaveFilter(r, "ProjectPlannerFilter"),
        ["Project/GetProjectPowerTableFilter"] = r => GetFilter(r, "ProjectPowerTableFilter"),
        ["Project/SaveProjectPowerTableFilter"] = r => SaveFilter(r, "ProjectPowerTableFilter"),
        ["Project/GetProjectGridModels"] = ProjectGrid,
        ["Project/GetProjectDetailsModel"] = ProjectDetails,
        ["Project/GetProjectEpics"] = ProjectEpics,
        ["Project/CreateProjectEpic"] = r => Results.Json(SaveAs(r, "ProjectEpic", "epicId")),
        ["Project/UpdateProjectEpic"] = r => Results.Json(SaveAs(r, "ProjectEpic", "epicId")),
        ["Project/CreateProjectEpicStory"] = r => StoryMessage(r, SaveStory, "StoryCreated"),
        ["Project/UpdateProjectStory"] = r => StoryMessage(r, SaveStory, "StoryUpdate"),
        ["Project/GetStoryEditModelById"] = r => r.Store.Find("ProjectStory", Query(r, "storyId")) is { } story ? Results.Json(StoryView(r.Store, story)) : Results.Text("null", "application/json"),
        ["Project/GetProjectEpicStories"] = r => Results.Json(StoriesOf(r, "epicId", Query(r, "epicId")).Select(s => StoryView(r.Store, s)).ToList()),
        ["Project/UpdateProjectStoryEpic"] = r => SetStory(r, Str(r.Body?["storyId"]), ("epicId", r.Body?["epicId"])),
        ["Project/UpdateProjectStoryStatus"] = r => StoryMessage(r, r => SetStory(r, Str(r.Body?["storyId"]), ("statusId", r.Body?["statusId"])), "StoryUpdate"),
        ["Project/UpdateStoryIsStarred"] = r => SetStory(r, Query(r, "storyId"), ("isStarred", bool.TryParse(Query(r, "isStarred"), out var starred) ? starred : null)),
        ["Project/UpdateStoryGeneralPriority"] = r => SetStory(r, Query(r, "storyId"), ("generalPriority", int.TryParse(Query(r, "priority"), out var priority) ? priority : null)),
        ["Project/AssignStoryToUser"] = r => SetStory(r, Query(r, "storyId"), ("assignedToId", Query(r, "userId"))),
        ["Project/AssignStoryToSprint"] = r => SetStory(r, Query(r, "storyId"), ("sprintId", Query(r, "sprintId"))),
        ["Project/UpdateMultipleStories"] = MultiEditStories,
        ["Project/GetProjectPowerTableGridModels"] = PowerTableRows,
        ["Project/CreatePowerTableStory"] = SavePowerTableStory,
        ["Project/UpdatePowerTableStory"] = SavePowerTableStory,
        ["Project/GetProjectComments"] = r => Comments(r, "ProjectComment", "projectId"),
        ["Project/GetProjectCommentReplies"] = r => Comments(r, "ProjectComment", "projectId"),
        ["Project/CreateProjectComment"] = r => Results.Json(SaveAs(r, "ProjectComment", "commentId")),
        ["Project/UpdateProjectComment"] = r => Results.Json(SaveAs(r, "ProjectComment", "commentId")),
        ["Project/GetProjectStoryComments"] = r => Comments(r, "ProjectStoryComment", "storyId"),
        ["Project/GetProjectStoryCommentReplies"] = r => Comments(r, "ProjectStoryComment", "storyId"),
        ["Project/CreateProjectStoryComment"] = r => Results.Json(SaveAs(r, "ProjectStoryComment", "commentId")),
        ["Project/UpdateProjectStoryComment"] = r => Results.Json(SaveAs(r, "ProjectStoryComment", "commentId")),
        ["Project/GetProjectStoryFileViewModels"] = r => Results.Json(r.Store["ProjectStoryFile"].Where(f => Str(f["storyId"]) == r.Id).Select(f => View(r.Store, "ProjectStoryFile", f, null)).ToList()),
        ["Project/GetProjectStoryFiles"] = r => Results.Json(r.Store["ProjectStoryFile"].Where(f => Str(f["storyId"]) == r.Id).ToList()),
        ["User/GetObnoliaSelector"] = CompanyUsers,
        ["Tag/GetAllTags"] = r => Results.Json(r.Store["Tag"].OrderBy(Store.NameOf).Select(t => new JsonObject { ["tagId"] = Store.Id(t), ["name"] = Str(t["name"]) }).ToList()),
        ["Tag/CreateStoryTag"] = r => CreateTag(r, "StoryTag"),
        ["Tag/CreateEpicTag"] = r => CreateTag(r, "EpicTag"),
        ["Tag/DeleteStoryTags"] = r => DeleteTags(r, "StoryTag", "storyId"),
        ["Tag/DeleteEpicTags"] = r => DeleteTags(r, "EpicTag", "epicId"),
        ["Google/GetClientGoogleDocGridViewModels"] = r => FolderDocs(r, "Client"),
        ["Google/GetProjectGoogleDocGridViewModels"] = r => FolderDocs(r, "Project"),
        ["Profile/GetProfile"] = r => Found(r.Store.Find("User", r.UserId)),
        ["Profile/Update"] = UpdateProfile,
        ["IdentityExtensions/SendUserPasswordReset"] = SendPasswordReset,
        ["IdentityExtensions/SendUserActivationText"] = r => Results.Ok(),
        ["User/GetUserPermissions"] = UserPermissions,
        ["User/UpdateUserPermissions"] = UpdateUserPermissions,
        ["Pto/GetEmployeePtoRequestGridModels"] = PtoRequestGrid,
        ["Pto/CreatePtoRequest"] = CreatePtoRequest,
        ["Pto/UpdatePtoRequest"] = UpdatePtoRequest,
        ["file/UploadSecureFile"] = Upload,
        ["file/UploadPublicFile"] = Upload,
        ["file/Download"] = r => r.Store.Files.TryGetValue(r.Id ?? "", out var f) ? Results.File(f.Bytes, f.ContentType, f.Name) : Results.NotFound(),
        ["Offers/RemoveUpc"] = r => Results.Ok(),
        ["Project/GetAllProjectsReportGrid"] = AllProjectsReport,
        ["Reporting/GetDailyCompletedStories"] = DailyCompletedStories,
        ["examples_invoices/getinvoices"] = r => Results.Json(r.Store["EX_Invoice"].Select(i => InvoiceView(r.Store, i))),
        ["examples_invoices/GetInvoiceViewModel"] = r => r.Store.Find("EX_Invoice", r.Id) is { } invoice ? Results.Json(InvoiceView(r.Store, invoice)) : Results.NotFound(),
        ["examples_invoices/getinvoicebyid"] = r => Found(r.Store.Find("EX_Invoice", r.Id)),
        ["examples_invoices/getinvoiceitemsbyinvoiceid"] = r => Results.Json(InvoiceRecords(r.Store, "EX_InvoiceItem", r.Id)),
        ["examples_invoices/GetInvoicePayments"] = r => Results.Json(InvoiceRecords(r.Store, "EX_InvoicePayment", r.Id)),
        ["examples_task/GetEX_Tasks"] = r => Results.Json(r.Store["EX_Task"].Select(t => TaskView(r.Store, t))),
        ["examples_task/GetEX_Task"] = r => r.Store.Find("EX_Task", r.Id) is { } task ? Results.Json(TaskView(r.Store, task)) : Results.NotFound(),
        ["examples_task/CreateTask"] = SaveTask,
        ["examples_task/EditTask"] = SaveTask,
        ["examples_task/UpdateTask"] = SaveTask,
        ["RoutingNumber/Lookup"] = RoutingNumberLookup,
        ["Examples_Policy/GetActiveVirtualized"] = ActivePolicies,
        ["Examples_Policy/GetActivePolicyCount"] = r => Results.Json(ActivePolicies(r.Store, r.Http.Request.Query["searchText"]).Count()),
        ["Sprint/GetLatestSprint"] = r => r.Store["Sprint"].MaxBy(s => (DateTime?)s["end"]) is { } sprint ? Results.Json(sprint) : Results.NoContent(),
        ["Sprint/GetOpenSprintSelectors"] = OpenSprintSelectors,
        ["Sprint/GetRangedSprintSelectors"] = RangedSprintSelectors,
        ["Sprint/GetSprintFinancials"] = SprintFinancials,
        ["Sprint/GetAvailableSprintReviewSprintsSelectors"] = AvailableReviewSprints,
        ["Sprint/GetSprintsWithSprintReviewsSelectors"] = ReviewedSprints,
        ["SprintReview/GetSprintReviewGridModels"] = SprintReviewGrid,
        ["SprintReview/GetSprintReviewAddEditModelBySprintId"] = r => r.Store.Find("SprintReview", SowQuery(r, "sprintReviewId")) is { } review ? Results.Json(View(r.Store, "SprintReview", review, null)) : Results.NotFound(),
        ["SprintReview/GetSprintReviewDetailsModel"] = r => ReviewDetails(r.Store, SowQuery(r, "sprintReviewId")) is { } details ? Results.Json(details) : Results.NotFound(),
        ["SprintReview/CreateSprintReview"] = SaveSprintReview,
        ["SprintReview/UpdateSprintReview"] = SaveSprintReview,
        ["SprintReview/Delete"] = r => r.Store.Remove("SprintReview", r.Id) is { } review ? Results.Text(Store.Id(review)) : Results.NotFound(),
        ["SprintReview/GetSprintReviewFeedbackItems"] = r => Results.Json(FeedbackItems(r.Store, SowQuery(r, "sprintReviewId"))),
        ["SprintReview/CreateFeedbackItem"] = SaveFeedbackItem,
        ["SprintReview/UpdateFeedbackItem"] = SaveFeedbackItem,
        ["SprintReview/DeleteFeedbackItem"] = DeleteFeedbackItem,
        ["SprintReview/CreateSprintReviewByteArray"] = SprintReviewPdf,
        ["SprintReview/EmailSprintReview"] = EmailSprintReview,
        ["Sprint/GetSprintsWithFinancialSelector"] = r => Selectors(r.Store["Sprint"].Where(s => r.Store["SprintFinancial"].Any(f => f["sprintId"]?.ToString() == Store.Id(s))).Select(AsSprint)),
        ["Quickbooks/SyncQbPaymentsWithBillables"] = r => Results.Ok(),
        ["EmployeeTask/CreateEmployeeTask"] = SaveEmployeeTask,
        ["EmployeeTask/UpdateEmployeeTask"] = SaveEmployeeTask,
        ["EmployeeTask/GetEmployeeTasksGridModels"] = EmployeeTaskGrid,
        ["EmployeeTask/SaveEmployeeTasksFilter"] = r => { r.Body!["userId"] = r.UserId; r.Body["id"] = Mine(r, "EmployeeTasksFilter").FirstOrDefault()?["id"]?.DeepClone(); return Results.Json(r.Store.Save("EmployeeTasksFilter", r.Body.AsObject(), r.UserId, r.TenantId)); },
        ["EmployeeTask/GetEmployeeTasksFilter"] = r => Mine(r, "EmployeeTasksFilter").FirstOrDefault() is { } filter ? Results.Json(filter) : Results.Ok(),
        ["Billable/CreateBillable"] = SaveBillable,
        ["Billable/UpdateBillable"] = SaveBillable,
        ["Billable/GetBillableViewModelsByTaskId"] = r => Results.Json(r.Store["Billable"].Where(b => b["employeeTaskId"]?.ToString() == r.Id).Select(b => View(r.Store, "Billable", b, null)).ToList()),
        ["Marketing/CreateWebContact"] = CreateWebContact,
        ["Marketing/GetWebContacts"] = r => Results.Json(Filter(r.Store["WebContact"], Filters(r, "WebContact")).OrderByDescending(x => (DateTime?)x["dateCreatedUtc"]).ToList()),
        ["Marketing/UpdateWebContactStatus"] = UpdateWebContactStatus,
        ["Marketing/GetEmailTemplates"] = EmailTemplates,
        ["Marketing/GetEmailTemplateEditModel"] = EmailTemplateEditModel,
        ["Marketing/UpdateEmailTemplate"] = UpdateEmailTemplate,
        ["Marketing/CopyEmailTemplate"] = CopyEmailTemplate,
        ["Marketing/GetEmailTemplateTargets"] = r => Results.Json(OfTemplate(r, "EmailTemplateTarget").ToList()),
        ["Marketing/GetEmailTemplateAttachments"] = EmailTemplateAttachments,
        ["Marketing/AddAllClientsToEmailTemplate"] = r => AddTargets(r, "Client"),
        ["Marketing/AddAllClientContactsToEmailTemplate"] = r => AddTargets(r, "ClientContact"),
        ["Marketing/AddAllClientUsersToEmailTemplate"] = r => AddTargets(r, "User"),
        ["Marketing/AddAllWebContactsToEmailTemplate"] = r => AddTargets(r, "WebContact"),
        ["Marketing/SendEmailCampaign"] = SendEmailCampaign,
        ["Marketing/SendTestEmail"] = SendTestEmail,
        ["Tenant/GetGrid"] = TenantGrid,
        ["SendGrid/GetEvents"] = SendGridEvents,
        ["Project/GetProjectPosts"] = ProjectPosts,
        ["Project/CreateProjectPost"] = SavePost,
        ["Project/UpdateProjectPost"] = SavePost,
        ["Project/DeleteProjectPost"] = DeletePost,
        ["Project/GetProjectPostEditModelById"] = ReadPost,
        ["Project/GetProjectPostEvents"] = PostEvents,
        ["Project/CreateProjectPostReply"] = SaveReply,
        ["Project/UpdateProjectPostReply"] = SaveReply,
        ["Project/DeleteProjectPostReply"] = DeleteReply,
        ["Project/GetProjectPostReplyEditModelById"] = r => Found(r.Store.Find("ProjectPostReply", Query(r, "replyId"))),
        ["Project/GetProjectPostReplyModels"] = Replies,
        ["Project/CreateProjectPostFile"] = r => SavePostFile(r, "ProjectPostFile"),
        ["Project/CreateProjectPostReplyFile"] = r => SavePostFile(r, "ProjectPostReplyFile"),
        ["Project/DeleteProjectPostFile"] = r => DeletePostFile(r, "ProjectPostFile"),
        ["Project/DeleteProjectPostReplyFile"] = r => DeletePostFile(r, "ProjectPostReplyFile"),
        ["Project/GetProjectPostFileViewModels"] = r => Results.Json(PostFiles(r, "ProjectPostFile", "projectPostId", r.Id).ToList()),
        ["Project/GetProjectPostFiles"] = r => Results.Json(r.Store["ProjectPostFile"].Where(f => Str(f["projectPostId"]) == r.Id).ToList()),
        ["Project/GetProjectPostReplyFileViewModels"] = r => Results.Json(PostFiles(r, "ProjectPostReplyFile", "projectPostReplyId", r.Id).ToList()),
        ["Project/GetProjectPostReplyFiles"] = r => Results.Json(r.Store["ProjectPostReplyFile"].Where(f => Str(f["projectPostReplyId"]) == r.Id).ToList()),
        ["SendGrid/GetMessageEvents"] = MessageEvents,
        ["Application/GetGrid"] = ApplicationGrid,
        ["Application/GetApplicationFilter"] = ApplicationFilter,
        ["Application/SaveApplicationFilter"] = SaveApplicationFilter,
        ["Application/GetWorkItemsFromMissingCommits"] = r => Results.Json(new QuareVex.Shared.Models.ApplicationReleases.ApplicationReleaseWorkItemsModel()),
        ["ApplicationRelease/GetGrid"] = ReleaseGrid,
        ["ApplicationRelease/Create"] = SaveRelease,
        ["ApplicationRelease/Update"] = SaveRelease,
        ["ApplicationRelease/Delete"] = DeleteRelease,
        ["ApplicationRelease/GetReleaseWorkItems"] = ReleaseWorkItems,
        ["ApplicationRelease/GetReleaseBuildInformation"] = ReleaseBuildInformation,
        ["ApplicationRelease/HasMissingCommits"] = r => Results.Json(ReleaseDeployments(r.Store, r.Id).Any(d => MissingCommits(r.Store, d).Any())),
        ["ApplicationRelease/GetCommitsGrid"] = r => ReleaseCommitGrid(r, true),
        ["ApplicationRelease/GetMissingCommitsGrid"] = r => ReleaseCommitGrid(r, false),
        ["Application/GetMissingCommitsGrid"] = ApplicationCommitGrid,
        ["ApplicationRelease/ReleaseActionDetails"] = ReleaseActionDetails,
        ["ApplicationRelease/ReleaseActions"] = ReleaseActions,
        // A merge is done at once here (Azure DevOps is not called), so none is ever in progress and one may always start.
        ["DevOps/CanMergeDevelopIntoRelease"] = r => Results.Ok(),
        ["DevOps/CanMergeDevelopIntoDeployment"] = r => Results.Ok(),
        ["DevOps/MergeDevelopIntoRelease"] = r => r.Store.Find("ApplicationRelease", r.Id) is { } release ? MergeDevelop(r, Deployments(release).ToList()) : Results.NotFound(),
        ["DevOps/MergeDevelopIntoDeployment"] = r => DeploymentOf(r.Store, r.Id) is { } deployment ? MergeDevelop(r, [deployment]) : Results.NotFound(),
        ["Quickbooks/GetAuthorizationUrl"] = QuickbooksAuthorizationUrl,
        ["Quickbooks/GetBearerToken"] = QuickbooksBearerToken,
        ["Quickbooks/HasValidAccessToken"] = HasQuickbooksToken,
        ["Quickbooks/GetCustomerSelectors"] = QuickbooksCustomerSelectors,
        ["Quickbooks/GetCustomerGridModels"] = QuickbooksCustomerGrid,
        ["Quickbooks/GetInvoiceGridModels"] = QuickbooksInvoiceGrid,
        ["Quickbooks/CreateBatchInvoicesFromBillables"] = BatchInvoices,
        ["Quickbooks/DeleteInvoice"] = DeleteQuickbooksInvoice,
        ["Quickbooks/EmailInvoiceToClient"] = EmailQuickbooksInvoice,
        ["Quickbooks/DownloadInvoicePdf"] = InvoicePdf,
        ["Quickbooks/GetClientInvoiceGridModels"] = ClientInvoices,
        ["Quickbooks/GetClientFromQuickbooksId"] = r => Found(r.Store["Client"].FirstOrDefault(c => c["quickbooksCustomerId"]?.ToString() == Query(r, "quickbooksCustomerId"))),
        ["Billable/GetBillableGridModels"] = BillableGrid,
        ["Billable/GetRecurringBillableGridModels"] = RecurringBillableGrid,
        ["Billable/CreateBillablesFromRecurring"] = BillablesFromRecurring,
        ["Billable/GetBillableStoryGridModels"] = BillableStoryGrid,
        ["Billable/CreateBillablesFromSupport"] = BillablesFromSupport,
        ["Billable/GetBillingTableStories"] = BillingTableStories,
        ["Billable/UpdateBillingTableStory"] = r => SetStory(r, Str(r.Body?["storyId"]), ("estimatedHours", r.Body?["estimatedHours"]), ("billableHours", r.Body?["billableHours"])),
        ["Billable/UpdateSupportStoryBillableHours"] = r => SetStory(r, Str(r.Body?["storyId"]), ("billableHours", r.Body?["billableHours"])),
        ["Sprint/GetPreviousSprint"] = PreviousSprint,
        // Azure is not called: the DevOps authorization hands a fresh stand-in value to the page that shows it.
        ["TestSuites/GetGrid"] = TestSuiteGrid,
        ["TestSuites/GetTestCase"] = TestCase,
        ["TestSuites/GetTestCases"] = TestCases,
        ["TestSuites/UpdateTestCases"] = UpdateTestCaseOrders,
        ["TestSuites/UpdateTestCaseUserInputPassFail"] = r => SetMyInput(r, "isPassed"),
        ["TestSuites/UpdateTestCaseUserInputComment"] = r => SetMyInput(r, "comment"),
        ["TestSuites/CreateTestCaseUserInputFile"] = CreateTestCaseInputFile,
        ["TestSuites/GetTestCaseUserInputFiles"] = TestCaseInputFiles,
        ["TestSuites/GetTestCaseFailedInputs"] = r => TestCaseInputs(r, false),
        ["TestSuites/GetTestCasePassedInputs"] = r => TestCaseInputs(r, true),
        ["TestSuites/AttachFilesFromInputToStory"] = AttachInputFilesToStory,
        ["TestSuites/MarkTestSuiteAsComplete"] = MarkTestSuiteComplete,
        ["TestSuites/Clone"] = CloneTestSuite,
        ["TestSuites/EmailTestSuite"] = EmailTestSuite,
        ["DevOpAuthentication/Authorize"] = r => Results.Redirect("/administration/devopsauthorizeresult/" + Guid.NewGuid().ToString("N")),
        ["Sow/CreateSow"] = CreateSow,
        ["Sow/GetSowFilter"] = GetSowFilter,
        ["Sow/SaveSowFilter"] = SaveSowFilter,
        ["Sow/GetSowGridModels"] = SowGrid,
        ["Sow/GetSowStatusCount"] = SowStatusCount,
        ["Sow/DeactivateSow"] = r => Set(r, "Sow", "isActive", false),
        ["Sow/CreateSowByteArray"] = SowPdf,
        ["Sow/SendSOWEmail"] = SendSowEmail,
        ["Sow/AddSowSignature"] = AddSowSignature,
        ["Sow/CopySowFromModel"] = CopySowFromModel,
        ["Sow/CreateSowEpic"] = r => SowSave(r, "SowEpic", "epicId"),
        ["Sow/UpdateSowEpic"] = r => SowSave(r, "SowEpic", "epicId"),
        ["Sow/DeleteSowEpic"] = DeleteSowEpic,
        ["Sow/GetSowEpicViewModels"] = r => Results.Json(SowEpicsOf(r, r.Id).Select(e => SowEpicView(r, e)).ToList()),
        ["Sow/GetSowEpicViewModel"] = r => r.Store.Find("SowEpic", r.Id) is { } epic ? Results.Json(SowEpicView(r, epic)) : Results.NotFound(),
        ["Sow/GetSowEpicSelectors"] = r => Results.Json(SowEpicsOf(r, r.Id).Select(e => new DropdownItem { Name = Store.NameOf(e)!, Value = Store.Id(e)! })),
        ["Sow/CreateSowStory"] = r => SowSave(r, "SowStory", "storyId"),
        ["Sow/UpdateSowStory"] = r => SowSave(r, "SowStory", "storyId"),
        ["Sow/UpdateSowStoryTableItem"] = r => SowSave(r, "SowStory", "storyId"),
        ["Sow/UpdateSowStoryHours"] = UpdateSowStoryHours,
        ["Sow/GetSowStories"] = r => Results.Json(SowStoriesOf(r, "statementOfWorkId", r.Id).Select(s => SowStoryView(r, s)).ToList()),
        ["Sow/GetSowEpicStories"] = r => Results.Json(SowStoriesOf(r, "statementOfWorkEpicId", r.Id).Select(s => SowStoryView(r, s)).ToList()),
        ["Sow/GetSowStoryViewModel"] = r => r.Store.Find("SowStory", r.Id) is { } story ? Results.Json(SowStoryView(r, story)) : Results.NotFound(),
        ["Sow/CreateSowComment"] = r => { r.Body!["userId"] ??= r.UserId; return Convention(r); },
        ["Sow/GetSowComments"] = SowComments,
        ["Sprint/GetOpenEnhancedSprintSelectors"] = OpenEnhancedSprintSelectors,
        ["Employee/GetEmployeeGridModels"] = EmployeeGrid,
        ["Employee/GetSelector"] = EmployeeSelector,
        ["Employee/GetEmployeeViewModels"] = EmployeeViews,
        ["EmployeeResource/GetEmployeesSelector"] = EmployeeSelector,
        ["EmployeeResource/CreateResource"] = r => SaveKeyed(r, "EmployeeSprintResource", "resourceId"),
        ["EmployeeResource/UpdateResource"] = r => SaveKeyed(r, "EmployeeSprintResource", "resourceId"),
        ["EmployeeResource/CreateResourceAllocation"] = r => SaveKeyed(r, "EmployeeSprintResourceAllocation", "allocationId"),
        ["EmployeeResource/UpdateResourceAllocation"] = r => SaveKeyed(r, "EmployeeSprintResourceAllocation", "allocationId"),
        ["EmployeeResource/GetResourceModels"] = ResourceModels,
        ["EmployeeResource/GetEmployeeSprintStatsModel"] = EmployeeSprintStats,
        ["Project/GetSelectorByClientIds"] = ProjectsOfClients,
        ["Ticket/CreateFromEditModel"] = SaveTicket,
        ["Ticket/UpdateFromEditModel"] = SaveTicket,
        ["Ticket/CreateTicketComment"] = CompanyTicketComment,
        ["Ticket/GetTicketEditModelByTicketId"] = r => r.Store.Find("Ticket", r.Id) is { } ticket ? Results.Json(View(r.Store, "Ticket", ticket, null)) : Results.NotFound(),
        ["Ticket/GetTicketGridModels"] = TicketGrid,
        ["Ticket/MarkTicketAsRead"] = r => Set(r, "Ticket", "isRead", true),
        ["Ticket/UpdateIsStarred"] = r => Set(r, "Ticket", "isStarred", bool.TryParse(Query(r, "isStarred"), out var starred) && starred),
        ["Ticket/ShelveTicket"] = r => ShelveTicket(r, true),
        ["Ticket/UnshelveTicket"] = r => ShelveTicket(r, false),
        ["Ticket/Delete"] = r => TicketsChanged(r, Convention(r)),
        ["Project/DeleteStory"] = r => StoryMessage(r, Convention, "StoryDeleted"),
        ["Storyboard/GetStoryboardStories"] = StoryboardStories,
        ["Storyboard/GetStoryStatusCount"] = StoryStatusCount,
        ["Storyboard/GetStoryboardFilter"] = r => GetFilter(r, "StoryboardFilter"),
        ["Storyboard/SaveStoryboardFilter"] = SaveStoryboardFilter,
        ["Storyboard/GetStoriesGlobalSearchGrid"] = StoriesGlobalSearch,
        ["Storyboard/GetStoryCommentsGlobalSearch"] = StoryCommentsGlobalSearch,
        ["Storyboard/GetStoryFilesGlobalSearch"] = StoryFilesGlobalSearch,
        ["Storyboard/GetStoryTodosGlobalSearch"] = StoryTodosGlobalSearch,
        ["Ticket/GetTicketsGlobalSearchGrid"] = TicketsGlobalSearch,
        ["Ticket/GetTicketCommentsGlobalSearch"] = TicketCommentsGlobalSearch,
        ["Ticket/GetTicketFilesGlobalSearch"] = TicketFilesGlobalSearch,
    };

    private static readonly Regex Verb = new("^(Get|Create|Add|Save|Update|Delete|Remove)(.*)$", RegexOptions.IgnoreCase);
    private static readonly Regex Suffix = new("(Selectors?|Grid(View)?Models?|Grid|(Add)?EditModels?|ViewModels?|DetailsModel|Models?)$");

    public static async Task<IResult> Handle(HttpContext http, Store store, string route)
    {
        var parts = route.Split('/', StringSplitOptions.RemoveEmptyEntries).SkipWhile(p => p.Equals("customer", StringComparison.OrdinalIgnoreCase)).ToList();
        if (parts.Count < 2)
            return Results.NotFound();
        JsonNode? body = null;
        IFormFile? file = null;
        if (http.Request.HasFormContentType)
            file = (await http.Request.ReadFormAsync()).Files.FirstOrDefault();
        else if (await new StreamReader(http.Request.Body).ReadToEndAsync() is { Length: > 0 } text)
            body = JsonNode.Parse(text, Store.NodeOptions);
        var req = new Req(http, store, parts[0], parts[1], parts.ElementAtOrDefault(2), body, file);
        lock (store)
            return Dispatch(req);
    }

    private static IResult Dispatch(Req r) => IsCustomer(r) && (CustomerRoutes.TryGetValue(r.Key, out var customer) || CustomerProjectRoutes.TryGetValue(r.Key, out customer)) ? customer(r)
        : Special.TryGetValue(r.Key, out var special) ? special(r) : Convention(r);

    private static IResult Convention(Req r)
    {
        var verb = Verb.Match(r.Action);
        if (!verb.Success)
            return Results.NotFound();
        var noun = Regex.Replace(verb.Groups[2].Value, "(By|For)[A-Z].*$", "");
        var suffix = Suffix.Match(noun).Value;
        noun = noun[..^suffix.Length];
        var plural = suffix.EndsWith('s') || Regex.IsMatch(noun, "[^su]s$");
        var collection = Collections.GetValueOrDefault($"{r.Ctrl}/{noun}") ?? Singular(noun.Length > 0 ? noun : r.Ctrl);
        switch (char.ToUpperInvariant(verb.Groups[1].Value[0]) + verb.Groups[1].Value[1..].ToLowerInvariant())
        {
            case "Get" when r.Action.Contains("Selector"):
                return Results.Json(Filter(r.Store[collection], Filters(r, collection)).OrderBy(x => (int?)x["sortOrder"]).ThenBy(Store.NameOf)
                    .Select(x => new DropdownItem { Name = Store.NameOf(x)!, Value = Store.Id(x)! }));
            case "Get" when r.Body is JsonObject filter && filter["dataSourceRequest"] is { } dataSourceRequest:
                var request = dataSourceRequest.Deserialize<DataSourceRequest>(Store.Json)!;
                var type = GridTypes.GetValueOrDefault(r.Key);
                var rows = Filter(r.Store[collection], filter).Select(x => View(r.Store, collection, x, type));
                IEnumerable items = type == null ? rows.ToList() : rows.Select(x => x.Deserialize(type, Store.Json)).ToList();
                return Results.Json(items.ToDataSourceResult(request).ToTelerikDataServerResult<object>(request));
            case "Get" when plural:
                return Results.Json(Filter(r.Store[collection], Filters(r, collection)).Select(x => View(r.Store, collection, x, null)).ToList());
            case "Get":
                return Found(r.Store.Find(collection, r.Id));
            case "Delete" or "Remove":
                return Found(r.Store.Remove(collection, r.Id));
            default:
                if (r.Body is not JsonObject posted)
                    return Results.BadRequest();
                var saved = r.Store.Save(collection, posted, r.UserId, r.TenantId);
                return TextAnswers.Contains(r.Key) ? Results.Text(Store.Id(saved)) : Results.Json(saved);
        }
    }

    private static string Singular(string noun) =>
        noun.EndsWith("ies") ? noun[..^3] + "y" : noun.EndsWith("sses") || noun.EndsWith("uses") ? noun[..^2] : Regex.Replace(noun, "(?<=[^su])s$", "");

    /// <summary>The query values, and a bare posted id, which names the record of the controller it belongs to (e.g. a client id for Client/GetClientFiles).</summary>
    private static IEnumerable<KeyValuePair<string, JsonNode?>> Filters(Req r, string collection) =>
        r.Http.Request.Query.Select(q => KeyValuePair.Create(q.Key, (JsonNode?)JsonValue.Create(q.Value.ToString())))
            .Concat(r.Body is JsonValue id ? [KeyValuePair.Create(Singular(r.Ctrl) + "Id", (JsonNode?)id)] : [])
            .Concat(r.Body is JsonObject o ? o : []);

    /// <summary>SearchText matches any text; ShowInactive false hides records with IsActive false; other text values and lists must match the record's value of that name, where it has one.</summary>
    private static IEnumerable<JsonObject> Filter(IEnumerable<JsonObject> rows, IEnumerable<KeyValuePair<string, JsonNode?>> filters)
    {
        foreach (var (key, node) in filters)
        {
            if (key.Equals("searchText", StringComparison.OrdinalIgnoreCase) && node?.ToString() is { Length: > 0 } search)
                rows = rows.Where(x => x.Any(p => p.Value is JsonValue v && v.GetValueKind() == JsonValueKind.String && v.ToString().Contains(search, StringComparison.OrdinalIgnoreCase)));
            else if (key.Equals("showInactive", StringComparison.OrdinalIgnoreCase))
                rows = node?.ToString().Equals("false", StringComparison.OrdinalIgnoreCase) == true ? rows.Where(x => x["isActive"]?.GetValueKind() != JsonValueKind.False) : rows;
            else if (key.Equals("showClosed", StringComparison.OrdinalIgnoreCase))
                rows = node?.ToString().Equals("true", StringComparison.OrdinalIgnoreCase) == true ? rows : rows.Where(x => x["isClosed"]?.GetValueKind() != JsonValueKind.True);
            else if (node is JsonValue v && v.GetValueKind() == JsonValueKind.String && v.ToString() is { Length: > 0 } text)
                rows = rows.Where(x => !x.ContainsKey(key) || string.Equals(x[key]?.ToString(), text, StringComparison.OrdinalIgnoreCase));
            else if (node is JsonArray { Count: > 0 } list && Singular(key) is var one)
                rows = rows.Where(x => !x.ContainsKey(one) || list.Any(l => l?.ToString() == x[one]?.ToString()));
        }
        return rows;
    }

    /// <summary>A copy of the record with what its view model shows besides: the name of each record an XId names (XName, and X for "…By"), counts for NumberOfXs.</summary>
    private static JsonObject View(Store store, string collection, JsonObject record, Type? type)
    {
        var view = (JsonObject)record.DeepClone();
        foreach (var (key, value) in record)
        {
            if (!key.EndsWith("Id", StringComparison.OrdinalIgnoreCase) || key.Length == 2 || value == null)
                continue;
            var x = key[..^2];
            var target = new[] { x, collection + x, x.EndsWith("By", StringComparison.OrdinalIgnoreCase) ? "User" : "" }
                .Select(c => store.Find(c, value.ToString())).FirstOrDefault(t => t != null);
            if (target == null)
                continue;
            view[x + "Name"] ??= Store.NameOf(target);
            if (x.EndsWith("By", StringComparison.OrdinalIgnoreCase))
                view[x] ??= Store.NameOf(target);
        }
        foreach (var count in type?.GetProperties().Where(p => p.Name.StartsWith("NumberOf")) ?? [])
            view[count.Name] = store[Singular(count.Name[8..])].Count(c => c[collection + "Id"]?.ToString() == Store.Id(record));
        if (Views.TryGetValue(collection, out var map))
            map(view);
        return view;
    }

    private static void Copy(JsonObject x, params (string To, string From)[] fields)
    {
        foreach (var (to, from) in fields)
            x[to] ??= x[from]?.DeepClone();
    }

    private static IResult Found(JsonObject? record) => record == null ? Results.NotFound() : Results.Json(record);

    private static IEnumerable<JsonObject> Mine(Req r, string collection) => r.Store[collection].Where(x => x["userId"]?.ToString() == r.UserId);

    private static IResult Set(Req r, string collection, string key, bool value)
    {
        if (r.Store.Find(collection, r.Id) is not { } record)
            return Results.NotFound();
        record[key] = value;
        return Results.Ok();
    }

    private static IResult SignIn(Req r, JsonObject user, string? impersonatedById) =>
        Results.SignIn(Account.Principal(r.Store, user, impersonatedById), authenticationScheme: Microsoft.AspNetCore.Authentication.Cookies.CookieAuthenticationDefaults.AuthenticationScheme);

    /// <summary>Counts of the tickets by status; a customer user counts the tickets of its client.</summary>
    private static IResult TicketCount(Req r)
    {
        var clientId = ClientOf(r);
        var tickets = r.Store["Ticket"].Where(t => clientId == null || t["clientId"]?.ToString() == clientId).ToList();
        int Count(params string[] statusIds) => tickets.Count(t => statusIds.Contains((t["statusId"] ?? t["ticketStatusId"])?.ToString()));
        return Results.Json(new QuareVex.Shared.Models.Tickets.TicketCountModel
        {
            UnreadTicketCount = Count(TicketStatusIds.New),
            PendingTicketCount = Count(TicketStatusIds.PendingCustomerResponse),
            OpenTicketCount = tickets.Count - Count(TicketStatusIds.Closed, TicketStatusIds.Shelved),
            StarredTicketCount = tickets.Count(t => t["isStarred"]?.GetValueKind() == JsonValueKind.True),
            ClosedTicketCount = Count(TicketStatusIds.Closed),
            ReadyForTestingTicketCount = Count(TicketStatusIds.ReadyForTesting),
            ShelvedTicketCount = Count(TicketStatusIds.Shelved),
            NeedsEstimateCount = Count(TicketStatusIds.NeedsEstimate)
        });
    }

    private static IResult SickDays(Req r)
    {
        var employee = r.Store["Employee"].FirstOrDefault(e => (e["userId"] ?? e["appUserId"])?.ToString() == r.UserId);
        return Results.Json(new QuareVex.Shared.Models.Employees.EmployeeSickDaysModel
        {
            Id = employee == null ? null! : Store.Id(employee)!,
            PaidSickDaysPerYear = (int?)employee?["paidSickDaysPerYear"] ?? 0,
            SickDaysYTD = employee == null ? 0 : r.Store["EmployeeSickDay"].Count(d => d["companyEmployeeId"]?.ToString() == Store.Id(employee)
                && ((DateTime?)d["dateOfSickDayUTc"])?.Year == DateTime.UtcNow.Year)
        });
    }

    private static IResult Upload(Req r)
    {
        if (r.File == null)
            return Results.BadRequest();
        using var stream = new MemoryStream();
        r.File.CopyTo(stream);
        var id = Guid.NewGuid().ToString();
        r.Store.Files[id] = (r.File.FileName, r.File.ContentType, stream.ToArray());
        return Results.Json(r.Store.Save("File", new JsonObject(Store.NodeOptions)
        {
            ["id"] = id, ["fileName"] = id + Path.GetExtension(r.File.FileName), ["originalFileName"] = r.File.FileName,
            ["contentType"] = r.File.ContentType, ["fileSizeInBytes"] = r.File.Length, ["url"] = $"/api/file/Download/{id}"
        }, r.UserId, r.TenantId));
    }

    /// <summary>The tenant grid, each tenant counting its active users as its active accounts.</summary>
    private static IResult TenantGrid(Req r)
    {
        foreach (var tenant in r.Store["Tenant"])
            tenant["numActiveAccounts"] = r.Store["User"].Count(u => u["tenantId"]?.ToString() == Store.Id(tenant) && u["isActive"]?.GetValueKind() != JsonValueKind.False);
        return Convention(r);
    }
}
