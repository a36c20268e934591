/*
 * Holds one queued notification (its text, id, category, payload and the time it should appear),
 * with value equality over all six properties.
 */
using System;

namespace App.Claims
{
    public class PendingNotification : IEquatable<PendingNotification>
    {
        public string NotificationBody { get; set; }

        public string NotificationTitle { get; set; }

        public int Id { get; set; }

        public int Category { get; set; }

        public string Payload { get; set; }

        public DateTime Delay { get; set; }

        /// <summary>
        /// Combines the same six properties that Equals compares, so equal instances hash alike;
        /// unchecked lets the multiply-and-add chain wrap on overflow.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                // A null NotificationBody, NotificationTitle or Payload hashes as zero,
                // since Equals accepts nulls.
                return (((((17 * 31 + Id.GetHashCode()) * 31 + (NotificationBody?.GetHashCode() ?? 0)) * 31 + (NotificationTitle?.GetHashCode() ?? 0)) * 31 + Category.GetHashCode()) * 31 + Delay.GetHashCode()) * 31 + (Payload?.GetHashCode() ?? 0);
            }
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as PendingNotification);
        }

        public bool Equals(PendingNotification other)
        {
            if (other == null)
            {
                return false;
            }

            // String properties use ordinal equality, so two nulls match; Delay compares by ticks,
            // so the same clock time with a different DateTimeKind still counts as equal.
            return other.Id == Id
                && other.NotificationBody == NotificationBody
                && other.NotificationTitle == NotificationTitle
                && other.Category == Category
                && other.Payload == Payload
                && other.Delay == Delay;
        }
    }
}
