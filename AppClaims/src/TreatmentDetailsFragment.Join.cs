namespace App.Claims
{
    /// <summary>
    /// The other version's names, on this running treatment base (<see cref="AddEditTreatmentFragmentBase{TViewModel, TORTViewModel, T}"/>),
    /// of the binding list, the invalid-field highlight and the cost focus.
    /// </summary>
    public partial class TreatmentDetailsFragment
    {
        private void KeepBinding<T, TS>(Binding3<T, TS> binding) => this.RegisterBinding(binding);

        private void UpdateViewAppearanceIfNecessary(bool isValid, bool showError, global::Android.Views.View view) => this.ScrollWhenLaidOut(isValid, showError, view);

        private void FocusCostField() => this.FocusCostInput();
    }
}
