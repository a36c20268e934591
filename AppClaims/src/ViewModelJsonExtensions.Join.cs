/*
 * Static pass-throughs: each method calls one method on the flow, questionnaire, step or target it
 * is given and hands the string on unchanged, so any parsing, and any failure of it, happens in
 * the called method.
 */
namespace App.Claims
{
    // The restore helpers as the other generation's claim flows call them (ClaimFieldApplier).
    internal static partial class ViewModelJsonExtensions
    {
        public static void RestoreAttachments(IClaimFlow flow, string json) => flow.ApplyAttachments(json);

        public static void RestoreQuestionPages(IQuestionnaire questionnaire, string json) => questionnaire.SetQuestionPages(json);

        public static void RestoreProperty<T>(T target, string propertyName, string value) => target.SetPropertyValue(propertyName, value);

        /// <summary>
        /// Makes the same call as RestoreProperty; either name reaches SetPropertyValue.
        /// </summary>
        public static void ApplyField<T>(T target, string propertyName, string value) => target.SetPropertyValue(propertyName, value);

        public static void ApplyCurrentModality(IClaimFlow flow, string json) => flow.SetCurrentModality(json);

        public static void ApplyPreSelectedMemberId(IClaimFlow flow, string json) => flow.SetPreSelectedMember(json);

        public static void ApplyPreSelectedTreatmentDate(IClaimFlow flow, string json) => flow.SetPreSelectedTreatmentDate(json);

        /// <summary>
        /// The three pharmacy methods each set one part of the same step's list: the selected
        /// provider, the results or the mode.
        /// </summary>
        public static void ApplySelectedProvider(IPharmacySearchStep step, string json) => step.SetListSelectedProvider(json);

        public static void ApplySearchResults(IPharmacySearchStep step, string json) => step.SetListSearchResults(json);

        public static void ApplySearchMode(IPharmacySearchStep step, string json) => step.SetListSearchMode(json);

        public static void ApplyTreatmentList<T>(ITreatmentStep<T> step, string json) where T : TreatmentBase => step.SetTreatmentList(json);

        public static void ApplyTotalCost<T>(ITreatmentStep<T> step, string json) where T : TreatmentBase => step.SetTotalCost(json);
    }
}
