/*
 * Provider category strings; only ExtraProvider's value matches its constant name, and the other
 * three differ from theirs.
 */
namespace App.Claims
{
    internal static class WellKnownProviderCategories
    {
        public const string ExtraProvider = "ExtraProvider";

        public const string ClinicalProvider = "MedicalProvider";

        public const string HospitalProvider = "Hospital";

        public const string DoctorProvider = "Practitioner";
    }
}
