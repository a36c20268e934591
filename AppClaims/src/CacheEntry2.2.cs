/*
 * Holds one cached value with its key, size and timestamps, and derives its age and idle time from
 * those timestamps.
 */
using System;

namespace App.Claims;

internal sealed class CacheEntry2<T>
{

    public T Value { get; set; }

    public string Key { get; set; }

    public System.DateTime Created { get; set; }

    public System.DateTime LastAccessed { get; set; }

    public long Size { get; set; }

    /// <summary>
    /// Both durations subtract from UtcNow, so Created and LastAccessed must hold UTC times.
    /// </summary>
    public System.TimeSpan Age => DateTime.UtcNow - Created;

    public System.TimeSpan IdleTime => DateTime.UtcNow - LastAccessed;
}
