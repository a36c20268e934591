/*
 * Pairs a nullable session id with a LookupOutcome, both set once in the constructor.
 */
using System;

namespace App.Claims
{
    public sealed class LookupResult
    {
        public Guid? PolicyId { get; private set; }
        public LookupOutcome Status { get; private set; }

        public LookupResult(Guid? sessionId, LookupOutcome status)
        {
            PolicyId = sessionId;
            Status = status;
        }
    }
}
