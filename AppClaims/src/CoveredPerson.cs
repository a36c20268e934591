namespace App.Claims;

using System;
using Newtonsoft.Json;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;

/// <summary>
/// CoveredPerson class.
/// </summary>
public sealed partial class CoveredPerson : IEquatable<CoveredPerson?>
{
    /// <summary>
    /// Marker first name, matched ignoring case. When FirstName equals it, the display and greeting
    /// names use LastName alone.
    /// </summary>
    private const string FirstNameOnly = "Onlyname";

    /// <summary>
    /// Gets or sets PersonId.
    /// </summary>
    [JsonProperty(PropertyName = "personId")]
    public long? PersonId { get; set; }

    /// <summary>
    /// Gets or sets Date of Birth.
    /// </summary>
    [JsonProperty(PropertyName = "dateOfBirth")]
    public DateTime? DateOfBirth { get; set; }

    /// <summary>
    /// Gets or sets FirstName.
    /// </summary>
    [JsonProperty(PropertyName = "firstName")]
    public string? FirstName { get; set; }

    /// <summary>
    /// Gets or sets LastName.
    /// </summary>
    [JsonProperty(PropertyName = "lastName")]
    public string? LastName { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether LoggedIn.
    /// </summary>
    [JsonProperty(PropertyName = "loggedIn")]
    public bool? LoggedIn { get; set; }

    /// <summary>
    /// Gets or sets Suffix.
    /// </summary>
    [JsonProperty(PropertyName = "suffix")]
    public int? Suffix { get; set; }

    /// <summary>
    /// Gets or sets the relation between person and policy owner.
    /// </summary>
    [JsonProperty(PropertyName = "relation")]
    [JsonConverter(typeof(NullableEnumConverter))]
    public RelationType? Relation { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the CoveredPerson is an online authority for a cover.
    /// </summary>
    [JsonProperty(PropertyName = "onlineAuthority")]
    public bool? OnlineAuthority { get; set; }

    /// <summary>
    /// Gets or sets Age.
    /// </summary>
    [JsonProperty(PropertyName = "age")]
    public int Age { get; set; }

    /// <summary>
    /// Gets or sets Gender.
    /// </summary>
    [JsonProperty(PropertyName = "gender")]
    [JsonConverter(typeof(LenientStringEnumConverter))]
    public Gender? Gender { get; set; }

    /// <summary>
    /// Gets DisplayName.
    /// </summary>
    [JsonIgnore]
    public string? DisplayName => this.GetDisplayName();

    /// <summary>
    /// Gets GreetingName.
    /// </summary>
    [JsonIgnore]
    public string? GreetingName => this.GetGreetingName();

    /// <summary>
    /// Maps the person model to person details.
    /// </summary>
    /// <returns>person details.</returns>
    public PersonDetails ToPersonSummary()
    {
        // IsOver17 is true from Age 17 upward, so a 17-year-old counts. FullName takes the trimmed
        // display name, which is never null.
        return new PersonDetails
        {
            DateOfBirth = this.DateOfBirth,
            FullName = this.DisplayName,
            IsOver17 = this.Age >= 17,
            PersonId = this.PersonId,
            PersonSuffix = this.Suffix,
        };
    }

    /// <inheritdoc/>
    public bool Equals(CoveredPerson? other)
    {
        if (other == null)
            return false;
        if (ReferenceEquals(this, other))
            return true;

        // A null FirstName or LastName on this side makes the result false. Gender is not part of
        // equality.
        return this.FirstName?.Equals(other.FirstName) == true &&
               this.LastName?.Equals(other.LastName) == true &&
               this.PersonId == other.PersonId &&
               this.DateOfBirth == other.DateOfBirth &&
               this.LoggedIn == other.LoggedIn &&
               this.Suffix == other.Suffix &&
               this.Relation == other.Relation &&
               this.OnlineAuthority == other.OnlineAuthority &&
               this.Age == other.Age;
    }

    /// <inheritdoc/>
    public override bool Equals(object? obj)
    {
        if (obj == null || obj.GetType() != this.GetType())
            return false;
        if (ReferenceEquals(this, obj))
            return true;

        return this.Equals((CoveredPerson)obj);
    }

    /// <inheritdoc/>
    public override int GetHashCode()
    {
        // Adds the same nine fields that Equals compares, with Gender left out, so equal people
        // hash alike.
        var hash = default(HashCode);
        hash.Add(this.PersonId);
        hash.Add(this.DateOfBirth);
        hash.Add(this.FirstName);
        hash.Add(this.LastName);
        hash.Add(this.LoggedIn);
        hash.Add(this.Suffix);
        hash.Add(this.Relation);
        hash.Add(this.OnlineAuthority);
        hash.Add(this.Age);
        return hash.ToHashCode();
    }

    private string GetDisplayName()
    {
        var firstName = this.FirstName ?? string.Empty;
        // Example: "ONLYNAME" with "Smith" gives "Smith". "Ann" with a null last name gives "Ann "
        // trimmed to "Ann". A null first name gives " Smith" trimmed to "Smith".
        var displayName = firstName.Equals(FirstNameOnly, StringComparison.InvariantCultureIgnoreCase)
            ? this.LastName
            : $"{firstName} {this.LastName}";

        return displayName is null ? string.Empty : displayName.Trim();
    }

    private string? GetGreetingName()
    {
        // Falls back to LastName when FirstName is null. If the marker name matches and LastName
        // is null, the result is null.
        var firstName = this.FirstName ?? this.LastName ?? string.Empty;
        var greetingName = firstName.Equals(FirstNameOnly, StringComparison.InvariantCultureIgnoreCase)
            ? this.LastName
            : firstName;

        return greetingName;
    }
}
