/*
 * Saves a boolean flag to a secure store only when it differs from the stored value, logging each
 * change; also hashes joined key parts.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;

#pragma warning disable CA1507
#pragma warning disable CA1822
namespace App.Claims
{
    internal static class FlagSync
    {
        public static string BuildKey(string prefix, string suffix)
{
// Joins prefix and suffix around a resource string, then hashes the result.
return StringExtensions2.ToSha256Base64(prefix + ResourceStrings.GetString(61969) + suffix);
}
public static async Task SaveFlagAsync(bool value, ISecureKeyStore store, IAnalyticsTracker tracker)
{
// A missing stored value reads as false, so a first save of false neither logs nor writes.
if ((await ((IDataStore)store).GetBoolAsync(ResourceStrings.GetString(61993))).GetValueOrDefault() != value)
{
tracker.LogEvent(AnalyticsEvents.FlagChanged, new List<KeyValuePair<string, string>>
{
new KeyValuePair<string, string>(AnalyticsEvents.FlagStateParameter, value ? AnalyticsEvents.FlagOn
: AnalyticsEvents.FlagOff)
}, false, false, null);
// Logging comes first, so a failed save still leaves the event logged.
await ((IDataStore)store).SaveBoolAsync(ResourceStrings.GetString(61993), value);
}
}
    }
#pragma warning restore CA1507
#pragma warning restore CA1822
}
