/*
 * Turns a ServiceMessage2 benefit limit into localized display text by picking an AppResources
 * string from four facts: the unit type, whether the limit is lifetime, the limit type (Person or
 * Membership) and the inner limit type. GetLimitDescription branches on lifetime versus yearly
 * first and then on limit type, while GetServiceLimitLabel branches on limit type first and then
 * on lifetime and inner type. Both public methods return an empty string for a null message and
 * let a Service unit type override every other field. The private helpers are reached only after
 * that null check and read the message directly.
 */
using Bravavel.Mobile.MyBravavel.Core.Networking.Models;
using Bravavel.Mobile.MyBravavel.Core.Utility.Extensions;

#nullable disable

namespace App.Claims
{
    internal static class ClaimExtensions
    {
        /// <summary>
        /// Gives a description for a message. For example, a yearly Membership limit with a
        /// Combined inner type goes to GetYearlyLimitDescription and returns EnECombinedMembership,
        /// while the same limit marked lifetime returns EnECombinedMembershipLifetime.
        /// </summary>
        public static string GetLimitDescription(this ServiceMessage2 message)
        {
            if (message == null)
                return string.Empty;

            // Checked before the lifetime flag, so a Service unit returns EnEService even when
            // IsLifetimeLimit is true or LimitType is missing.
            if (message.UnitType == Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.UnitType.Service)
            {
                return global::Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.EnEService;
            }

            if (message.IsLifetimeLimit)
            {
                return message.GetLifetimeLimitDescription();
            }
            else
            {
                return message.GetYearlyLimitDescription();
            }
        }

        /// <summary>
        /// Gives a label for a message. A null message, or a LimitType that is null or neither
        /// Person nor Membership, matches no case and falls through to the empty string. Person
        /// limits go to GetMedicalLimitLabel and Membership limits go to GetMembershipLimitLabel.
        /// </summary>
        public static string GetServiceLimitLabel(this ServiceMessage2 message)
        {
            if (message != null)
            {
                if (message.UnitType == Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.UnitType.Service)
                {
                    return global::Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.EnEService;
                }

                switch (message.LimitType)
                {
                    case Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.ServiceLimitType.Person:
                        return message.GetMedicalLimitLabel();
                    case Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.ServiceLimitType.Membership:
                        return message.GetMembershipLimitLabel();
                }
            }

            return string.Empty;
        }

        #region Private Helper Methods

        /// <summary>
        /// Combined lifetime is tested before plain lifetime so the broader check does not hide it.
        /// For yearly limits, any inner type other than Combined, including null, gives
        /// EnEMembership. Example: IsLifetimeLimit false and InnerLimitType null returns
        /// EnEMembership.
        /// </summary>
        private static string GetMembershipLimitLabel(this ServiceMessage2 message)
        {
            if (message.InnerLimitType == Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.ServiceInnerLimitType.Combined)
            {
                if (message.IsLifetimeLimit)
                {
                    return global::Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.EnECombinedMembershipLifetime;
                }
            }

            if (message.IsLifetimeLimit)
            {
                return global::Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.EnEMembershipLifetime;
            }

            if (message.InnerLimitType != Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.ServiceInnerLimitType.Combined)
            {
                return global::Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.EnEMembership;
            }

            return global::Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.EnECombinedMembership;
        }

        /// <summary>
        /// Uses the same lifetime ordering as the membership label, but yearly limits split three
        /// ways: Sub gives EnESub, Combined gives CombinedYearly, and any other value gives
        /// EnEYearly.
        /// </summary>
        private static string GetMedicalLimitLabel(this ServiceMessage2 message)
        {
            string type = default;

            if (message.InnerLimitType == Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.ServiceInnerLimitType.Combined)
            {
                if (message.IsLifetimeLimit)
                {
                    return global::Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.EnECombinedLifetime;
                }
            }

            if (message.IsLifetimeLimit)
            {
                return global::Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.EnELifetime;
            }

            // A null inner type lands in the else branch and gets the same EnEYearly text as the
            // default case.
            if (message.InnerLimitType.HasValue)
            {
                switch (message.InnerLimitType.Value)
                {
                    case Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.ServiceInnerLimitType.Sub:
                        type = global::Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.EnESub;
                        break;
                    case Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.ServiceInnerLimitType.Combined:
                        type = global::Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.CombinedYearly;
                        break;
                    default:
                        type = global::Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.EnEYearly;
                        break;
                }
            }
            else
            {
                type = global::Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.EnEYearly;
            }

            return type;
        }

        /// <summary>
        /// Unlike GetMedicalLimitLabel, this does not single out a Sub inner type, so a Person
        /// limit gives EnEYearly for it. A null LimitType or any other limit type returns the empty
        /// string.
        /// </summary>
        private static string GetYearlyLimitDescription(this ServiceMessage2 message)
        {
            if (message.LimitType.HasValue)
            {
                switch (message.LimitType.Value)
                {
                    case Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.ServiceLimitType.Membership:
                        if (message.InnerLimitType == Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.ServiceInnerLimitType.Combined)
                        {
                            return global::Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.EnECombinedMembership;
                        }

                        return global::Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.EnEMembership;
                    case Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.ServiceLimitType.Person:
                        if (message.InnerLimitType == Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.ServiceInnerLimitType.Combined)
                        {
                            return global::Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.CombinedYearly;
                        }

                        return global::Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.EnEYearly;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Falls back to EnELifetime rather than an empty string, so a null LimitType, an unlisted
        /// limit type and a non-combined Person limit all share that text.
        /// </summary>
        private static string GetLifetimeLimitDescription(this ServiceMessage2 message)
        {
            if (message.LimitType.HasValue)
            {
                switch (message.LimitType.Value)
                {
                    case Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.ServiceLimitType.Membership:
                        if (message.InnerLimitType == Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.ServiceInnerLimitType.Combined)
                        {
                            return global::Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.EnECombinedMembershipLifetime;
                        }

                        return global::Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.EnEMembershipLifetime;
                    case Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.ServiceLimitType.Person:
                        if (message.InnerLimitType == Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.ServiceInnerLimitType.Combined)
                        {
                            return global::Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.EnECombinedLifetime;
                        }

                        // Leaves the switch so that a non-combined Person limit reaches the
                        // EnELifetime return below.
                        break;
                }
            }

            return global::Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.EnELifetime;
        }

        #endregion
    }
}
