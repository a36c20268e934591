/*
 * Pairs an optional session id with a lookup result. Both are fixed by the constructor, since the
 * setters are private, and the class carries no JSON attributes.
 */
using System;

namespace App.Claims
{
    internal sealed class SessionInfo
    {
        private Guid? sessionId;
        private LookupResult sessionResult;

        public Guid? SessionId
        {
            get
            {
                return this.sessionId;
            }
            private set
            {
                this.sessionId = value;
            }
        }

        public LookupResult SessionResult
        {
            get
            {
                return this.sessionResult;
            }
            private set
            {
                this.sessionResult = value;
            }
        }

        /// <summary>
        /// Stores both arguments as given, so a null session id is accepted.
        /// </summary>
        public SessionInfo(Guid? sessionId, LookupResult sessionResult)
        {
            this.SessionId = sessionId;
            this.SessionResult = sessionResult;
        }
    }
}
