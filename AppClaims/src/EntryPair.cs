/*
 * Mutable, unvalidated holder pairing a NotificationPriority with a PathEntry.
 */
using Android.Util;

namespace App.Claims
{
    internal sealed class EntryPair
    {
        public NotificationPriority first;

        public PathEntry second;
    }
}
