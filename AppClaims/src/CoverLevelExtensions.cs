/*
 * Turns membership and extras-record cover data into display labels and numeric ranks. The public
 * extension methods return an empty string or 0 for a null input. For MembershipDetails they then
 * hand off to private helpers chosen by the shortVersion flag, while ExtraPaidBackRecord values
 * are mapped in place. Label text comes from AppResources, and ranks put Top highest. A missing
 * CoverLevel or ProductTier falls back to the lowest label or rank instead of failing, and a
 * separate check tests whether a ProductOption carries a PDF link.
 */
using System.Diagnostics.CodeAnalysis;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
using Bravavel.Mobile.MyBravavel.Core.Resources;

namespace App.Claims
{
    /// <summary>
    /// Defines the <see cref="CoverLevelExtensions" />.
    /// </summary>
    internal static partial class CoverLevelExtensions
    {
        /// <summary>
        /// The GetCoverLabel.
        /// </summary>
        /// <param name="cover">The cover<see cref="MembershipDetails"/>.</param>
        /// <param name="shortVersion">The shortVersion<see cref="bool"/>.</param>
        /// <returns>The <see cref="string"/>.</returns>
        public static string GetCoverLabel(this MembershipDetails cover, bool shortVersion)
        {
            // A null record yields an empty label, because the private helpers read cover without
            // checking it for null.
            if (cover is null)
            {
                return string.Empty;
            }

            // True routes to the CoverLevel-based helper (Top, Medium, Low, Basic) and false to
            // the ProductTier-based helper (Gold, Silver and their Plus variants); for example,
            // true with CoverLevel.Medium gives CoverLevelMedium.
            return shortVersion ? GetCoverLevelLong(cover) : GetCoverLevelShort(cover);
        }

        /// <summary>
        /// The GetCoverLevelLabel.
        /// </summary>
        /// <param name="cover">The cover<see cref="ExtraPaidBackRecord"/>.</param>
        /// <returns>The <see cref="string"/>.</returns>
        public static string GetCoverLevelLabel(this ExtraPaidBackRecord cover)
        {
            if (cover is null)
            {
                return string.Empty;
            }

            // A record with no cover level is labelled Low, the same text the default branch gives
            // for any level other than Top or Medium.
            if (!cover.CoverLevel.HasValue)
            {
                return AppResources.CoverLevelLow;
            }

            var coverLevel = cover.CoverLevel.GetValueOrDefault();

            // Only Top and Medium get their own text; Budget, Basic, Public and every other value
            // read as Low.
            switch (coverLevel)
            {
                case CoverLevel.Top:
                    return AppResources.CoverLevelTop;

                case CoverLevel.Medium:
                    return AppResources.CoverLevelMedium;

                default:
                    return AppResources.CoverLevelLow;
            }
        }

        /// <summary>
        /// The GetCoverRank.
        /// </summary>
        /// <param name="cover">The cover<see cref="MembershipDetails"/>.</param>
        /// <param name="shortVersion">The shortVersion<see cref="bool"/>.</param>
        /// <returns>The <see cref="int"/>.</returns>
        public static int GetCoverRank(this MembershipDetails cover, bool shortVersion)
        {
            // Null gives rank 0, below the minimum of 1 that either helper returns, so a missing
            // membership ranks beneath any real one.
            if (cover is null)
            {
                return 0;
            }

            // The two scales differ: the true branch ranks Top 3, Medium 2 and everything else 1,
            // while the false branch spreads over 1 to 4, so ranks only compare when both sides
            // use the same flag.
            return shortVersion ? GetCoverLevelIntLong(cover) : GetCoverLevelIntShort(cover);
        }

        /// <summary>
        /// The GetCoverRank.
        /// </summary>
        /// <param name="cover">The cover<see cref="ExtraPaidBackRecord"/>.</param>
        /// <returns>The <see cref="int"/>.</returns>
        public static int GetCoverRank(this ExtraPaidBackRecord cover)
        {
            if (cover is null)
            {
                return 0;
            }

            // Unlike the label method, which shows Low in this case, a missing level ranks 0, the
            // same as a null record.
            if (!cover.CoverLevel.HasValue)
            {
                return 0;
            }

            var coverLevel = cover.CoverLevel.GetValueOrDefault();

            // Only the four listed low levels rank 1; any CoverLevel value not named here falls to
            // 0, whereas the MembershipDetails helpers give 1 for unnamed values.
            return coverLevel switch
            {
                CoverLevel.Top => 3,
                CoverLevel.Medium => 2,
                CoverLevel.Budget or CoverLevel.Low or CoverLevel.Basic or CoverLevel.Public => 1,
                _ => 0,
            };
        }

        /// <summary>
        /// Check whether the product option has a valid pdf link or not.
        /// </summary>
        /// <param name="coverCertificate">Product option object.</param>
        /// <returns>Bool true if valid or false in-valid.</returns>
        public static bool IsItAValidCoverCertificate(this ProductOption coverCertificate) => coverCertificate is not null && !string.IsNullOrEmpty(coverCertificate.UrlToPdf);

        /// <summary>
        /// The GetCoverLevelIntLong.
        /// </summary>
        /// <param name="cover">The cover<see cref="MembershipDetails"/>.</param>
        /// <returns>The <see cref="int"/>.</returns>
        private static int GetCoverLevelIntLong(this MembershipDetails cover)
        {
            // A missing level ranks 1, equal to the lowest real level, so a member without a level
            // cannot be told apart from a Low one.
            if (!cover.CoverLevel.HasValue)
            {
                return 1;
            }

            var coverLevel = cover.CoverLevel.GetValueOrDefault();

            return coverLevel switch
            {
                CoverLevel.Top => 3,
                CoverLevel.Medium => 2,
                _ => 1,
            };
        }

        /// <summary>
        /// The GetCoverLevelIntShort.
        /// </summary>
        /// <param name="cover">The cover<see cref="MembershipDetails"/>.</param>
        /// <returns>The <see cref="int"/>.</returns>
        private static int GetCoverLevelIntShort(this MembershipDetails cover)
        {
            if (!cover.CoverLevel.HasValue)
            {
                return 1;
            }

            var coverLevel = cover.CoverLevel.GetValueOrDefault();

            // Low ranks 2 and Public ranks 1; Public shares 1 with the default arm and the
            // missing-level case, so Budget, Basic and an absent level all tie with Public.
            return coverLevel switch
            {
                CoverLevel.Top => 4,
                CoverLevel.Medium => 3,
                CoverLevel.Low => 2,
                CoverLevel.Public => 1,
                _ => 1,
            };
        }

        /// <summary>
        /// The GetCoverLevelLong.
        /// </summary>
        /// <param name="cover">The cover<see cref="MembershipDetails"/>.</param>
        /// <returns>The <see cref="string"/>.</returns>
        [SuppressMessage("Style", "IDE0072:Add missing cases", Justification = "Xmarin Android visual studio compiler unable to process empty case")]
        [SuppressMessage("Style", "IDE0066:Convert switch statement to expression", Justification = "Backward compatibility with Xamarin Forms")]
        private static string GetCoverLevelLong(MembershipDetails cover)
        {
            // A missing level shows the Basic text, the same as the default arm gives for Budget,
            // Public or any other unnamed level.
            if (!cover.CoverLevel.HasValue)
            {
                return AppResources.CoverLevelBasic;
            }

            var coverLevel = cover.CoverLevel.GetValueOrDefault();

            return coverLevel switch
            {
                CoverLevel.Top => AppResources.CoverLevelTop,
                CoverLevel.Medium => AppResources.CoverLevelMedium,
                CoverLevel.Low => AppResources.CoverLevelLow,
                _ => AppResources.CoverLevelBasic,
            };
        }

        /// <summary>
        /// The GetCoverLevelShort.
        /// </summary>
        /// <param name="cover">The cover<see cref="MembershipDetails"/>.</param>
        /// <returns>The <see cref="string"/>.</returns>
        private static string GetCoverLevelShort(MembershipDetails cover)
        {
            // This helper ignores CoverLevel entirely and labels by ProductTier, so a member with
            // a Top cover level but no tier still shows Basic.
            if (!cover.ProductTier.HasValue)
            {
                return AppResources.CoverLevelBasic;
            }

            var productTier = cover.ProductTier.GetValueOrDefault();

            // Each Plus variant has its own resource; any tier not listed, including plain Basic,
            // falls through to the Basic text.
            switch (productTier)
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
                    return AppResources.CoverLevelBasic;
            }
        }
    }
}
