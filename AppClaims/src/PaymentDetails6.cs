/*
 * Holds one payment record's account, method, catch-up, date, card and error-flag values as plain
 * settable fields, and compares records by value. Equals(object) screens out null, the same
 * instance and other runtime types, then hands off to the typed Equals, which checks the fields in
 * a fixed nested order and returns false at the first mismatch. GetHashCode feeds the same fields,
 * in the same order, into System.HashCode. The setters do no validation or notification, so a
 * record stored as a dictionary key or set member must not be changed afterwards, or its hash
 * moves.
 */
using System;

namespace App.Claims {
  /// <summary>
  /// Value equality across all thirteen fields. Equals and GetHashCode must list the same members,
  /// or equal objects can hash differently.
  /// </summary>
  public sealed class PaymentDetails6 : System.IEquatable<PaymentDetails6> {
    /// <summary>
    /// Strings start as null, the DateTime fields as DateTime.MinValue, the nullable fields as null
    /// and the bools as false, so two fresh instances are equal.
    /// </summary>
    private string accountName;
    private string accountNumber;
    private ConfigSource paymentMethod;
    private string paymentMethodText;
    /// <summary>
    /// Null here is distinct from zero: a null price and a 0m price make two records unequal.
    /// </summary>
    private System.Nullable<decimal> catchupPaymentPrice;
    private System.DateTime dateProcessed;
    private System.DateTime nextDirectDebitDate;
    private System.Nullable<System.DateTime> datePaidTo;
    private bool hasCatchupPaymentError;
    private string cardTypeText;
    private string cardNumberMasked;
    private bool isFromOneOffScreen;
    private bool hasPaymentProviderError;
    public string AccountName {
      get { return accountName; }
      set { accountName = value; }
    }
    public string AccountNumber {
      get { return accountNumber; }
      set { accountNumber = value; }
    }
    public ConfigSource PaymentMethod {
      get { return paymentMethod; }
      set { paymentMethod = value; }
    }
    public string PaymentMethodText {
      get { return paymentMethodText; }
      set { paymentMethodText = value; }
    }
    public System.Nullable<decimal> CatchupPaymentPrice {
      get { return catchupPaymentPrice; }
      set { catchupPaymentPrice = value; }
    }
    public System.DateTime DateProcessed {
      get { return dateProcessed; }
      set { dateProcessed = value; }
    }

    public System.DateTime NextDirectDebitDate {
      get { return nextDirectDebitDate; }
      set { nextDirectDebitDate = value; }
    }

    public System.Nullable<System.DateTime> DatePaidTo {
      get { return datePaidTo; }
      set { datePaidTo = value; }
    }
    public bool HasCatchupPaymentError {
      get { return hasCatchupPaymentError; }
      set { hasCatchupPaymentError = value; }
    }
    public string CardTypeText {
      get { return cardTypeText; }
      set { cardTypeText = value; }
    }
    public string CardNumberMasked {
      get { return cardNumberMasked; }
      set { cardNumberMasked = value; }
    }
    public bool IsFromOneOffScreen {
      get { return isFromOneOffScreen; }
      set { isFromOneOffScreen = value; }
    }
    public bool HasPaymentProviderError {
      get { return hasPaymentProviderError; }
      set { hasPaymentProviderError = value; }
    }
    /// <summary>
    /// Any single differing field returns false at the end. CardTypeText uses object.Equals, which
    /// matches the string == used for the other texts.
    /// </summary>
    public bool Equals(PaymentDetails6 other) {
      // No == operator is declared on this class, so this is a reference check against null.
      if (other == null) {
        return false;
      }

      if (ReferenceEquals(this, other)) {
        return true;
      }

      // String == is ordinal and case-sensitive, and null matches only null, so "abc" and "ABC"
      // make the records unequal.
      if (AccountName == other.AccountName) {
        if (AccountNumber == other.AccountNumber) {
          if (PaymentMethod == other.PaymentMethod) {
            if (PaymentMethodText == other.PaymentMethodText) {
              // Nullable comparisons here treat two nulls as equal and null against a value as
              // unequal.
              if (CatchupPaymentPrice == other.CatchupPaymentPrice) {
                // DateTime == compares ticks only and ignores Kind, so a Utc and a Local value
                // with the same ticks still count as equal.
                if (DateProcessed == other.DateProcessed) {
                  if (NextDirectDebitDate == other.NextDirectDebitDate)
                  {
                    if (DatePaidTo == other.DatePaidTo)
                    {
                      if (HasCatchupPaymentError == other
                          .HasCatchupPaymentError)
                      {
                        if (object.Equals(CardTypeText, other.CardTypeText)) {
                          if (CardNumberMasked == other
                              .CardNumberMasked)
                          {
                            if (IsFromOneOffScreen == other
                                .IsFromOneOffScreen)
                            {
                              // The last field's result is returned directly, so a true here means
                              // all thirteen fields matched.
                              return HasPaymentProviderError == other.
                                  HasPaymentProviderError;
                            }
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }

      return false;
    }
    /// <summary>
    /// Exact runtime type match is required. The class is sealed, so that means only
    /// PaymentDetails6 instances.
    /// </summary>
    public override bool Equals(object obj) {
      int typeCheck;
      if (obj != null) {
        if (ReferenceEquals(this, obj)) {
          return true;
        }

        // Because the class is sealed, comparing runtime types here admits only PaymentDetails6
        // objects.
        if (obj?.GetType() != GetType())
        {
          typeCheck= 0;
        }
        else
        {
          typeCheck = 1;
        }

        if (typeCheck == 0)
        {
          return false;
        }

        // The cast cannot throw because the runtime type was just confirmed.
        return Equals((PaymentDetails6)obj);
      }

      return false;
    }
    /// <summary>
    /// Adding a field to Equals without adding it here, or the reverse, breaks dictionary and set
    /// lookups.
    /// </summary>
    public override int GetHashCode() {
      // HashCode is seeded per process, so these values differ between runs and must not be saved
      // or sent elsewhere.
      System.HashCode hash = default;
      // Each Add uses the value's default equality comparer, which matches the == and
      // object.Equals checks in the typed Equals.
      hash.Add(AccountName);
      hash.Add(AccountNumber);
      hash.Add(PaymentMethod);
      hash.Add(PaymentMethodText);
      hash.Add(CatchupPaymentPrice);
      hash.Add(DateProcessed);
      hash.Add(NextDirectDebitDate);
      hash.Add(DatePaidTo);
      hash.Add(HasCatchupPaymentError);
      hash.Add(CardTypeText);
      hash.Add(CardNumberMasked);
      hash.Add(IsFromOneOffScreen);
      hash.Add(HasPaymentProviderError);
      // ToHashCode finalises the mix of all thirteen values into one int.
      return hash.ToHashCode();
    }
  }
}
