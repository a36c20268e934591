/*
 * A two-placeholder template: formatting it with 1 and 2 gives ClaimAssessingStatus_1_2.
 */
namespace App.Claims
{
    internal static class ApiPath
    {
        public const string ClaimAssessingStatus = "ClaimAssessingStatus_{0}_{1}";
    }
}
