namespace App.Claims
{
    /// <summary>
    /// ContactSelection class
    /// </summary>
    public sealed class ContactSelection<T>
    {
        /// <summary>
        /// Gets or sets ContactPosition.
        /// </summary>
        public Availability2 ContactPosition { get; set; }

        /// <summary>
        /// Gets or sets Contact.
        /// </summary>
        public T Contact { get; set; }

        /// <summary>
        /// Gets or sets PersonId.
        /// </summary>
        public long PersonId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to Edit Contact.
        /// </summary>
        public bool IsNavigatedFromManageContact { get; set; } = true;
    }

    /// <summary>
    /// Procedure line class.
    /// </summary>
    public sealed class ProcedureLine : TreatmentBase
    {
        /// <summary>
        /// Gets or sets item.
        /// </summary>
        public ProcedureItem Item { get; set; }

        /// <summary>
        /// Gets item data.
        /// </summary>
        /// <returns>item data string.</returns>
        protected override string GetPrintableString()
        {
            // A missing Item yields an empty string instead of throwing. A null code or
            // description inside Item is concatenated as empty, so code "A1" with a null
            // description prints "A1-".
            return this.Item != null ? this.Item.ProcedureCode + "-" + this.Item.Description : string.Empty;
        }

        /// <summary>
        /// Compare items.
        /// </summary>
        /// <param name="other">instance to compare with.</param>
        /// <returns>bool value.</returns>
        public override bool AreEqual(TreatmentBase other)
        {
            // The checks run in this order so that comparing an instance with itself returns true
            // before any cast or base comparison is done.
            if (ReferenceEquals(other, this))
            {
                return true;
            }

            if (ReferenceEquals(other, null))
            {
                return false;
            }

            // The as-cast gives null for other TreatmentBase subtypes, so a ProcedureLine never
            // equals a treatment of a different kind.
            var procedureLine = other as ProcedureLine;

            if (ReferenceEquals(procedureLine, null))
            {
                return false;
            }

            // The base fields must match, and then Item is compared with its own Equals, with two
            // null Items counted as equal.
            return base.AreEqual(procedureLine) && object.Equals(procedureLine.Item, this.Item);
        }
    }
}
