/*
 * Turns membership product tiers and extras policy cover levels into display labels and numeric
 * ranks for the claims screens. Each public method returns an empty string, zero or false for a
 * null argument and then dispatches to a private switch. The private helpers do no null check of
 * their own and rely on those guards. Onshore memberships are labelled by cover level but offshore
 * ones by product tier. Both rank by cover level, on different scales.
 */
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
using Bravavel.Mobile.MyBravavel.Core.Resources;

namespace App.Claims
{
    internal static partial class CoverLevelExtensions
    {
        public static string MembershipLabel(this ProductTierDetails productTierDetails, bool isOnShore)
        {
            if (productTierDetails == null)
            {
                return string.Empty;
            }

            // Offshore labels come from ProductTier rather than CoverLevel, so two offshore
            // memberships with the same cover level can show different labels.
            if (!isOnShore)
            {
                return productTierDetails.GetOffshoreCoverLevel();
            }

            return productTierDetails.GetOnshoreCoverLevel();
        }

        public static string CoverLevelLabel(this ExtraPaidBackDetails policyDetails)
        {
            if (policyDetails == null)
            {
                return string.Empty;
            }

            // A missing cover level shows the low label. So do Budget, Basic, Public and any other
            // value the switch below does not name.
            if (!policyDetails.CoverLevel.HasValue)
            {
                return AppResources.CoverLevelLow;
            }
            else
            {
                switch (policyDetails.CoverLevel.Value)
                {
                    case CoverLevel.Top:
                        return AppResources.CoverLevelTop;
                    case CoverLevel.Medium:
                        return AppResources.CoverLevelMedium;
                    default:
                        return AppResources.CoverLevelLow;
                }
            }
        }

        public static int MembershipRank(this ProductTierDetails productTierDetails, bool isOnShore)
        {
            if (productTierDetails == null)
            {
                return 0;
            }

            // The offshore scale runs 1 to 4 and the onshore scale 1 to 3, so the same cover level
            // ranks higher offshore: Low gives 2 offshore but 1 onshore. Ranks from the two scales
            // are therefore not comparable with each other.
            if (!isOnShore)
            {
                return productTierDetails.GetOffshoreCoverLevelContentDescription();
            }

            return productTierDetails.GetOnshoreCoverLevelContentDescription();
        }

        public static int CoverLevelRank(this ExtraPaidBackDetails policyDetails)
        {
            if (policyDetails == null)
            {
                return 0;
            }

            // A null cover level and any value not listed fall to 0, below every named level. The
            // label method shows the low label for a missing level, but the rank here is 0, not 1.
            switch (policyDetails.CoverLevel)
            {
                case CoverLevel.Top:
                    return 3;
                case CoverLevel.Medium:
                    return 2;
                case CoverLevel.Budget:
                case CoverLevel.Low:
                case CoverLevel.Basic:
                case CoverLevel.Public:
                    return 1;
                default:
                    return 0;
            }
        }

        public static bool HasPdfUrl(this ProductOption brochure)
        {
            if (brochure == null)
            {
                return false;
            }

            // An empty URL counts as no PDF, the same as a null one.
            return !string.IsNullOrEmpty(brochure.UrlToPdf);
        }

        private static int GetOnshoreCoverLevelContentDescription(this ProductTierDetails productTierDetails)
        {
            switch (productTierDetails.CoverLevel)
            {
                case CoverLevel.Top:
                    return 3;
                case CoverLevel.Medium:
                    return 2;
                default:
                    return 1;
            }
        }

        private static int GetOffshoreCoverLevelContentDescription(this ProductTierDetails productTierDetails)
        {
            switch (productTierDetails.CoverLevel)
            {
                case CoverLevel.Top:
                    return 4;
                case CoverLevel.Medium:
                    return 3;
                case CoverLevel.Low:
                    return 2;
                default:
                    return 1;
            }
        }

        private static string GetOnshoreCoverLevel(this ProductTierDetails productTierDetails)
        {
            switch (productTierDetails.CoverLevel)
            {
                case CoverLevel.Top:
                    return AppResources.CoverLevelTop;
                case CoverLevel.Medium:
                    return AppResources.CoverLevelMedium;
                case CoverLevel.Low:
                    return AppResources.CoverLevelLow;
                default:
                    // Any cover level other than Top, Medium or Low, such as Budget or Public, is
                    // labelled Basic onshore.
                    return AppResources.CoverLevelBasic;
            }
        }

        private static string GetOffshoreCoverLevel(this ProductTierDetails productTierDetails)
        {
            switch (productTierDetails.ProductTier)
            {
                case ProductTier.Gold:
                    return AppResources.CoverLevelGold;
                case ProductTier.Silver:
                    return AppResources.CoverLevelSilver;
                case ProductTier.SilverPlus:
                    return AppResources.CoverLevelSilverPlus;
                case ProductTier.Bronze:
                    return AppResources.CoverLevelBronze;
                case ProductTier.BronzePlus:
                    return AppResources.CoverLevelBronzePlus;
                case ProductTier.BasicPlus:
                    return AppResources.CoverLevelBasicPlus;
                default:
                    // Tiers not listed here fall back to the Basic label.
                    return AppResources.CoverLevelBasic;
            }
        }
    }
}
