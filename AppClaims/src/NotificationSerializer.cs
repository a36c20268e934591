/*
 * Converts PendingNotification objects to and from XML strings with XmlSerializer, either as a
 * whole list or as a single entry; the list form is what the notification job reads from storage
 * and writes back.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace App.Claims
{
    internal sealed class NotificationSerializer
    {
        internal static List<PendingNotification> DeserializeList(string serializedNotifications)
        {
            // Null or empty input yields an empty list instead of a serializer error, so callers
            // can iterate the result directly.
            if (string.IsNullOrEmpty(serializedNotifications))
            {
                return new List<PendingNotification>();
            }

            var serializer = new XmlSerializer(typeof(List<PendingNotification>));
            using StringReader reader = new StringReader(serializedNotifications);
            List<PendingNotification> notifications = (List<PendingNotification>)serializer.Deserialize(reader);
            if (notifications == null)
            {
                return new List<PendingNotification>();
            }

            return notifications;
        }

        /// <summary>
        /// Null or empty input is not checked here; it fails in StringReader or Deserialize.
        /// </summary>
        internal static PendingNotification DeserializeEntry(string serializedNotifications)
        {
            var serializer = new XmlSerializer(typeof(PendingNotification));
            using StringReader reader = new StringReader(serializedNotifications);
            return (PendingNotification)serializer.Deserialize(reader);
        }

        internal static string SerializeList(List<PendingNotification> notifications)
        {
            var serializer = new XmlSerializer(typeof(List<PendingNotification>));
            using var stringWriter = new StringWriter();
            // An empty list still produces a root element, so the result is never an empty string.
            serializer.Serialize(stringWriter, notifications);

            return stringWriter.ToString();
        }

        internal static string SerializeEntry(PendingNotification notification)
        {
            // Uses the runtime type, so properties of a subclass instance are written too.
            var serializer = new XmlSerializer(notification.GetType());
            using var stringWriter = new StringWriter();
            serializer.Serialize(stringWriter, notification);

            return stringWriter.ToString();
        }
    }
}
