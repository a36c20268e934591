/*
 * Holds an immutable access decision: a grant carries the membership with a Loaded status, while a
 * denial carries no membership and a status other than Loaded.
 */
namespace App.Claims
{
    internal sealed class AccessDecision
    {
        private readonly bool granted;
        private readonly MembershipInfo subject;
        private readonly LoadMode status;
        public static AccessDecision Grant(MembershipInfo membership)
        {
            return new AccessDecision(true, membership, LoadMode.Loaded);
        }

        public static AccessDecision Deny(LoadMode? mode)
        {
            // A denial must never report Loaded, so that mode becomes Failed; a null mode becomes
            // Unknown below.
            if (mode == LoadMode.Loaded)
            {
                mode = LoadMode.Failed;
            }
            return new AccessDecision(false, null, mode ?? LoadMode.Unknown);
        }

        private AccessDecision(bool granted, MembershipInfo subject, LoadMode status)
        {
            this.granted = granted;
            this.subject = subject;
            this.status = status;
        }

        public bool Granted => this.granted;
        public MembershipInfo Subject => this.subject;
        public LoadMode Status => this.status;
    }
}
