namespace App.Claims
{
    /// <summary>
    /// List style.
    /// </summary>
    public enum ListStyle
    {
        /// <summary>
        /// First is 0 and therefore default(ListStyle), which an unset field or property holds.
        /// </summary>
        First,
        Second,
        Third,
        Fourth,
        Default = First,
        OneTime = Second,
        OneWay = Third,
        TwoWay = Fourth,
        SourceToTarget = Third,
    }

    /// <summary>
    /// Sort order.
    /// </summary>
    public enum SortOrder
    {
        First,
        Second,
    }

    /// <summary>
    /// View state.
    /// </summary>
    public enum ViewState2
    {
        First,
        Second,
        Third,
        Fourth,
        Fifth,
    }

    /// <summary>
    /// Claim category.
    /// </summary>
    public enum ClaimCategory
    {
        /// <summary>
        /// Seven members take values 0 to 6; add new ones only at the end to keep the existing
        /// values.
        /// </summary>
        First,
        Second,
        Third,
        Fourth,
        Fifth,
        Sixth,
        Seventh,
    }

    /// <summary>
    /// Yes or no choice.
    /// </summary>
    public enum YesNoChoice
    {
        First,
        Second,
    }

    /// <summary>
    /// Contact method.
    /// </summary>
    public enum ContactMethod2
    {
        First,
        Second,
        Third,
    }

    /// <summary>
    /// Reason code.
    /// </summary>
    public enum ReasonCode
    {
        First,
        Second,
        Third,
    }

    /// <summary>
    /// Step kind.
    /// </summary>
    public enum StepKind
    {
        /// <summary>
        /// Values run 0 to 13 in declaration order, with no explicit numbers. Inserting or
        /// reordering members shifts every later value, so any stored or compared integer would
        /// then mean a different step.
        /// </summary>
        First,
        Second,
        Third,
        Fourth,
        Fifth,
        Sixth,
        Seventh,
        Eighth,
        Ninth,
        Tenth,
        Eleventh,
        Twelfth,
        Thirteenth,
        Fourteenth,
    }

    /// <summary>
    /// Priority.
    /// </summary>
    public enum Priority
    {
        First,
        Second,
        Third,
        Lowest = First,
        Low = Second,
        Normal = Third,
        High,
        Highest,
    }

    /// <summary>
    /// Frequency.
    /// </summary>
    public enum Frequency
    {
        First,
        Second,
        Third,
    }

    /// <summary>
    /// Toggle.
    /// </summary>
    public enum Toggle
    {
        First,
        Second,
    }

    /// <summary>
    /// Severity.
    /// </summary>
    public enum Severity
    {
        First,
        Second,
        Third,
    }

    /// <summary>
    /// Accident kind.
    /// </summary>
    public enum AccidentKind
    {
        First,
        Second,
        Third,
        Fourth,
        Fifth,
        Sixth,
        Seventh,
    }

    /// <summary>
    /// Direction.
    /// </summary>
    public enum Direction2
    {
        First,
        Second,
        Third,
        Fourth,
    }

    /// <summary>
    /// Tier.
    /// </summary>
    public enum Tier
    {
        First,
        Second,
        Third,
    }

    /// <summary>
    /// Referral kind.
    /// </summary>
    public enum ReferralKind
    {
        First,
        Second,
        Third,
        Fourth,
        Fifth,
        Sixth,
    }

    /// <summary>
    /// Gender choice.
    /// </summary>
    public enum GenderChoice
    {
        First,
        Second,
        Third,
    }

    /// <summary>
    /// Outcome.
    /// </summary>
    public enum Outcome
    {
        /// <summary>
        /// First is 0 and is what default(Outcome) gives.
        /// </summary>
        First,
        Second,
        Third,
    }

    /// <summary>
    /// Payment choice.
    /// </summary>
    public enum PaymentChoice
    {
        First,
        Second,
        Third,
    }

    /// <summary>
    /// Pharmacy search scope.
    /// </summary>
    public enum PharmacySearchScope
    {
        First,
        Second,
        Third,
    }

    /// <summary>
    /// Network state.
    /// </summary>
    public enum NetworkState
    {
        /// <summary>
        /// Only 0 and 1 are named; any other cast value matches neither member.
        /// </summary>
        First,
        Second,
        Collapsed = First,
        Expanded = Second,
    }

    /// <summary>
    /// Login state.
    /// </summary>
    internal enum LoginState
    {
        /// <summary>
        /// First is 0, so a LoginState that was never assigned reads as First.
        /// </summary>
        First,
        Second,
        Third,
        Fourth,
    }

    /// <summary>
    /// Permission status.
    /// </summary>
    public enum PermissionStatus2
    {
        /// <summary>
        /// Values 0 to 4 follow declaration order. Casting an integer outside that range still
        /// compiles and yields an unnamed value.
        /// </summary>
        First,
        Second,
        Third,
        Fourth,
        Fifth,
    }
}
