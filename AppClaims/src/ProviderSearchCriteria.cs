using System;
using System.Collections.Generic;
using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider;

namespace App.Claims
{
    /// <summary>
    /// Parameter for entering a pratice page.
    /// </summary>
    public sealed class ProviderSearchCriteria
    {
        /// <summary>
        /// Parameterless constructor left in place so the object can be built empty, for example by
        /// Newtonsoft.Json before it fills the private setters from the mapped property names.
        /// </summary>
        public ProviderSearchCriteria()
        {
        }

        /// <summary>
        /// Initializes the parameters for entering a practice page.
        /// </summary>
        /// <param name="isLocatedInAustralia">Indicates if the current location is in Australia.</param>
        /// <param name="location">The current location of the user.</param>
        /// <param name="practice">The practice beeing visited.</param>
        /// <param name="category">The provider category.</param>
        /// <param name="type">The provider type.</param>
        public ProviderSearchCriteria(bool isLocatedInAustralia,
            Position? location,
            global::Bravavel.Mobile.MyBravavel.Core.Model.Practice? practice,
            ProviderCategory category,
            ProviderType type) : this(isLocatedInAustralia, location, practice, category, type, null)
        {
        }

        /// <summary>
        /// Initializes the parameters for entering a practice page.
        /// </summary>
        /// <param name="isLocatedInAustralia">Indicates if the current location is in Australia.</param>
        /// <param name="location">The current location of the user.</param>
        /// <param name="practice">The practice beeing visited.</param>
        /// <param name="category">The provider category.</param>
        /// <param name="type">The provider type.</param>
        /// <param name="providersInPractice">The lits of Providers associated with a Practice.</param>
        public ProviderSearchCriteria(bool isLocatedInAustralia,
            Position? location,
            global::Bravavel.Mobile.MyBravavel.Core.Model.Practice? practice,
            ProviderCategory category,
            ProviderType type,
            List<string>? providersInPractice)
        {
            // Every value is stored as passed; nothing is checked, so location, practice and the
            // provider list may all stay null.
            IsLocatedInAustralia = isLocatedInAustralia;
            Category = category;
            Type = type;
            Practice = practice;
            CurrentLocation = location;
            ProvidersInPractice = providersInPractice;
        }

        /// <summary>
        /// Gets a value indicating whether the current location is in Australia.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "inAust")]
        public bool IsLocatedInAustralia { get; private set; }

        /// <summary>
        /// Gets the current device location.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "pos")]
        public Position? CurrentLocation { get; private set; }

        /// <summary>
        /// Gets the provider category.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "category")]
        public ProviderCategory Category { get; private set; }

        /// <summary>
        /// Gets the provider type
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "type")]
        public ProviderType Type { get; private set; }

        /// <summary>
        /// Gets the practice visiting
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "Practice")]
        public global::Bravavel.Mobile.MyBravavel.Core.Model.Practice? Practice { get; private set; }

        /// <summary>
        /// Gets the providers in practice
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "Providers")]
        public List<string>? ProvidersInPractice { get; private set; }

        /// <summary>
        /// Doctor and Hospital take the category title and ignore Type; every other category falls
        /// back to the localized name of Type, which is an empty string for Empty or an unmapped
        /// type.
        /// </summary>
        public string? ProviderTypeDisplayName
        {
            get
            {
                // Reads Category once so the switch and any later use see the same value.
                var category = Category;
                switch (category)
                {
                    case ProviderCategory.Doctor:
                        return ProviderCategoryHelper.GetCategoryLabel(ProviderCategory.Doctor);
                    case ProviderCategory.Hospital:
                        return ProviderCategoryHelper.GetCategoryLabel(ProviderCategory.Hospital);
                    default:
                        return ProviderTypeNames.GetLocalizedTypeName(Type);
                }
            }
        }
    }
}
