/*
 * States a cache entry can be in, from Unknown through Removed.
 */
namespace App.Claims
{
    internal enum CacheEntryState
    {
        Unknown = 0,
        Valid = 1,
        Stale = 2,
        Expired = 3,
        Removed = 4,
    }
}
