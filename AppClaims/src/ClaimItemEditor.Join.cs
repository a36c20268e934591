namespace App.Claims
{
    using System;
    using System.Linq.Expressions;

    /// <summary>
    /// The other version's names, on this running treatment editor (<see cref="TreatmentItemEditor2{T}"/>),
    /// of the item being edited, the lookup keys and the validation rule.
    /// </summary>
    internal sealed partial class ClaimItemEditor
    {
        private BillableItem editingItem => this.currentItem;

        private int providerId => this.modalityId;

        private string providerNumber => this.ProviderId;

        private void AddValidationRule(Expression<Func<TreatmentItemEditor2<BillableItem>, object>> property, Func<TreatmentItemEditor2<BillableItem>, bool> check, string message) => this.AddRule(property, check, message);
    }
}
