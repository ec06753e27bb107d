/*
 * GUID strings for the five statement-of-work billing types: feature billing, per-sprint billing,
 * fixed fee, leased hours and per-epic billing.
 */
namespace QuareVex.Shared.Constants.StatementsOfWork;

public static class StatementOfWorkBillingTypeIds
{
    public const string FeatureBilling = "9e6405fc-6dd2-4800-b8b2-c9ad98ce31c2";
    public const string PerSprintBilling = "27f67375-f1da-4e2d-9fdd-b4179c8618a9";
    public const string FixedFee = "d28dd11b-9fdc-4c56-a435-32ec28362004";
    public const string LeasedHours = "c20e9405-f60d-419a-985f-dec5e973c545";
    public const string PerEpicBilling = "e62cd35f-bbf6-4968-a249-919c8133006e";
}
