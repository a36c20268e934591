/*
 * Wraps one ProcedureItem as a TreatmentItem3 entry, giving it printable text and extending the
 * base AreEqual with a comparison of the items.
 */
namespace App.Claims;

public sealed class ProcedureLine : TreatmentItem3
{
    private ProcedureItem _item;

    public ProcedureItem Item
    {
        get
        {
            return _item;
        }
        set
        {
            _item = value;
        }
    }

    protected override string GetPrintableString()
    {
        if (Item != null)
        {
            // With no item the text is empty.
            return Item.ProcedureCode + ResourceStrings.GetString(70985) + Item.Description;
        }
        return string.Empty;
    }

    public override bool AreEqual(TreatmentBase other)
    {
        if ((object)other == this)
        {
            return true;
        }
        if ((object)other == null)
        {
            return false;
        }
        if (!(other is ProcedureLine otherLine))
        {
            return false;
        }
        // object.Equals lets two lines with null items match and otherwise uses ProcedureItem's
        // value equality rather than reference identity.
        return base.AreEqual(otherLine) && object.Equals(otherLine.Item, Item);
    }
}
