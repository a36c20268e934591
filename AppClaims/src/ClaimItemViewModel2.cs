/*
 * Holds one claim treatment line built on TreatmentBase: the raw item text, the chosen fee
 * schedule item, a patient count and a referral flag. The first three setters go through
 * SetProperty with a looked-up name, AreEqual and ComputeHashCode combine base fields with these,
 * and GetPrintableString pads the leading item code to five characters before appending the item
 * name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.Claims {
  public sealed class ClaimItemViewModel2 : TreatmentBase {
    private FeeScheduleItem claimItem;
    private string itemInputText;
    private System.Nullable<int> numberOfPatients;
    private bool withReferralProvider;
    public string ItemInputText {
      get { return itemInputText; }
      set { SetProperty(ref itemInputText, value, StringTable3.Get(74443)); }
    }
    public FeeScheduleItem ClaimItem {
      get { return claimItem; }
      set { SetProperty(ref claimItem, value, StringTable3.Get(74437)); }
    }
    public System.Nullable<int> NumberOfPatients {
      get { return numberOfPatients; }
      set { SetProperty(ref numberOfPatients,
                     value, StringTable3.Get(74451)); }
    }

    public bool WithReferralProvider {
      get { return withReferralProvider; }
      // Assigned directly, not through SetProperty, and left out of AreEqual and ComputeHashCode.
      set { withReferralProvider = value;
      }
    }

    /// <summary>
    /// Returns true only for the same instance or a ClaimItemViewModel2 that passes base.AreEqual
    /// and matches ClaimItem, NumberOfPatients and ItemInputText; two null patient counts compare
    /// equal.
    /// </summary>
    public override bool AreEqual(TreatmentBase other) {
      int baseResult;
      if (object.ReferenceEquals(other, this))
      {
        return true;
      }

      if (object.ReferenceEquals(other, null)) {
        return false;
      }

      ClaimItemViewModel2 item = other as ClaimItemViewModel2;

      if (item == null)
      {
        return false;
      }

      if (base.AreEqual(item))
      {
        baseResult = 0;
      }
      else
      {
        baseResult= 1;
      }

      if (baseResult == 0)
      {
        if (object.Equals(item.ClaimItem, ClaimItem))
        {
          if (item.NumberOfPatients == NumberOfPatients)
          {
            // Ordinal, case-sensitive comparison in which two null texts are equal.
            return System.Collections.Generic.
                EqualityComparer<string>.Default.
                Equals(item.ItemInputText,
                       ItemInputText);
          }
        }
      }
      return false;
    }

    public int ComputeHashCode(ClaimItemViewModel2 item) {
      // Each null reference or nullable contributes 0 to the combined hash.
      return System.HashCode.Combine(item.Member?.GetHashCode() ?? 0, item
          .DateOfTreatment?.GetHashCode() ?? 0, item.Cost, item
          .Qty, item.ItemInputText?.GetHashCode() ??
                                     0, item.NumberOfPatients?.GetHashCode() ?? 0,
                                     item.
                                     ClaimItem?.
                                         GetHashCode() ?? 0);
    }

    protected override string GetPrintableString() {
      // string.Concat treats a null ItemName as empty, and Trim removes leading and trailing
      // whitespace from the joined result.
      return string.Concat(FormatItemInputText(ItemInputText), StringTable3.
                           Get(74275), ClaimItem?.ItemName).Trim();
    }
    private string FormatItemInputText(string text) {
      if (string.IsNullOrEmpty(text))
      {
        return string.Empty;
      }

      if (text.Contains(StringTable3.Get(74273)))
      {
        // Only the part before the first '/' is padded, e.g. parts ["12","3"] become
        // ["00012","3"].
        string[] parts = text.Split('/');
        parts[0] = PadItemCode(parts[0]);
        return string.Join(StringTable3.
                             Get(74273), parts);
      }
      return PadItemCode(text);
    }
    private string PadItemCode(string code) {
      if (string.IsNullOrEmpty(code))
      {
        return code;
      }

      if (code.Contains(StringTable3.Get(75197)))
      {
        string[] parts = code.Split('*');
        // With nothing before '*', the part after it is padded instead, e.g. ["","7"] becomes
        // ["","00007"].
        if (string.IsNullOrEmpty(parts[0]))
        {
          parts[1] = parts[1].PadLeft(5, '0');
        }
        else
        {
          parts[0] = parts[0].PadLeft(5, '0');
        }

        return string.Join(StringTable3.
                             Get(75197), parts);
      }

      // PadLeft never shortens, so "123" becomes "00123" and codes of five or more characters stay
      // unchanged.
      return code.PadLeft(5, '0');
    }
  }
}
