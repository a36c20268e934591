/*
 * Adds four claim-screen title strings to the partial AppResources class; each getter asks
 * ResourceManager for the key matching its own name, in resourceCulture.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Resources {
    internal sealed partial class AppResources {
        internal static string ClaimsClosedTitle {
            get {
                // Returns null if the key is absent from every culture the lookup falls back
                // through.
                return ResourceManager.GetString("ClaimsClosedTitle", resourceCulture);
            }
        }

        internal static string ClaimsRequestForReceiptsTitle {
            get {
                return ResourceManager.GetString("ClaimsRequestForReceiptsTitle", resourceCulture);
            }
        }

        internal static string ClaimsUnderReviewTitle {
            get {
                return ResourceManager.GetString("ClaimsUnderReviewTitle", resourceCulture);
            }
        }

        internal static string TrackClaimTitle {
            get {
                return ResourceManager.GetString("TrackClaimTitle", resourceCulture);
            }
        }
    }
}
