namespace App.Claims;

using System;
using Newtonsoft.Json;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;

/// <summary>
/// Organisation Details Class.
/// </summary>
public sealed class OrganisationDetails : IEquatable<OrganisationDetails?>
{
    /// <summary>
    /// Gets or sets Policy Id.
    /// </summary>
    [JsonProperty("id")]
    public long? Id { get; set; }

    /// <summary>
    /// Gets or sets Policy Name.
    /// </summary>
    [JsonProperty("name")]
    public string? Name { get; set; }

    /// <summary>
    /// Gets or sets Payment Type.
    /// </summary>
    [JsonProperty("paymentType")]
    [JsonConverter(typeof(NullableEnumConverter))]
    public PaymentType? PaymentType { get; set; }

    /// <summary>
    /// Gets or sets Payment Frequency.
    /// </summary>
    [JsonProperty("paymentFrequency")]
    public string? PaymentFrequency { get; set; }

    /// <summary>
    /// Gets or sets Organisation Sub Type.
    /// </summary>
    [JsonProperty("organisationSubType")]
    public string? OrganisationSubType { get; set; }

    /// <summary>
    /// Gets or sets Organisation Type.
    /// </summary>
    [JsonProperty("organisationType")]
    public string? OrganisationType { get; set; }

    /// <summary>
    /// Gets or sets Discount Percentage.
    /// </summary>
    [JsonProperty("discountPercentage")]
    public long? DiscountPercentage { get; set; }

    /// <summary>
    /// Gets or sets Contract Effective Date.
    /// </summary>
    [JsonProperty("contractEffectiveDate")]
    public DateTime? ContractEffectiveDate { get; set; }

    /// <summary>
    /// Gets or sets Organisation Last Payment Date.
    /// </summary>
    [JsonProperty("organisationLastPaymentDate")]
    public DateTime? OrganisationLastPaymentDate { get; set; }

    /// <summary>
    /// Gets or sets Address Line 1 of the Business.
    /// </summary>
    [JsonProperty("addressLine1")]
    public string? AddressLine1 { get; set; }

    /// <summary>
    /// Gets or sets Address Line 2 of the Business.
    /// </summary>
    [JsonProperty("addressLine2")]
    public string? AddressLine2 { get; set; }

    /// <summary>
    /// Gets or sets Address Line 3 of the Business.
    /// </summary>
    [JsonProperty("addressLine3")]
    public string? AddressLine3 { get; set; }

    /// <summary>
    /// Gets or sets Address Line 4 of the Business.
    /// </summary>
    [JsonProperty("addressLine4")]
    public string? AddressLine4 { get; set; }

    /// <inheritdoc/>
    public bool Equals(OrganisationDetails? other)
    {
        if (other == null)
            return false;
        if (ReferenceEquals(this, other))
            return true;

        // Identity is PaymentType plus Id only. Two records with the same id and payment type
        // compare equal even if their name, dates, discount or address lines differ. Two null Ids
        // count as equal here.
        return this.PaymentType == other.PaymentType &&
               this.Id == other.Id;
    }

    /// <inheritdoc/>
    public override bool Equals(object? obj)
    {
        // An exact runtime type match is required before the typed comparison runs. Null and other
        // types return false.
        if (obj == null || obj.GetType() != this.GetType())
            return false;
        if (ReferenceEquals(this, obj))
            return true;

        return this.Equals((OrganisationDetails)obj);
    }

    /// <inheritdoc/>
    public override int GetHashCode()
    {
        // Uses the same two fields as Equals so that equal records hash alike. If a field is added
        // to or removed from Equals, update this too.
        return HashCode.Combine(this.PaymentType, this.Id);
    }
}
