/*
 * Converts notification items to and from XML text with XmlSerializer, creating a new serializer
 * on each call. The job service reads its stored string through DeserializeList and, after
 * publishing, stores the output of SerializeList for an empty list, so both methods must share one
 * format.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace App.Claims
{
    /// <summary>
    /// Converts stored notifications to and from XML.
    /// </summary>
    internal sealed class NotificationSerializer
    {
        internal static List<NotificationItem> DeserializeList(string xml)
        {
            // Null or empty input yields an empty list rather than a parse error, so callers can
            // iterate the result at once.
            if (string.IsNullOrEmpty(xml))
            {
                return new List<NotificationItem>();
            }

            var serializer = new XmlSerializer(typeof(List<NotificationItem>));
            using (var reader = new StringReader(xml))
            {
                var items = (List<NotificationItem>)serializer.Deserialize(reader);
                // A null from the serializer also becomes an empty list, so a successful call
                // never returns null.
                if (items == null)
                {
                    return new List<NotificationItem>();
                }

                return items;
            }
        }

        internal static NotificationItem DeserializeItem(string xml)
        {
            var serializer = new XmlSerializer(typeof(NotificationItem));
            using (var reader = new StringReader(xml))
            {
                return (NotificationItem)serializer.Deserialize(reader);
            }
        }

        internal static string SerializeList(List<NotificationItem> items)
        {
            var serializer = new XmlSerializer(typeof(List<NotificationItem>));
            using (var writer = new StringWriter())
            {
                serializer.Serialize(writer, items);
                return writer.ToString();
            }
        }

        internal static string SerializeItem(NotificationItem item)
        {
            // Uses the item's runtime type, so a null item throws here before anything is written.
            var serializer = new XmlSerializer(item.GetType());
            using (var writer = new StringWriter())
            {
                serializer.Serialize(writer, item);
                return writer.ToString();
            }
        }
    }
}
