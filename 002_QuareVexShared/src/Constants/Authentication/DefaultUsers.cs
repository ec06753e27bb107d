/*
 * Fixed identity of the seeded system administrator account, with its id held as a GUID string.
 */
namespace QuareVex.Shared.Constants.Authentication;

public static class DefaultUsers
{
    public static class SystemAdminUser
    {
        public const string Id = "f5ace74b-0bb7-43a6-a016-705d787c4da1";
        public const string Name = "Sample Admin";
        public const string FirstName = "Sample";
        public const string LastName = "Admin";
        public const string UserName = "testing.spark@company.example";
        /// <summary>
        /// Upper-case form of UserName, the same text as ProjectConfig.ProjectTestingEmailUpper;
        /// change both together.
        /// </summary>
        public const string NormalizedUserName = "TESTING.SPARK@COMPANY.EXAMPLE";
    }
}
