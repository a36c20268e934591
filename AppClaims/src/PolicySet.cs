namespace App.Claims
{
    using System.Linq;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.User;

    /// <summary>
    /// Stores result of evaluating the requirement of a feature.
    /// </summary>
    /// <remarks>
    /// A feature may be available under several plans/policies.
    /// </remarks>
    public sealed partial class PolicySet
    {
        private readonly MembershipRecord[] policies;
        private readonly AccessVerificationStatus? verificationStatus;

        /// <summary>
        /// Leaves the verification status unset, so HasVerificationStatus is false.
        /// </summary>
        public PolicySet(MembershipRecord[] policies)
            : this(policies, null)
        {
        }

        public PolicySet(MembershipRecord[] policies, AccessVerificationStatus? verificationStatus)
        {
            this.policies = policies;
            this.verificationStatus = verificationStatus;
        }

        /// <summary>
        /// Array to store possible suggestions for unlocking feature.
        /// </summary>
        public MembershipRecord[] Policies => this.policies;

        /// <summary>
        /// First possible policy that user can upgrade to unlock feature.
        /// </summary>
        public MembershipRecord FirstPolicy => this.Policies?.FirstOrDefault();

        /// <summary>
        /// Gets verification status of the access.
        /// </summary>
        public AccessVerificationStatus? VerificationStatus => this.verificationStatus;

        /// <summary>
        /// Gets a value indicating whether information was found about the access being verified.
        /// </summary>
        public bool HasVerificationStatus => this.VerificationStatus.HasValue;

        /// <summary>
        /// Is any of the unlocking plan/policy Active.
        /// </summary>
        public bool HasActivePolicy => this.Policies?.Any(policy => policy.Status == PolicyStatus.Active || policy.Status == PolicyStatus.Pending) == true;
    }
}
