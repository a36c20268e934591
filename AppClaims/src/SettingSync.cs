/*
 * Builds hashed keys from two strings and mirrors a flag into storage. A change to the flag is
 * logged to analytics before the new value is saved.
 */
namespace App.Claims;

using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Interfaces;

/// <summary>
/// SettingSync.
/// </summary>
internal static class SettingSync
{
    /// <summary>
    /// ComposeKey.
    /// </summary>
    /// <param name="first">first.</param>
    /// <param name="second">second.</param>
    /// <returns>Hashed key.</returns>
    public static string ComposeKey(string first, string second)
    {
        // The two parts are joined with a separator from the string table before the whole string
        // is hashed.
        return StringExtensions.ComputeSha256Base64(first + StringTable3.GetString(40343) + second);
    }

    /// <summary>
    /// SyncBoolAsync.
    /// </summary>
    /// <param name="value">value.</param>
    /// <param name="storage">storage.</param>
    /// <param name="analytics">analytics.</param>
    /// <returns>Default value.</returns>
    public static async Task SyncBoolAsync(bool value, IStorageService storage, IAnalyticsService analytics)
    {
        // A missing stored value counts as false, so passing false when nothing is stored neither
        // logs nor writes.
        if ((await storage.GetBoolAsync(IConst.ForceRequestRatingAndReviewNow)).GetValueOrDefault() != value)
        {
            // The event carries one pair whose value is one of two table strings, chosen by the
            // new flag.
            analytics.LogEvent(StringTable.Text360, new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>()
            {
                { new System.Collections.Generic.KeyValuePair<string, string>(StringTable.Text361, value ? StringTable.Text362 : StringTable.Text363) },
            }, false, false, null);
            // Saving comes after logging, so if the save fails the event is already logged but the
            // old value stays, and a later call logs again.
            await storage.SaveBoolAsync(IConst.ForceRequestRatingAndReviewNow, value);
        }
    }
}
