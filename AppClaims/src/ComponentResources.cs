/*
 * Lists component resource names; GetResourceKey turns each one into its member name, e.g.
 * PostcodeNoLocation gives "PostcodeNoLocation".
 */
namespace App.Claims
{
    internal enum ComponentResources
    {
        DentistProviderCode,
        HealthcareProviderBusinessName,
        HealthcareProviderPractitionerNumber,
        PostcodeNoLocation,
    }

    internal static class ComponentResourcesExtensions
    {
        public static string GetResourceKey(this ComponentResources resource) => resource.ToString();
    }
}
