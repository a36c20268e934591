/*
 * Holds the relative API paths as string constants and gathers all six of them into one array for
 * code that needs the whole set.
 */
namespace App.Claims
{
    /// <summary>
    /// API endpoint paths.
    /// </summary>
    internal static class ApiEndpoints
    {
        internal const string SessionPath = "/api/user/session";

        internal const string MembershipsPath = "/api/user/getMemberships";

        internal const string ConfigurationPath = "/api/system/configuration";

        internal const string InitiateAccessVerificationPath = "/api/user/initiateAccessVerification";

        internal const string CompleteAccessVerificationPath = "/api/user/completeAccessVerification";

        internal const string AccessJwtPath = "/api/liveperson/accessJWT";

        /// <summary>
        /// Built by listing each constant by hand, so a new path constant added above is left out
        /// of this array unless it is added here too.
        /// </summary>
        internal static readonly string[] AllPaths = new[]
        {
            SessionPath,
            MembershipsPath,
            ConfigurationPath,
            InitiateAccessVerificationPath,
            CompleteAccessVerificationPath,
            AccessJwtPath,
        };
    }
}
