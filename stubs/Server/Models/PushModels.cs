// JSON shapes of the app's push notification models (DeviceRegistration, PushRegistration, DeletedDeviceRegistration,
// OperationResult2), by their JSON names.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Stubs.Server.Models
{
    public sealed class DeviceRegistration
    {
        [JsonProperty("mobileAppInstallationTag")]
        public string MobileAppInstallationTag { get; set; }

        [JsonProperty("mobileAppId")]
        public int MobileAppId { get; set; }

        [JsonProperty("platform")]
        public string Platform { get; set; }

        [JsonProperty("pnsHandle")]
        public string PnsHandle { get; set; }

        [JsonProperty("pnsHandleHash")]
        public string PnsHandleHash { get; set; }

        [JsonProperty("hashedMembershipIdentifier")]
        public string HashedMembershipIdentifier { get; set; }

        [JsonProperty("createdDate")]
        public DateTime CreatedDate { get; set; }

        // When the handle's date was last refreshed (UpdatePnsHandleCreatedDate); not part of the app's model.
        [JsonIgnore]
        public DateTime? UpdatedDate { get; set; }
    }

    public sealed class PushRegistration
    {
        [JsonProperty("mobileAppInstallationTag")]
        public string MobileAppInstallationTag { get; set; }

        [JsonProperty("pnsHandleHash")]
        public string PnsHandleHash { get; set; }

        [JsonProperty("updatedDate")]
        public DateTime UpdatedDate { get; set; }
    }

    public sealed class DeletedDeviceRegistration
    {
        [JsonProperty("mobileAppInstallationTag")]
        public string MobileAppInstallationTag { get; set; }

        [JsonProperty("pnsHandleHash")]
        public string PnsHandleHash { get; set; }
    }

    // OperationResult2: no JSON names of its own, so its property names.
    public sealed class NotificationStatus
    {
        public string Action { get; set; }

        public string Result { get; set; }

        public string StatusDetail { get; set; }

        public string CorrelationId { get; set; }

        public string MessageCorrelationId { get; set; }

        public string MessageCategoryTag { get; set; }

        public DateTime CreatedDate { get; set; }

        public string Description { get; set; }

        public Dictionary<string, string> Data { get; set; }
    }
}
