/*
 * Holds one stored notification as an object with public settable properties and gives it value
 * equality: two items are equal only when all six properties match, and GetHashCode mixes the same
 * six values so equal items hash alike.
 */
using System;

namespace App.Claims
{
    /// <summary>
    /// A notification that is stored for later delivery.
    /// </summary>
    public class NotificationItem : IEquatable<NotificationItem>
    {
        public string Title { get; set; }

        public string Body { get; set; }

        public int Id { get; set; }

        public int Category { get; set; }

        public string Tag { get; set; }

        public DateTime DeliverAt { get; set; }

        public override int GetHashCode()
        {
            unchecked
            {
                // Starts at 17 and multiplies by 31 before adding each value; unchecked lets the
                // sum wrap on overflow instead of throwing, and a null string adds 0.
                var hash = 17;
                hash = (hash * 31) + this.Id.GetHashCode();
                hash = (hash * 31) + (this.Title?.GetHashCode() ?? 0);
                hash = (hash * 31) + (this.Body?.GetHashCode() ?? 0);
                hash = (hash * 31) + this.Category.GetHashCode();
                hash = (hash * 31) + this.DeliverAt.GetHashCode();
                hash = (hash * 31) + (this.Tag?.GetHashCode() ?? 0);
                return hash;
            }
        }

        public override bool Equals(object obj)
        {
            // A null, or an object of another type, becomes null through the cast and so compares
            // unequal.
            return this.Equals(obj as NotificationItem);
        }

        public bool Equals(NotificationItem other)
        {
            if (other == null)
            {
                return false;
            }

            return other.Id == this.Id
                && other.Title == this.Title
                && other.Body == this.Body
                && other.Category == this.Category
                && other.Tag == this.Tag
                && other.DeliverAt == this.DeliverAt;
        }
    }
}
