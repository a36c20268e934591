namespace App.Claims;

using System;
using Newtonsoft.Json;

/// <summary>
/// Serial Record Class.
/// </summary>
public sealed class SerialRecord : IEquatable<SerialRecord?>
{
    /// <summary>
    /// Gets or sets Serial Number.
    /// </summary>
    [JsonProperty("serialNumber")]
    public string? Serial { get; set; }

    /// <summary>
    /// Gets or sets Policy snapshot last updated date.
    /// </summary>
    [JsonProperty("createdDate")]
    public DateTimeOffset? LastUpdated { get; set; }

    /// <inheritdoc/>
    public bool Equals(SerialRecord? other)
    {
        if (other == null)
            return false;

        if (ReferenceEquals(this, other))
            return true;

        // Serial is compared ordinally. LastUpdated is a DateTimeOffset, so it compares the
        // instant: the same moment written with different offsets counts as equal.
        return this.Serial == other.Serial && this.LastUpdated == other.LastUpdated;
    }

    /// <inheritdoc/>
    public override bool Equals(object? obj) =>
        ReferenceEquals(this, obj) || obj is SerialRecord other && this.Equals(other);

    /// <inheritdoc/>
    public override int GetHashCode() => HashCode.Combine(this.Serial, this.LastUpdated);
}
