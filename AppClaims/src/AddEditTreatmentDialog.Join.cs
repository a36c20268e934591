namespace App.Claims
{
    /// <summary>
    /// The other version's names, on this running treatment base (<see cref="AddEditTreatmentFragmentBase{TViewModel, TORTViewModel, T}"/>),
    /// of the row binding, the invalid-field highlight and the cost focus.
    /// </summary>
    public partial class AddEditTreatmentDialog
    {
        private void BindRow(global::Android.Views.View card, global::Android.Widget.TextView title, global::Android.Widget.TextView subtitle, global::Android.Widget.TextView details, global::Android.Widget.ImageButton mark, global::Android.Views.View row, ProcedureLine item, global::Android.Widget.TextView medicareBenefit) => this.BindTreatmentRow(card, title, subtitle, details, mark, row, item, medicareBenefit);

        private void ToggleErrorView(bool isValid, bool showError, global::Android.Views.View view) => this.ScrollWhenLaidOut(isValid, showError, view);

        private void FocusCostField() => this.FocusCostInput();
    }
}
