/*
 * Delivery results with matching EnumMember text; Success is set to 0 and the rest count up,
 * Accepted 1 to AttachmentNotFound 3.
 */
using System.Runtime.Serialization;

namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Oshc
{
    internal enum DeliveryStatus
    {
        [EnumMember(Value = "Success")]
        Success = 0,

        [EnumMember(Value = "Accepted")]
        Accepted,

        [EnumMember(Value = "Failed")]
        Failed,

        [EnumMember(Value = "AttachmentNotFound")]
        AttachmentNotFound
    }
}
