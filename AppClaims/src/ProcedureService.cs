/*
 * Treatment item for a dental procedure, printed as procedure code and description, and compared
 * by the inherited fields plus the procedure.
 */
namespace App.Claims
{
    public class ProcedureService : TreatmentItem3
    {
        private DentalProcedure item;
        public DentalProcedure Item
        {
            get
            {
                return item;
            }
            set
            {
                SetProperty(ref item, value);
            }
        }
        /// <summary>
        /// Code and description sit on two lines joined by a newline; with no Item the display text
        /// is empty.
        /// </summary>
        protected override string GetPrintableString()
        {
            if (Item != null)
            {
                return Item.ProcedureCode + "\n" + Item.Description;
            }
            return string.Empty;
        }
        public override bool AreEqual(TreatmentBase other)
        {
            if (other == this)
            {
                return true;
            }
            if (other == null)
            {
                return false;
            }
            if (!(other is ProcedureService mBSItem))
            {
                return false;
            }
            // Item is compared with object.Equals, so two null items match, and otherwise
            // DentalProcedure's own Equals decides.
            if (base.AreEqual(mBSItem) && object.Equals(mBSItem.Item, Item))
            {
                return true;
            }
            return false;
        }
    }
}
