/*
 * Extends a treatment item with a tooth id and a message. Each setter passes a property name from
 * StringTable3 to SetProperty. Equality and printable text both start from the base results and
 * then add these two fields.
 */
using System;
using System.Linq;
using Bravavel.Mobile.MyBravavel.Core.Resources;

namespace App.Claims
{
    public sealed class ToothItemRecord : TreatmentItem3
    {
        private string toothId;
        private string itemMessage;

        public string ToothId
        {
            get
            {
                return toothId;
            }

            set
            {
                SetProperty(ref toothId, value, StringTable3.Get(73786));
            }
        }

        public string ItemMessage
        {
            get
            {
                return itemMessage;
            }

            set
            {
                SetProperty(ref itemMessage, value, StringTable3.Get(73755));
            }
        }

        public override bool AreEqual(TreatmentBase other)
        {
            // Same instance short-circuits to true, while null or another subtype gives false
            // before any field is compared.
            if (other == this)
            {
                return true;
            }

            if (other == null)
            {
                return false;
            }

            var record =
                other as ToothItemRecord;

            if (record == null)
            {
                return false;
            }

            // The string comparison uses object.Equals, so two null ids count as equal but null
            // and empty do not.
            return
                base.AreEqual(other) &&
                object.Equals(record.ToothId, ToothId) &&
                object.Equals(record.ItemMessage, ItemMessage);
        }

        protected override string GetPrintableString()
        {
            var printable = base.GetPrintableString();

            printable = AppendToothIdText(printable);

            return printable;
        }

        private string AppendToothIdText(string printable)
        {
            // If there is no Item, or its ToothIdRequired is false, the base text comes back
            // unchanged even when ToothId is set.
            if (Item == null || Item.ToothIdRequired == false)
            {
                return printable;
            }

            // A null or empty ToothId selects the not-provided label; otherwise, for example, a
            // ToothId of "12" is inserted into ToothIdListLabel by string.Format.
            var toothIdText =
                string.IsNullOrEmpty(ToothId) ? AppResources.ToothIdNotProvidedLabel : string.Format(AppResources.ToothIdListLabel, ToothId);

            // A separator taken from StringTable3 goes between the base text and the tooth text.
            printable = string.Concat(printable, StringTable3.Get(74621), toothIdText);

            return printable;
        }
    }
}
