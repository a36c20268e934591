/*
 * Holds two string constants, each valued as its own name, in a static class.
 */
namespace App.Claims
{
    internal static class HomeViewModel
    {
        public const string HealthCheckPresenter = "HealthCheckPresenter";
        public const string MedicalOverviewPresenter = "MedicalOverviewPresenter";
    }
}
