/*
 * Identifies the steps a claim wizard can show, valued 0 to 18 in declared order.
 */
namespace Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Steps
{
    public enum ClaimStep
    {
        /// <summary>
        /// Zero, so an unset ClaimStep reads as this step.
        /// </summary>
        OshcConfirmContactDetails,
        DomesticSelectProvider,
        OshcSelectProvider,
        TreatmentItems,
        DentalTreatmentItems,
        MedicalTreatmentItems,
        InpatientQuestion,
        AccidentThirdPartyQuestion,
        PaymentDetails,
        AttachmentsStep,
        ClaimReviewStep,
        OshcAccidentInpatientQuestions,
        GenericTermsAndConditions,
        OshcTermsAndConditions,
        ClaimQuestions,
        PharmacySelectProvider,
        PharmacyTreatmentItems,
        OrthodonticClaimQuestions,
        /// <summary>
        /// Declared last, so it is 18; inserting members above it would shift the numeric value of
        /// every later step.
        /// </summary>
        MedicalSelectReferringProvider,
    }
}
