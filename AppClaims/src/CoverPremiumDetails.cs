namespace App.Claims;

using System;
using Newtonsoft.Json;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;

/// <summary>
/// Cover premium details class.
/// </summary>
public sealed class CoverPremiumDetails : IEquatable<CoverPremiumDetails?>
{
    /// <summary>
    /// Gets or sets CurrentCoverEffectiveDate.
    /// </summary>
    [JsonProperty("currrentCoverEffectiveDate")]
    public DateTime CurrentCoverEffectiveDate { get; set; }

    /// <summary>
    /// Gets or sets CoveredUntilDate.
    /// </summary>
    [JsonProperty("coveredUntilDate")]
    public DateTime CoveredUntilDate { get; set; }

    /// <summary>
    /// Gets or sets LastPaymentReceivedDate.
    /// </summary>
    [JsonProperty("lastPaymentReceivedDate")]
    public DateTime LastPaymentReceivedDate { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether IsRenewal.
    /// </summary>
    [JsonProperty("isRenewal")]
    public bool IsRenewal { get; set; }

    /// <summary>
    /// Gets or sets PaymentFrequency.
    /// </summary>
    [JsonProperty("paymentFrequency")]
    [JsonConverter(typeof(NullableEnumConverter))]
    public PremiumPaymentFrequency? PaymentFrequency { get; set; }

    /// <summary>
    /// Gets or sets certified entry age of contributor.
    /// </summary>
    [JsonProperty("certifiedEntryAgeOfContributor")]
    public string? CertifiedEntryAgeOfContributor { get; set; }

    /// <summary>
    /// Gets or sets certified entry age of partner.
    /// </summary>
    [JsonProperty("certifiedEntryAgeofPartner")]
    public string? CertifiedEntryAgeOfPartner { get; set; }

    /// <summary>
    /// Gets or sets premium.
    /// </summary>
    [JsonProperty("premium")]
    public decimal? Premium { get; set; }

    /// <inheritdoc/>
    public bool Equals(CoverPremiumDetails? other)
    {
        // Equality and hashing use only CoveredUntilDate, LastPaymentReceivedDate,
        // PaymentFrequency and Premium. The effective date, renewal flag and entry ages are
        // ignored, so two objects that differ only in those compare equal.
        if (other == null)
            return false;
        if (ReferenceEquals(this, other))
            return true;

        return this.CoveredUntilDate.Equals(other.CoveredUntilDate) &&
               this.LastPaymentReceivedDate.Equals(other.LastPaymentReceivedDate) &&
               this.PaymentFrequency == other.PaymentFrequency &&
               this.Premium == other.Premium;
    }

    /// <inheritdoc/>
    public override bool Equals(object? obj)
    {
        // Only an object of exactly this runtime type can be equal. Null and any other type give
        // false.
        if (obj == null || obj.GetType() != this.GetType())
            return false;
        if (ReferenceEquals(this, obj))
            return true;

        return this.Equals((CoverPremiumDetails)obj);
    }

    /// <inheritdoc/>
    public override int GetHashCode()
    {
        // Hashes the same four fields that Equals compares, so equal objects get equal hashes.
        // Change both together.
        return HashCode.Combine(this.CoveredUntilDate, this.LastPaymentReceivedDate, this.PaymentFrequency, this.Premium);
    }
}
