/*
 * Turns a nullable extras category or extras group into a localized description string from
 * AppResources, returned as an already completed task. The two overloads work the same way: a null
 * value or one without a case gives an empty string, and every other value maps to one fixed
 * resource. Some service areas use a Tier1 string when looked up by category and a Tier2 string
 * when looked up by group. Because nothing is awaited, awaiting the result finishes without
 * suspending.
 */
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Resources;

namespace App.Claims
{
    /// <summary>
    /// Class ExtrasDescriptionProvider.
    /// Implements the <see cref="IExtrasDescriptionProvider" />.
    /// </summary>
    /// <seealso cref="IExtrasDescriptionProvider" />
    internal sealed class ExtrasDescriptionProvider : IExtrasDescriptionProvider
    {
        /// <summary>
        /// Gets the extras description asynchronous.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <returns>Task&lt;System.String&gt;.</returns>
        public Task<string> GetExtrasDescriptionAsync(ExtrasCategory? category)
        {
            // A null category returns the same empty string as the default branch, so callers get
            // empty text rather than a null description.
            if (category == null)
            {
                return Task.FromResult(string.Empty);
            }

            // Each case wraps a resource string with Task.FromResult, so no asynchronous work
            // starts and the returned task is already complete.
            switch (category)
            {
                case ExtrasCategory.ChiropracticOsteopathy:
                    return Task.FromResult(AppResources.ExtrasServiceDescriptionChiropracticOsteopathy);
                case ExtrasCategory.DentalGeneral:
                    return Task.FromResult(AppResources.ExtrasServiceDescriptionDentalGeneral);
                case ExtrasCategory.DentalMajor:
                    return Task.FromResult(AppResources.ExtrasServiceDescriptionDentalMajor);
                case ExtrasCategory.DentalOrthodontics:
                    return Task.FromResult(AppResources.ExtrasServiceDescriptionDentalOrthodontics);
                case ExtrasCategory.Dietary:
                    // Dietary, Optical, PhysiotherapyPhysiotherapy, Podiatry and Psychology use
                    // the Tier1 resources here, while the matching groups in the other overload
                    // use Tier2, so one service area can show different text depending on which
                    // overload is called.
                    return Task.FromResult(AppResources.ExtrasServiceDescriptionDietaryTier1);
                case ExtrasCategory.Optical:
                    return Task.FromResult(AppResources.ExtrasServiceDescriptionOpticalTier1);
                case ExtrasCategory.OtherEye:
                    return Task.FromResult(AppResources.ExtrasServiceDescriptionOtherEye);
                case ExtrasCategory.OtherOccupationalTherapy:
                    return Task.FromResult(AppResources.ExtrasServiceDescriptionOtherOccupationalTherapy);
                case ExtrasCategory.OtherSpeechTherapy:
                    return Task.FromResult(AppResources.ExtrasServiceDescriptionOtherSpeechTherapy);
                case ExtrasCategory.PhysiotherapyChiropractor:
                    return Task.FromResult(AppResources.ExtrasServiceDescriptionphPhysiotherapyChiropractor);
                case ExtrasCategory.PhysiotherapyPhysiotherapy:
                    return Task.FromResult(AppResources.ExtrasServiceDescriptionPhysiotherapyTier1);
                case ExtrasCategory.Podiatry:
                    return Task.FromResult(AppResources.ExtrasServiceDescriptionPodiatryTier1);
                case ExtrasCategory.Psychology:
                    return Task.FromResult(AppResources.ExtrasServiceDescriptionPsychologyTier1);
                // Any ExtrasCategory value without a case, including an undefined number cast to
                // the enum, returns an empty string instead of throwing.
                default:
                    return Task.FromResult(string.Empty);
            }
        }

        /// <summary>
        /// Gets the extras description asynchronous.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <returns>Task&lt;System.String&gt;.</returns>
        public Task<string> GetExtrasDescriptionAsync(ExtrasGroup? group)
        {
            // A null group is handled like an unmatched one and returns an empty string.
            if (group == null)
            {
                return Task.FromResult(string.Empty);
            }

            switch (group)
            {
                // The Chiropractic group reuses the ChiropracticOsteopathy category resource, so
                // editing that one string changes the output of both overloads.
                case ExtrasGroup.Chiropractic:
                    return Task.FromResult(AppResources.ExtrasServiceDescriptionChiropracticOsteopathy);
                // The Dental group returns a single general Dental text rather than the General,
                // Major or Orthodontics texts used for the categories.
                case ExtrasGroup.Dental:
                    return Task.FromResult(AppResources.ExtrasServiceDescriptionDental);
                case ExtrasGroup.Dietary:
                    return Task.FromResult(AppResources.ExtrasServiceDescriptionDietaryTier2);
                case ExtrasGroup.NaturalTherapies:
                    return Task.FromResult(AppResources.ExtrasServiceDescriptionNaturalTherapies);
                case ExtrasGroup.Optical:
                    return Task.FromResult(AppResources.ExtrasServiceDescriptionOpticalTier2);
                case ExtrasGroup.Physiotherapy:
                    return Task.FromResult(AppResources.ExtrasServiceDescriptionPhysiotherapyTier2);
                case ExtrasGroup.Podiatry:
                    return Task.FromResult(AppResources.ExtrasServiceDescriptionPodiatryTier2);
                case ExtrasGroup.Psychology:
                    return Task.FromResult(AppResources.ExtrasServiceDescriptionPsychologyTier2);
                // Unmatched groups return an empty string, so a caller cannot tell them apart from
                // a null group.
                default:
                    return Task.FromResult(string.Empty);
            }
        }

    }

}
