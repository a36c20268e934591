/*
 * Adds the Immutable flag on API level 31 (S) and later, and returns the flags unchanged on
 * earlier versions.
 */
using Android.App;
using Android.OS;

namespace App.Claims
{
    public static partial class PendingIntentExtensions
    {
        public static PendingIntentFlags WithImmutableFlagIfNeeded(this PendingIntentFlags pendingIntentFlags)
        {
            return Build.VERSION.SdkInt >= BuildVersionCodes.S
                ? pendingIntentFlags | PendingIntentFlags.Immutable
                : pendingIntentFlags;
        }
    }
}
