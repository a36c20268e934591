using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Resources;

namespace App.Claims
{
    /// <summary>
    /// Plain data holder pairing a numeric service code with its display label; neither property is
    /// validated or required.
    /// </summary>
    public sealed class ServiceEntry2
    {
        public int Code { get; set; }
        public string Label { get; set; }
    }

    internal sealed class ExtrasDescriptionProvider : IExtrasDescriptionProvider
    {
        /// <summary>
        /// Maps each detailed category to its localized description. A null or unlisted category
        /// falls to the discard arm and yields an empty string, not null, so callers can bind the
        /// result without a null check. Dietary, Optical, Physiotherapy, Podiatry and Psychology
        /// use the Tier1 texts here.
        /// </summary>
        public async Task<string> GetExtrasDescriptionAsync(DetailedCategory? extrasProductType) => extrasProductType switch
        {
            DetailedCategory.ChiropracticOsteopathy => await Task.FromResult(AppResources.ExtrasServiceDescriptionChiropracticOsteopathy),
            DetailedCategory.DentalGeneral => await Task.FromResult(AppResources.ExtrasServiceDescriptionDentalGeneral),
            DetailedCategory.DentalMajor => await Task.FromResult(AppResources.ExtrasServiceDescriptionDentalMajor),
            DetailedCategory.DentalOrthodontics => await Task.FromResult(AppResources.ExtrasServiceDescriptionDentalOrthodontics),
            DetailedCategory.Dietary => await Task.FromResult(AppResources.ExtrasServiceDescriptionDietaryTier1),
            DetailedCategory.Optical => await Task.FromResult(AppResources.ExtrasServiceDescriptionOpticalTier1),
            DetailedCategory.OtherEye => await Task.FromResult(AppResources.ExtrasServiceDescriptionOtherEye),
            DetailedCategory.OtherOccupationalTherapy => await Task.FromResult(AppResources.ExtrasServiceDescriptionOtherOccupationalTherapy),
            DetailedCategory.OtherSpeechTherapy => await Task.FromResult(AppResources.ExtrasServiceDescriptionOtherSpeechTherapy),
            DetailedCategory.PhysiotherapyChiropractor => await Task.FromResult(AppResources.ExtrasServiceDescriptionphPhysiotherapyChiropractor),
            DetailedCategory.PhysiotherapyPhysiotherapy => await Task.FromResult(AppResources.ExtrasServiceDescriptionPhysiotherapyTier1),
            DetailedCategory.Podiatry => await Task.FromResult(AppResources.ExtrasServiceDescriptionPodiatryTier1),
            DetailedCategory.Psychology => await Task.FromResult(AppResources.ExtrasServiceDescriptionPsychologyTier1),
            _ => await Task.FromResult(string.Empty),
        };

        /// <summary>
        /// Overload for the broader profession scheme. Where a category also exists in the detailed
        /// scheme, it maps to the Tier2 text instead of Tier1, so the two schemes can describe the
        /// same service differently. Chiropractic is the exception and shares the
        /// ChiropracticOsteopathy text with the detailed scheme. Null or unlisted values return an
        /// empty string.
        /// </summary>
        public async Task<string> GetExtrasDescriptionAsync(ProfessionCategory? extrasProductType) => extrasProductType switch
        {
            ProfessionCategory.Chiropractic => await Task.FromResult(AppResources.ExtrasServiceDescriptionChiropracticOsteopathy),
            ProfessionCategory.Dental => await Task.FromResult(AppResources.ExtrasServiceDescriptionDental),
            ProfessionCategory.Dietary => await Task.FromResult(AppResources.ExtrasServiceDescriptionDietaryTier2),
            ProfessionCategory.NaturalTherapies => await Task.FromResult(AppResources.ExtrasServiceDescriptionNaturalTherapies),
            ProfessionCategory.Optical => await Task.FromResult(AppResources.ExtrasServiceDescriptionOpticalTier2),
            ProfessionCategory.Physiotherapy => await Task.FromResult(AppResources.ExtrasServiceDescriptionPhysiotherapyTier2),
            ProfessionCategory.Podiatry => await Task.FromResult(AppResources.ExtrasServiceDescriptionPodiatryTier2),
            ProfessionCategory.Psychology => await Task.FromResult(AppResources.ExtrasServiceDescriptionPsychologyTier2),
            _ => await Task.FromResult(string.Empty),
        };
    }
}
