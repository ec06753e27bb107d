/*
 * Holds one fixed GUID-format string per integrated application type, as const values compiled
 * into callers.
 */
namespace QuareVex.Shared.Constants.TenantIntegrations
{
    public static class TenantApplicationTypeIds
    {
        public const string ZohoMail = "dae6f3ac-9996-4fd8-aa44-1f33f2a05147";
        public const string AzureDevOps = "215ca36b-fc35-47ed-8141-21ef54e41891";
        public const string Slack = "eca8d2b3-bd83-48af-8971-78edd809d41c";
    }
}
