/*
 * Groups the statement-of-work type identifiers as GUID-format const strings; being const, each
 * value is copied into compiled callers, so changing one means rebuilding them.
 */
namespace QuareVex.Shared.Constants.StatementsOfWork
{
    public static class StatementOfWorkTypeIds
    {
        public const string StatementOfWork = "6b470bf6-38a2-472f-aff6-327dbf051cf4";
        public const string ChangeOrder = "b6e38ce9-2171-4731-ab1e-3fa5f6469544";
        public const string MaintenanceAgreement = "f700a6f8-a1b7-4995-b478-ac3c841627f8";
        public const string HostingAgreement = "89f80bbf-29b8-41af-85df-6c025a1688d9";
        public const string LeasedHours = "29e1ef95-acb1-4174-9f2d-23523a3a105e";
    }
}
