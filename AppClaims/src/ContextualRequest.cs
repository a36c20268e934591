/*
 * Message with a payload plus an optional claim header and an optional tracked request; both stay
 * null unless passed.
 */
namespace App.Claims
{
    internal sealed class ContextualRequest : PayloadHolder
    {
        public ContextualRequest(object? payload, ClaimHeader? primary = null, IRequestTracked? fallback = null)
            : base(payload)
        {
            Primary = primary;
            Fallback = fallback;
        }

        public ClaimHeader? Primary { get; }

        public IRequestTracked? Fallback { get; }
    }
}
