/*
 * Message-bus notice carrying a refresh flag and, optionally, changed Membership2 data.
 */
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;

namespace App.Claims
{
    public sealed class RefreshRequestedMessage : ISharedMessage
    {
        public RefreshRequestedMessage(object sender, bool shouldRefresh, Membership2 changedMembershipData)
        {
            this.Sender = sender;
            this.ShouldRefresh = shouldRefresh;
            this.ChangedMembershipData = changedMembershipData;
        }

        public object Sender { get; }

        public bool ShouldRefresh { get; }

        public Membership2 ChangedMembershipData { get; }

        /// <summary>
        /// All six boolean properties from here down return ShouldRefresh, so receivers get the
        /// refresh flag whichever name they read.
        /// </summary>
        public bool IsRefreshRequired => this.ShouldRefresh;

        public bool RefreshRequired => this.ShouldRefresh;

        public bool IsMember => this.ShouldRefresh;

        public bool IsConnected => this.ShouldRefresh;

        public bool Success => this.ShouldRefresh;

        public bool LoggedIn => this.ShouldRefresh;
    }
}
