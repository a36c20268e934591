// The server's push notification data: each member's registered devices and the notification statuses they report.
using System.Collections.Generic;
using Stubs.Server.Models;

namespace Stubs.Server
{
    public sealed partial class MemoryStore
    {
        // Registered devices, by member (number, suffix); one per installation tag.
        public Dictionary<(long MembershipNumber, int Suffix), List<DeviceRegistration>> PushRegistrations { get; } = new Dictionary<(long, int), List<DeviceRegistration>>();

        // Statuses reported for delivered and opened notifications, oldest first.
        public List<(long MembershipNumber, int Suffix, NotificationStatus Status)> NotificationStatuses { get; } = new List<(long, int, NotificationStatus)>();
    }
}
