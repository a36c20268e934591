/*
 * Translates between provider categories and their localized display labels in both directions,
 * with unknown values on either side falling back to a default.
 */
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider;

namespace App.Claims
{
    internal static class ProviderCategoryMapper
    {
        public static string GetCategoryLabel(ProviderCategory providerCategory)
        {
            // Any category without its own case, such as NotDecided, gets the select-category
            // prompt label.
            switch (providerCategory)
            {
                case ProviderCategory.Doctor:
                    return AppResources.ProviderTypeDoctor;
                case ProviderCategory.ExtraProvider:
                    return AppResources.ProviderTypeExtrasProviders;
                case ProviderCategory.MedicalProvider:
                    return AppResources.ProviderTypeMedicalProviders;
                case ProviderCategory.Hospital:
                    return AppResources.ProviderTypeHospital;
                default:
                    return AppResources.FindAProviderSelectCategory;
            }
        }

        public static ProviderCategory ParseCategory(string data)
        {
            // Matching uses string.Equals, so it is exact and case-sensitive against the current
            // localized text; a null data throws before any check.
            if (data.Equals(AppResources.ProviderTypeDoctor))
            {
                return ProviderCategory.Doctor;
            }
            else if (data.Equals(AppResources.ProviderTypeHospital))
            {
                return ProviderCategory.Hospital;
            }
            else if (data.Equals(AppResources.ProviderTypeMedicalProviders))
            {
                return ProviderCategory.MedicalProvider;
            }
            else if (data.Equals(AppResources.ProviderTypeExtrasProviders))
            {
                return ProviderCategory.ExtraProvider;
            }

            // Text matching none of the four labels, including the prompt label unless it equals
            // one of them, yields NotDecided.
            return ProviderCategory.NotDecided;
        }
    }
}
