namespace App.Claims;

/// <summary>
/// Identifies a navigation target by its route key and version.
/// </summary>
internal struct NavigationKey
{
    /// <summary>
    /// Gets or sets the route key.
    /// </summary>
    public string RouteKey { get; set; }

    /// <summary>
    /// Gets or sets the optional version.
    /// </summary>
    public long? Version { get; set; }

    /// <inheritdoc/>
    public override int GetHashCode()
    {
        // Equal keys have equal route keys and versions, so they always produce the same hash; a
        // null version contributes zero.
        return this.RouteKey.GetHashCode() + this.Version.GetHashCode();
    }

    /// <inheritdoc/>
    public override bool Equals(object obj)
    {
        if (obj is NavigationKey other)
        {
            // Route keys compare with ordinal string equality, and two null versions count as
            // equal.
            return other.RouteKey.Equals(this.RouteKey) && other.Version == this.Version;
        }

        return false;
    }
}
