/*
 * Gathers payment state in one mutable object: the selected FlowStep, bank account fields, card
 * fields, direct debit and frequency details, catch-up gap figures and a covered-until date with
 * its price. All 23 values are plain read-write properties with no validation. The class adds
 * value equality over every one of them, with Equals and GetHashCode kept in step so two objects
 * holding the same values match in dictionaries and sets. The == operator is not overloaded here,
 * so it still compares references.
 */
using System;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;

namespace App.Claims;

public sealed class PaymentDetails4 : IEquatable<PaymentDetails4>
{
    private FlowStep _paymentMethod;

    private string _accountName;

    private string _accountNumber;

    private string _accountBsb;

    private string _accountBankDetails;

    private string _cardholderName;

    private string _cardNumberMasked;

    /// <summary>
    /// Nullable, so an unset card type stays distinct from every enum value; Equals compares it
    /// with Nullable.Equals, where two nulls match.
    /// </summary>
    private CardType? _cardType;

    private string _cardExpiryDate;

    private string _validatedCardToken;

    private int? _paymentCardId;

    private DateTime? _nextDirectDebitPaymentDate;

    private PaymentFrequencyType? _paymentFrequency;

    /// <summary>
    /// Decimal amounts compare by value in Equals, so 10.0m and 10.00m count as the same price.
    /// </summary>
    private decimal _paymentFrequencyPrice;

    private decimal _catchupPaymentPrice;

    private int _catchupPaymentDayGap;

    /// <summary>
    /// The two catch-up dates and PayToBeCoveredUntil are non-nullable, so unset ones hold
    /// DateTime.MinValue and two fresh objects still compare equal on them; DateTime equality looks
    /// at ticks only, so a Utc and a Local value with the same ticks match.
    /// </summary>
    private DateTime _catchupPaymentGapStartDate;

    private DateTime _catchupPaymentGapEndDate;

    private DateTime? _datePaidTo;

    private bool _hasDirectDebitSetup;

    private bool _isFromOneOffScreen;

    private DateTime _payToBeCoveredUntil;

    private decimal _payToBeCoveredUntilPrice;

    public FlowStep PaymentMethod
    {
        get
        {
            return _paymentMethod;
        }
        set
        {
            _paymentMethod = value;
        }
    }

    public string AccountName
    {
        get
        {
            return _accountName;
        }
        set
        {
            _accountName = value;
        }
    }

    public string AccountNumber
    {
        get
        {
            return _accountNumber;
        }
        set
        {
            _accountNumber = value;
        }
    }

    public string AccountBsb
    {
        get
        {
            return _accountBsb;
        }
        set
        {
            _accountBsb = value;
        }
    }

    public string AccountBankDetails
    {
        get
        {
            return _accountBankDetails;
        }
        set
        {
            _accountBankDetails = value;
        }
    }

    public string CardholderName
    {
        get
        {
            return _cardholderName;
        }
        set
        {
            _cardholderName = value;
        }
    }

    public string CardNumberMasked
    {
        get
        {
            return _cardNumberMasked;
        }
        set
        {
            _cardNumberMasked = value;
        }
    }

    public CardType? CardType
    {
        get
        {
            return _cardType;
        }
        set
        {
            _cardType = value;
        }
    }

    public string CardExpiryDate
    {
        get
        {
            return _cardExpiryDate;
        }
        set
        {
            _cardExpiryDate = value;
        }
    }

    public string ValidatedCardToken
    {
        get
        {
            return _validatedCardToken;
        }
        set
        {
            _validatedCardToken = value;
        }
    }

    public int? PaymentCardId
    {
        get
        {
            return _paymentCardId;
        }
        set
        {
            _paymentCardId = value;
        }
    }

    public DateTime? NextDirectDebitPaymentDate
    {
        get
        {
            return _nextDirectDebitPaymentDate;
        }
        set
        {
            _nextDirectDebitPaymentDate = value;
        }
    }

    public PaymentFrequencyType? PaymentFrequency
    {
        get
        {
            return _paymentFrequency;
        }
        set
        {
            _paymentFrequency = value;
        }
    }

    public decimal PaymentFrequencyPrice
    {
        get
        {
            return _paymentFrequencyPrice;
        }
        set
        {
            _paymentFrequencyPrice = value;
        }
    }

    public decimal CatchupPaymentPrice
    {
        get
        {
            return _catchupPaymentPrice;
        }
        set
        {
            _catchupPaymentPrice = value;
        }
    }

    public int CatchupPaymentDayGap
    {
        get
        {
            return _catchupPaymentDayGap;
        }
        set
        {
            _catchupPaymentDayGap = value;
        }
    }

    public DateTime CatchupPaymentGapStartDate
    {
        get
        {
            return _catchupPaymentGapStartDate;
        }
        set
        {
            _catchupPaymentGapStartDate = value;
        }
    }

    public DateTime CatchupPaymentGapEndDate
    {
        get
        {
            return _catchupPaymentGapEndDate;
        }
        set
        {
            _catchupPaymentGapEndDate = value;
        }
    }

    public DateTime? DatePaidTo
    {
        get
        {
            return _datePaidTo;
        }
        set
        {
            _datePaidTo = value;
        }
    }

    public bool HasDirectDebitSetup
    {
        get
        {
            return _hasDirectDebitSetup;
        }
        set
        {
            _hasDirectDebitSetup = value;
        }
    }

    public bool IsFromOneOffScreen
    {
        get
        {
            return _isFromOneOffScreen;
        }
        set
        {
            _isFromOneOffScreen = value;
        }
    }

    public DateTime PayToBeCoveredUntil
    {
        get
        {
            return _payToBeCoveredUntil;
        }
        set
        {
            _payToBeCoveredUntil = value;
        }
    }

    public decimal PayToBeCoveredUntilPrice
    {
        get
        {
            return _payToBeCoveredUntilPrice;
        }
        set
        {
            _payToBeCoveredUntilPrice = value;
        }
    }

    /// <summary>
    /// Compares every property after the null and same-reference shortcuts; the order of the checks
    /// does not change the result, only how soon a mismatch ends the chain.
    /// </summary>
    public bool Equals(PaymentDetails4 other)
    {
        if ((object)other == null)
        {
            return false;
        }
        if ((object)this == other)
        {
            return true;
        }
        // Strings use ordinal ==, so null and an empty string differ and case matters; nullable
        // members go through Nullable.Equals, where two nulls match and null never matches a
        // value.
        return PaymentMethod == other.PaymentMethod
            && AccountName == other.AccountName
            && AccountNumber == other.AccountNumber
            && AccountBsb == other.AccountBsb
            && AccountBankDetails == other.AccountBankDetails
            && CardholderName == other.CardholderName
            && CardNumberMasked == other.CardNumberMasked
            && Nullable.Equals(CardType, other.CardType)
            && ValidatedCardToken == other.ValidatedCardToken
            && CardExpiryDate == other.CardExpiryDate
            && Nullable.Equals(PaymentCardId, other.PaymentCardId)
            && Nullable.Equals(NextDirectDebitPaymentDate, other.NextDirectDebitPaymentDate)
            && Nullable.Equals(PaymentFrequency, other.PaymentFrequency)
            && PaymentFrequencyPrice == other.PaymentFrequencyPrice
            && CatchupPaymentPrice == other.CatchupPaymentPrice
            && CatchupPaymentDayGap == other.CatchupPaymentDayGap
            && CatchupPaymentGapStartDate.Equals(other.CatchupPaymentGapStartDate)
            && CatchupPaymentGapEndDate.Equals(other.CatchupPaymentGapEndDate)
            && Nullable.Equals(DatePaidTo, other.DatePaidTo)
            && IsFromOneOffScreen == other.IsFromOneOffScreen
            && HasDirectDebitSetup == other.HasDirectDebitSetup
            && PayToBeCoveredUntil == other.PayToBeCoveredUntil
            && PayToBeCoveredUntilPrice == other.PayToBeCoveredUntilPrice;
    }

    /// <summary>
    /// Rejects null and any object whose runtime type is not exactly PaymentDetails4 before handing
    /// over to the typed Equals; since the class is sealed, this behaves like a type check.
    /// </summary>
    public override bool Equals(object? obj)
    {
        if (obj == null)
        {
            return false;
        }
        if ((object)this == obj)
        {
            return true;
        }
        if (obj.GetType() != GetType())
        {
            return false;
        }
        return Equals((PaymentDetails4)obj);
    }

    /// <summary>
    /// Feeds the same 23 properties Equals compares into a HashCode accumulator, so equal objects
    /// hash alike; changing any property while the object is a key in a HashSet or Dictionary moves
    /// its hash and the entry can no longer be found.
    /// </summary>
    public override int GetHashCode()
    {
        HashCode hashCode = default(HashCode);
        // PaymentMethod goes in as its int value; the other members are added as they are, nulls
        // included.
        hashCode.Add((int)PaymentMethod);
        hashCode.Add(AccountName);
        hashCode.Add(AccountNumber);
        hashCode.Add(AccountBsb);
        hashCode.Add(AccountBankDetails);
        hashCode.Add(CardholderName);
        hashCode.Add(CardNumberMasked);
        hashCode.Add(CardType);
        hashCode.Add(CardExpiryDate);
        hashCode.Add(ValidatedCardToken);
        hashCode.Add(PaymentCardId);
        hashCode.Add(NextDirectDebitPaymentDate);
        hashCode.Add(PaymentFrequency);
        hashCode.Add(PaymentFrequencyPrice);
        hashCode.Add(CatchupPaymentPrice);
        hashCode.Add(CatchupPaymentDayGap);
        hashCode.Add(CatchupPaymentGapStartDate);
        hashCode.Add(CatchupPaymentGapEndDate);
        hashCode.Add(DatePaidTo);
        hashCode.Add(HasDirectDebitSetup);
        hashCode.Add(IsFromOneOffScreen);
        hashCode.Add(PayToBeCoveredUntil);
        hashCode.Add(PayToBeCoveredUntilPrice);
        // The order of the Add calls shapes the result, so reordering them changes every hash
        // value, though equal objects still hash alike.
        return hashCode.ToHashCode();
    }
}
