/*
 * Holds a session id and the time it was last validated, both nullable. The one-argument
 * constructor stamps DateTime.UtcNow, so an entry built from just an id counts as validated at
 * creation. Both constructors set both values, though the setters still accept null.
 */
using System;

namespace App.Claims
{
    internal sealed class CacheEntry
    {
        private Guid? _sessionId;
        private DateTime? _sessionValidatedTimestamp;

        public CacheEntry(Guid sessionId)
            : this(sessionId, DateTime.UtcNow)
        {
        }

        public CacheEntry(Guid sessionId, DateTime sessionValidatedTimestamp)
        {
            PolicyId = sessionId;
            LastSynced = sessionValidatedTimestamp;
        }

        public Guid? PolicyId
        {
            get
            {
                return _sessionId;
            }

            set
            {
                _sessionId = value;
            }
        }

        public DateTime? LastSynced
        {
            get
            {
                return _sessionValidatedTimestamp;
            }

            set
            {
                _sessionValidatedTimestamp = value;
            }
        }
    }
}
