namespace App.Claims;

using Android.App;
using Android.OS;

public static partial class PendingIntentExtensions
{
    /// <summary>
    /// Add ImmutableFlag for android 12 version
    /// </summary>
    /// <param name="flags">current flag</param>
    public static PendingIntentFlags WithImmutableFlag(this PendingIntentFlags flags)
    {
        // PendingIntentFlags.Immutable is added only from API 31 (S) onward; older versions get
        // the flags unchanged.
        if (Build.VERSION.SdkInt >= BuildVersionCodes.S)
        {
            return flags | PendingIntentFlags.Immutable;
        }

        return flags;
    }
}
