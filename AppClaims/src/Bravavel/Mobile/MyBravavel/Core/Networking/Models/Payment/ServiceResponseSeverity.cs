/*
 * Severity levels whose EnumMember text equals each name, NotSet 0 to Error 3; unlike
 * ServiceResponseStatus, it has no converter on the type.
 */
using System;
using System.Runtime.Serialization;

namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment
{
    [Serializable]
    public enum ServiceResponseSeverity
    {
        [EnumMember(Value = "NotSet")]
        NotSet,

        [EnumMember(Value = "Information")]
        Information,

        [EnumMember(Value = "Warning")]
        Warning,

        [EnumMember(Value = "Error")]
        Error
    }
}
