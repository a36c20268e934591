namespace App.Claims
{
    /// <summary>
    /// Treatment line that refers to a DentalProcedure and shows it as code and description.
    /// </summary>
    public class TreatmentItem3 : TreatmentBase
    {
        private DentalProcedure item;

        /// <summary>
        /// Gets or sets the Item property, handles notifications.
        /// </summary>
        public DentalProcedure Item
        {
            get => item;
            set => SetProperty(ref item, value);
        }

        protected override string GetPrintableString()
        {
            // With no Item the display text is empty rather than a partial " - ".
            if (Item != null)
            {
                return Item.ProcedureCode + " - " + Item.Description;
            }

            return string.Empty;
        }

        public override bool AreEqual(TreatmentBase other)
        {
            if (ReferenceEquals(other, this))
            {
                return true;
            }

            if (other == null)
            {
                return false;
            }

            // Only a TreatmentItem3 can match, so a base line with the same fields still compares
            // unequal.
            if (!(other is TreatmentItem3 otherItem))
            {
                return false;
            }

            return base.AreEqual(otherItem) && Equals(otherItem.Item, this.Item);
        }
    }
}
