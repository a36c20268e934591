namespace App.Claims
{
    /// <summary>
    /// The other version's names, on this running treatment base (<see cref="AddEditTreatmentFragmentBase{TViewModel, TORTViewModel, T}"/>),
    /// of the row binding, the binding list, the invalid-field highlight and the cost focus.
    /// </summary>
    public partial class AddEditTreatmentDetailsFragment
    {
        private void BindRow(global::Android.Views.View card, global::Android.Widget.TextView title, global::Android.Widget.TextView subtitle, global::Android.Widget.TextView details, global::Android.Widget.ImageButton mark, global::Android.Views.View row, TreatmentItem3 item, global::Android.Widget.TextView medicareBenefit) => this.BindTreatmentRow(card, title, subtitle, details, mark, row, item, medicareBenefit);

        private void AddBinding<T, TS>(Binding3<T, TS> binding) => this.RegisterBinding(binding);

        private void ShowViewWithReason(bool isValid, bool showError, global::Android.Views.View view) => this.ScrollWhenLaidOut(isValid, showError, view);

        private void FocusCostField() => this.FocusCostInput();
    }
}
