/*
 * Carries the result of a membership lookup in one of three shapes, built by the factories: not
 * found, failed, or found with a membership and a flag telling whether it came from cache.
 */
namespace App.Claims;

internal sealed class LookupOutcome
{
    private bool found;
    private bool cached;
    private bool isFailed;
    private MembershipInfo destination;

    public bool Found
    {
        get => found;
        set => found = value;
    }

    public bool Cached
    {
        get => cached;
        set => cached = value;
    }

    public bool IsFailed
    {
        get => isFailed;
        // Private so only this class's factories can mark a failure, while the other properties
        // stay writable after creation.
        private set => isFailed = value;
    }

    public MembershipInfo Destination
    {
        get => destination;
        set => destination = value;
    }

    public static LookupOutcome NotFound() => new LookupOutcome
    {
        Found = false,
        Cached = false,
        Destination = null,
        IsFailed = false
    };

    public static LookupOutcome Failed() => new LookupOutcome
    {
        Found = false,
        Cached = false,
        Destination = null,
        IsFailed = true
    };

    /// <summary>
    /// IsFailed keeps its default of false here.
    /// </summary>
    public static LookupOutcome Success(bool isCached, MembershipInfo membership) => new LookupOutcome
    {
        Found = true,
        Cached = isCached,
        Destination = membership
    };
}
