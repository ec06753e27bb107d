/*
 * Declares each permission as a "Permissions.Group.Action" string constant inside one nested class
 * per group. DisplayName and Description attributes give every group and every permission a
 * readable name and description. Each constant is paired with a private static getter that returns
 * it and carries that permission's attributes. Because the getters are private, the labels can
 * only be read by reflection over non-public static properties, with each getter's value giving
 * the permission string it labels. A constant added without such a getter has no display name or
 * description.
 */
using System.ComponentModel;

namespace QuareVex.Shared.Constants.Permission;

public static class Permissions
{
    /// <summary>
    /// The class-level attributes label the group as a whole, and the getter attributes below label
    /// single permissions. View and Edit are separate strings, so nothing in this class makes Edit
    /// imply View.
    /// </summary>
    [DisplayName("Applications")]
    [Description("Application Permissions")]
    public static class Applications
    {
        /// <summary>
        /// Each value is the text that identifies the permission; changing it makes a different
        /// permission for any code that compares against the old text.
        /// </summary>
        public const string View = "Permissions.Applications.View";
        public const string Edit = "Permissions.Applications.Edit";

        /// <summary>
        /// The getter returns View, so its labels describe that value; renaming the getter leaves
        /// the permission string unchanged.
        /// </summary>
        [DisplayName("View Applications")]
        [Description("A user with this permission can view Applications.")]
        private static string ViewPermission => View;

        [DisplayName("Edit Applications")]
        [Description("A user with this permission can edit Applications.")]
        private static string EditPermission => Edit;
    }
    /// <summary>
    /// Ten constants, the largest group; ticket billables get separate create, edit and delete
    /// strings.
    /// </summary>
    [DisplayName("Billing")]
    [Description("Billing Permissions")]
    public static class Billing
    {
        public const string View = "Permissions.Billing.View";
        public const string Edit = "Permissions.Billing.Edit";
        /// <summary>
        /// It is labelled below as a view permission, although the string itself has no View part.
        /// </summary>
        public const string Quickbooks = "Permissions.Billing.Quickbooks";
        public const string CreateQbInvoices = "Permissions.Billing.CreateQbInvoices";

        public const string CreateTicketBillables = "Permissions.Billing.CreateTicketBillables";
        public const string EditTicketBillables = "Permissions.Billing.EditTicketBillables";
        public const string DeleteTicketBillables = "Permissions.Billing.DeleteTicketBillables";
        public const string ViewInvoices = "Permissions.Billing.ViewInvoices";
        public const string SyncQbPaymentWithBillables = "Permissions.Billing.SyncQbPaymentWithBillables";

        /// <summary>
        /// Declared in Billing rather than ProjectStories, so its string begins with
        /// Permissions.Billing.
        /// </summary>
        public const string AdjustSupportStoryBillableHours = "Permissions.Billing.AdjustSupportStoryBillableHours";


        [DisplayName("View Billing")]
        [Description("A user with this permission can view billing.")]
        private static string ViewPermission => View;

        [DisplayName("Edit Billing")]
        [Description("A user with this permission can edit billing.")]
        private static string EditPermission => Edit;

        [DisplayName("View Quickbooks")]
        [Description("A user with this permission can view Quickbooks.")]
        private static string QuickbooksPermission => Quickbooks;
        [DisplayName("Create QB Invoices")]
        [Description("A user with this permission can create Quickbooks invoices.")]
        private static string CreateQbInvoicesPermission => CreateQbInvoices;

        [DisplayName("Create Ticket Billables")]
        [Description("A user with this permission can create billables for tickets.")]
        private static string CreateTicketBillablesPermission => CreateTicketBillables;
        [DisplayName("Edit Ticket Billables")]
        [Description("A user with this permission can edit billables for tickets.")]
        private static string EditTicketBillablesPermission => EditTicketBillables;
        [DisplayName("Delete Ticket Billables")]
        [Description("A user with this permission can delete billables for tickets.")]
        private static string DeleteTicketBillablesPermission => DeleteTicketBillables;
        /// <summary>
        /// This description and the next two speak of a customer rather than a user; the wording is
        /// stored only in the attribute and does not change the permission string.
        /// </summary>
        [DisplayName("View Invoices")]
        [Description("A customer with this permission can view invoices.")]
        private static string ViewInvoicesPermission => ViewInvoices;

        [DisplayName("Sync Qb Payments With Billables")]
        [Description("A customer with this permission can sync Qb Payments With Billables.")]
        private static string SyncQbPaymentWithBillablesPermission => SyncQbPaymentWithBillables;

        [DisplayName("Adjust Support Story Billable Hours")]
        [Description("A customer with this permission can adjust support story billable hours")]
        private static string AdjustSupportStoryBillableHoursPermission => AdjustSupportStoryBillableHours;
    }

    /// <summary>
    /// Four strings; viewing the list and viewing details are separate permissions, and Delete is
    /// separate from EditDetails.
    /// </summary>
    [DisplayName("Clients")]
    [Description("Client Permissions")]
    public static class Clients
    {
        public const string ViewList = "Permissions.Clients.ViewList";
        public const string ViewDetails = "Permissions.Clients.ViewDetails";
        public const string EditDetails = "Permissions.Clients.EditDetails";
        public const string Delete = "Permissions.Clients.Delete";

        /// <summary>
        /// Label and value come from the same constant, so keep the pair adjacent when reordering.
        /// </summary>
        [DisplayName("View Client List")]
        [Description("A user with this permission can view a list of clients.")]
        private static string ViewListPermission => ViewList;

        [DisplayName("View Client Details")]
        [Description("A user with this permission can view client details.")]
        private static string ViewDetailsPermission => ViewDetails;

        [DisplayName("Edit Client Details")]
        [Description("A user with this permission can edit client details.")]
        private static string EditDetailsPermission => EditDetails;

        [DisplayName("Delete Client")]
        [Description("A user with this permission can delete a client.")]
        private static string DeletePermission => Delete;
    }

    /// <summary>
    /// Follows the ViewList, ViewDetails and EditDetails pattern of Clients under its own prefix,
    /// so the strings never equal the Clients ones. It has no Delete string.
    /// </summary>
    [DisplayName("Client Credentials")]
    [Description("Client Credential Permissions")]
    public static class ClientCredentials
    {
        public const string ViewList = "Permissions.ClientCredentials.ViewList";
        public const string ViewDetails = "Permissions.ClientCredentials.ViewDetails";
        public const string EditDetails = "Permissions.ClientCredentials.EditDetails";

        [DisplayName("View Client Credentials List")]
        [Description("A user with this permission can view a list of clients.")]
        private static string ViewListPermission => ViewList;

        [DisplayName("View Client Credentials Details")]
        [Description("A user with this permission can view client details.")]
        private static string ViewDetailsPermission => ViewDetails;

        [DisplayName("Edit Client Credentials Details")]
        [Description("A user with this permission can edit client details.")]
        private static string EditDetailsPermission => EditDetails;
    }
    /// <summary>
    /// A single Edit string, with no separate View constant; its label describes it as covering
    /// viewing as well.
    /// </summary>
    [DisplayName("Environments")]
    [Description("Environment Permissions")]
    public static class Environments
    {
        public const string Edit = "Permissions.Environments.Edit";

        [DisplayName("Edit Environments")]
        [Description("A user with this permission can view and edit Environments.")]
        private static string EditPermission => Edit;
    }

    /// <summary>
    /// Four strings: approving PTO, viewing sick days, and viewing and editing employees, each
    /// checked as its own value.
    /// </summary>
    [DisplayName("Human Resources")]
    [Description("Human Resources Permissions")]
    public static class HumanResources
    {
        public const string ApprovePto = "Permissions.HumanResources.ApprovePto";
        public const string ViewSickDays = "Permissions.HumanResources.ViewSickDays";
        public const string ViewEmployees = "Permissions.HumanResources.ViewEmployees";
        public const string EditEmployees = "Permissions.HumanResources.EditEmployees";

        [DisplayName("Approve PTO")]
        [Description("A user with this permission can approve PTO.")]
        private static string ApprovePtoPermission => ApprovePto;

        [DisplayName("View Sick Days")]
        [Description("A user with this permission can view employee sick days.")]
        private static string ViewSickDaysPermission => ViewSickDays;

        [DisplayName("View Employees")]
        [Description("A user with this permission can view employees.")]
        private static string ViewEmployeesPermission => ViewEmployees;

        [DisplayName("Edit Employees")]
        [Description("A user with this permission can edit employees.")]
        private static string EditEmployeesPermission => EditEmployees;
    }
    /// <summary>
    /// Like Environments, a single Edit string whose label covers viewing too.
    /// </summary>
    [DisplayName("Integrations")]
    [Description("Integration Permissions")]
    public static class Integrations
    {
        public const string Edit = "Permissions.Integrations.Edit";

        [DisplayName("Edit Integrations")]
        [Description("A user with this permission can view and edit Integrations.")]
        private static string EditPermission => Edit;
    }
    /// <summary>
    /// Project billables use their own View and Edit strings under Permissions.Project, so
    /// Billing.View and Billing.Edit never equal ViewBillables or EditBillables.
    /// </summary>
    [DisplayName("Project")]
    [Description("Project Permissions")]
    public static class Project
    {
        public const string ViewBillables = "Permissions.Project.ViewBillables";
        public const string EditBillables = "Permissions.Project.EditBillables";
        public const string Edit = "Permissions.Project.Edit";

        [DisplayName("View Billables")]
        [Description("A user with this permission can view billables on a project.")]
        private static string ViewBillablesPermission => ViewBillables;

        [DisplayName("Edit Billables")]
        [Description("A user with this permission can edit billables on a project.")]
        private static string EditBillablesPermission => EditBillables;

        [DisplayName("Edit Project")]
        [Description("A user with this permission can edit a project.")]
        private static string EditPermission => Edit;
    }
    /// <summary>
    /// DeleteAny labels deleting any story, and there is no plain Delete string. Assign and
    /// MultiAssign are separate strings, the second labelled for assigning several stories at once.
    /// </summary>
    [DisplayName("Project Stories")]
    [Description("Project Stories Permissions")]
    public static class ProjectStories
    {
        public const string DeleteAny = "Permissions.ProjectStories.DeleteAny";
        public const string Create = "Permissions.ProjectStories.Create";
        public const string Edit = "Permissions.ProjectStories.Edit";
        public const string Assign = "Permissions.ProjectStories.Assign";
        public const string MultiAssign = "Permissions.ProjectStories.MultiAssign";


        [DisplayName("Delete Any Project Story")]
        [Description("A user with this permission can delete any project story.")]
        private static string DeleteAnyPermission => DeleteAny;

        [DisplayName("Create Story")]
        [Description("A user with this permission can create a story.")]
        private static string CreatePermission => Create;

        [DisplayName("Edit Story")]
        [Description("A user with this permission can edit a story.")]
        private static string EditPermission => Edit;

        [DisplayName("Assign Story")]
        [Description("A user with this permission can assign a story to another user.")]
        private static string AssignPermission => Assign;

        [DisplayName("Assign Multiple Stories")]
        [Description("A user with this permission can assign multiple stories to a user at one time.")]
        private static string MultiAssignPermission => MultiAssign;
    }
    /// <summary>
    /// Has the same DeleteAny, Create and Edit shape as ProjectStories, under the
    /// Permissions.ProjectTasks prefix, but no assign strings.
    /// </summary>
    [DisplayName("Project Tasks")]
    [Description("Project Tasks Permissions")]
    public static class ProjectTasks
    {
        public const string DeleteAny = "Permissions.ProjectTasks.DeleteAny";
        public const string Create = "Permissions.ProjectTasks.Create";
        public const string Edit = "Permissions.ProjectTasks.Edit";


        [DisplayName("Delete Any Project Task")]
        [Description("A user with this permission can delete any project task.")]
        private static string DeleteAnyPermission => DeleteAny;

        [DisplayName("Create Task")]
        [Description("A user with this permission can create project tasks.")]
        private static string CreatePermission => Create;

        [DisplayName("Edit Task")]
        [Description("A user with this permission can edit project tasks.")]
        private static string EditPermission => Edit;
    }
    /// <summary>
    /// The same three-string shape again, under Permissions.ProjectEpics.
    /// </summary>
    [DisplayName("Project Epics")]
    [Description("Project Epics Permissions")]
    public static class ProjectEpics
    {
        public const string DeleteAny = "Permissions.ProjectEpics.DeleteAny";
        public const string Create = "Permissions.ProjectEpics.Create";
        public const string Edit = "Permissions.ProjectEpics.Edit";


        [DisplayName("Delete Any Epic")]
        [Description("A user with this permission can delete any epic.")]
        private static string DeleteAnyPermission => DeleteAny;

        [DisplayName("Create Project Epic")]
        [Description("A user with this permission can create project epics.")]
        private static string CreatePermission => Create;

        [DisplayName("Edit Project Epic")]
        [Description("A user with this permission can edit project epics.")]
        private static string EditPermission => Edit;
    }
    /// <summary>
    /// The values end in ViewReleases, EditReleases and ApproveReleases while the constants are
    /// View, Edit and Approve, so a value cannot be rebuilt from its constant name.
    /// </summary>
    [DisplayName("Releases")]
    [Description("Release Permissions")]
    public static class Releases
    {
        public const string View = "Permissions.Releases.ViewReleases";
        public const string Edit = "Permissions.Releases.EditReleases";
        public const string Approve = "Permissions.Releases.ApproveReleases";

        /// <summary>
        /// The getter names carry the Releases suffix of the string values rather than the constant
        /// names.
        /// </summary>
        [DisplayName("View Releases")]
        [Description("A user with this permission can view releases.")]
        private static string ViewReleasesPermission => View;

        [DisplayName("Edit Releases")]
        [Description("A user with this permission can edit releases.")]
        private static string EditReleasesPermission => Edit;

        [DisplayName("Approve Releases")]
        [Description("A user with this permission can approve releases.")]
        private static string ApproveReleasesPermission => Approve;
    }
    /// <summary>
    /// Two strings: viewing statements of work and viewing proposals are separate.
    /// </summary>
    [DisplayName("Statements of Work")]
    [Description("Statements of Work Permissions")]
    public static class StatementsOfWork
    {
        public const string View = "Permissions.StatementsOfWork.View";
        public const string ViewProposals = "Permissions.StatementsOfWork.ViewProposals";

        [DisplayName("View SOWs")]
        [Description("A user with this permission can view statements of work.")]
        private static string ViewPermission => View;
        /// <summary>
        /// The description speaks of a customer; it is metadata only.
        /// </summary>
        [DisplayName("View Proposals")]
        [Description("A customer with this permission can view proposals.")]
        private static string ViewProposalsPermission => ViewProposals;
    }
    /// <summary>
    /// A single Edit string labelled as covering viewing; it is separate from the SprintFinancials
    /// strings.
    /// </summary>
    [DisplayName("Sprints")]
    [Description("Sprint Permissions")]
    public static class Sprints
    {
        public const string Edit = "Permissions.Sprints.Edit";

        [DisplayName("Edit Sprints")]
        [Description("A user with this permission can view and edit Sprints.")]
        private static string EditPermission => Edit;
    }
    /// <summary>
    /// Impersonation is split by the kind of account impersonated, company or customer users, into
    /// two strings; none covers system admin accounts.
    /// </summary>
    [DisplayName("User Management")]
    [Description("User Management Permissions")]
    public static class UserManagement
    {
        public const string EditUsers = "Permissions.UserManagement.EditUsers";
        public const string ImpersonateCompanyUsers = "Permissions.UserManagement.ImpersonateCompanyUsers";
        public const string ImpersonateCustomerUsers = "Permissions.UserManagement.ImpersonateCustomerUsers";

        [DisplayName("Edit Users")]
        [Description("A user with this permission can edit other user accounts.")]
        private static string EditUsersPermission => EditUsers;

        [DisplayName("Impersonate Company Users")]
        [Description("A user with this permission can impersonate other company user accounts.")]
        private static string ImpersonateCompanyUsersPermission => ImpersonateCompanyUsers;

        [DisplayName("Impersonate Customer Users")]
        [Description("A user with this permission can impersonate other customer user accounts.")]
        private static string ImpersonateCustomerUsersPermission => ImpersonateCustomerUsers;

    }
    /// <summary>
    /// A View and Edit pair under Permissions.ResourceManagement.
    /// </summary>
    [DisplayName("Resource Management")]
    [Description("Resource Management Permissions")]
    public static class ResourceManagement
    {
        public const string View = "Permissions.ResourceManagement.View";
        public const string Edit = "Permissions.ResourceManagement.Edit";

        [DisplayName("View Resource Management")]
        [Description("A user with this permission can view Resource Management.")]
        private static string ViewPermission => View;

        [DisplayName("Edit Resource Management")]
        [Description("A user with this permission can edit Resource Management.")]
        private static string EditPermission => Edit;
    }
    /// <summary>
    /// A View and Edit pair, distinct from Sprints.Edit.
    /// </summary>
    [DisplayName("Sprint Financials")]
    [Description("Sprint Financials Permissions")]
    public static class SprintFinancials
    {
        public const string View = "Permissions.SprintFinancials.View";
        public const string Edit = "Permissions.SprintFinancials.Edit";

        [DisplayName("View Sprint Financials")]
        [Description("A user with this permission can view Sprint Financials.")]
        private static string ViewPermission => View;

        [DisplayName("Edit Sprint Financials")]
        [Description("A user with this permission can edit Sprint Financials.")]
        private static string EditPermission => Edit;
    }

    /// <summary>
    /// Six strings: a general ViewMarketing, View and Edit pairs for web contacts and for email
    /// templates, and a separate SendEmailCampaigns.
    /// </summary>
    [DisplayName("Marketing")]
    [Description("Marketing Permissions")]
    public static class Marketing
    {
        public const string ViewMarketing = "Permissions.Marketing.ViewMarketing";
        public const string ViewWebContacts = "Permissions.Marketing.ViewWebContacts";
        public const string EditWebContacts = "Permissions.Marketing.EditWebContacts";
        public const string ViewEmailTemplates = "Permissions.Marketing.ViewEmailTemplates";
        public const string EditEmailTemplates = "Permissions.Marketing.EditEmailTemplates";
        public const string SendEmailCampaigns = "Permissions.Marketing.SendEmailCampaigns";

        [DisplayName("View Marketing")]
        [Description("A user with this permission can view marketing areas.")]
        private static string ViewMarketingPermission => ViewMarketing;
        [DisplayName("View Web Contacts")]
        [Description("A user with this permission can view Web Contacts.")]
        private static string ViewWebContactsPermission => ViewWebContacts;
        [DisplayName("Edit Web Contacts")]
        [Description("A user with this permission can edit Web Contacts.")]
        private static string EditWebContactsPermission => EditWebContacts;
        [DisplayName("View Email Templates")]
        [Description("A user with this permission can view Email Templates.")]
        private static string ViewEmailTemplatesPermission => ViewEmailTemplates;
        [DisplayName("Edit Email Templates")]
        [Description("A user with this permission can edit Email Templates.")]
        private static string EditEmailTemplatesPermission => EditEmailTemplates;
        [DisplayName("Send Email Campaigns")]
        [Description("A user with this permission can send email campaigns.")]
        private static string SendEmailCampaignsPermission => SendEmailCampaigns;
    }

    /// <summary>
    /// A View and Edit pair for snippets; the snippet types themselves are ids in
    /// ContentSnippetTypeIds.
    /// </summary>
    [DisplayName("Content")]
    [Description("Content Permissions")]
    public static class Content
    {
        public const string ViewSnippets = "Permissions.Content.ViewSnippets";
        public const string EditSnippets = "Permissions.Content.EditSnippets";

        [DisplayName("View Snippets")]
        [Description("A user with this permission can view Snippets.")]
        private static string ViewSnippetsPermission => ViewSnippets;

        [DisplayName("Edit Snippets")]
        [Description("A user with this permission can edit Snippets.")]
        private static string EditSnippetsPermission => EditSnippets;
    }
    /// <summary>
    /// Three strings that apply to any post: edit, close and open. Closing and opening are separate
    /// permissions.
    /// </summary>
    [DisplayName("Discussion")]
    [Description("Discussion Permissions")]
    public static class Discussion
    {
        public const string EditAnyPost = "Permissions.Discussion.EditAnyPost";
        public const string CloseAnyPost = "Permissions.Discussion.CloseAnyPost";
        public const string OpenAnyPost = "Permissions.Discussion.OpenAnyPost";

        [DisplayName("Edit Any Post")]
        [Description("A user with this permission can edit any disussion post.")]
        private static string EditAnyPostPermission => EditAnyPost;

        [DisplayName("Close Any Post")]
        [Description("A user with this permission can close any disussion post.")]
        private static string CloseAnyPostPermission => CloseAnyPost;

        [DisplayName("Open Any Post")]
        [Description("A user with this permission can open any disussion post.")]
        private static string OpenAnyPostPermission => OpenAnyPost;
    }

}
