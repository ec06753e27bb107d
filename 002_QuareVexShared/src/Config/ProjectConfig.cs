/*
 * Project-wide naming constants, testing contact values and the blob container names for stored
 * files, all compile-time constants that callers copy into their own code when compiled.
 */
namespace QuareVex.Shared.Config;

public static class ProjectConfig
{
    public const string ProjectName = "Spark";
    /// <summary>
    /// The lower, upper and spaced variants are separate literals, not derived from ProjectName, so
    /// a rename must update each one by hand.
    /// </summary>
    public const string ProjectNameLower = "spark";
    public const string ProjectNameUpper = "SPARK";
    public const string ProjectNameSpaced = "Spark";
    public const string ProjectNameSpacedUpper = "SPARK";
    public const string ProjectLogoAzureUrl = "https://assets.example/profileimages/company-logo-200h.png";
    public const string ProjectEmailDomainName = "spark";
    public const string ProjectTestingEmail = "testing.spark@company.example";
    public const string ProjectTestingEmailUpper = "TESTING.SPARK@COMPANY.EXAMPLE";
    public const string ProjectTestingPhoneNumber = "TODO";

    public static class AzureContainer
    {
        /// <summary>
        /// Blob container names must be lower case in Azure Storage, so keep any new container name
        /// lower case.
        /// </summary>
        public const string ProfileImages = "profileimages";
        public const string TestFiles = "testing";
        public const string StaticFiles = "static";
    }
}
