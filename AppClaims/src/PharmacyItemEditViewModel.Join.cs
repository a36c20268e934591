namespace App.Claims
{
    using System;
    using System.Linq.Expressions;

    /// <summary>
    /// The other version's names, on this running treatment editor (<see cref="TreatmentItemEditor2{T}"/>),
    /// of the item being edited and the validation calls.
    /// </summary>
    public sealed partial class PharmacyItemEditViewModel
    {
        private ProcedureLine originalItem => this.currentItem;

        private void AddValidationRule(Expression<Func<TreatmentItemEditor2<ProcedureLine>, object>> property, Func<TreatmentItemEditor2<ProcedureLine>, bool> check, string message) => this.AddRule(property, check, message);

        private bool ValidateProperty(string propertyName) => this.ValidateFieldName(propertyName);
    }
}
