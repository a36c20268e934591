/*
 * Converts between ProviderCategory values and their localized labels in AppResources, in both
 * directions. GetCategoryLabel turns a category into display text and ParseCategory turns that
 * text back into a category, so a choice made from shown labels can be recovered as an enum value.
 * A label parses back only while the resource strings match those used when it was produced.
 */
namespace App.Claims
{
    #region Usings
    using Bravavel.Mobile.MyBravavel.Core.Resources;
    using Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider;
    #endregion

    internal static class ProviderCategoryHelper
    {
        /// <summary>
        /// NotDecided and any other unlisted value show the select-category prompt.
        /// </summary>
        public static string GetCategoryLabel(ProviderCategory providerCategory)
        {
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

        /// <summary>
        /// Reverses GetCategoryLabel by exact, case-sensitive comparison with the current resource
        /// strings. The prompt label and unknown text give NotDecided. A null argument throws.
        /// </summary>
        public static ProviderCategory ParseCategory(string providerResource)
        {
            // Checks run in a fixed order and the first match wins, so if two resource strings
            // were equal, the earlier category (Doctor, then Hospital, Medical, Extras) would be
            // returned.
            if (providerResource.Equals(AppResources.ProviderTypeDoctor))
            {
                return ProviderCategory.Doctor;
            }
            else if (providerResource.Equals(AppResources.ProviderTypeHospital))
            {
                return ProviderCategory.Hospital;
            }
            else if (providerResource.Equals(AppResources.ProviderTypeMedicalProviders))
            {
                return ProviderCategory.MedicalProvider;
            }
            else if (providerResource.Equals(AppResources.ProviderTypeExtrasProviders))
            {
                return ProviderCategory.ExtraProvider;
            }
            else
            {
                // For example, a label kept from before a language switch no longer matches any
                // current string and ends here.
                return ProviderCategory.NotDecided;
            }
        }
    }
}
