/*
 * Newtonsoft writes these as strings through the StringEnumConverter on the type, using the
 * EnumMember text, which equals each name. Conflict sits between Warning and Error, so Error is 4
 * and Success is 5.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment
{
    [Serializable]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ServiceResponseStatus
    {
        [EnumMember(Value = "NotSet")]
        NotSet,

        [EnumMember(Value = "Information")]
        Information,

        [EnumMember(Value = "Warning")]
        Warning,

        [EnumMember(Value = "Conflict")]
        Conflict,

        [EnumMember(Value = "Error")]
        Error,

        [EnumMember(Value = "Success")]
        Success,
    }
}
