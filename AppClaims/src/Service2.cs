using System;
using System.Collections.Generic;
using System.Linq;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider;
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Provider service with modality.
    /// </summary>
    public sealed class Service2
    {
        /// <summary>
        /// Gets or sets the ID of the service.
        /// </summary>
        [JsonProperty("id")]
        public long Id { get; set; } = -1;

        /// <summary>
        /// Gets or sets the name of the service.
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the code of the service.
        /// </summary>
        [JsonProperty("code")]
        public string Code { get; set; }

        /// <summary>
        /// Gets or sets the position of the service in the hierarchy.
        /// </summary>
        [JsonProperty("order")]
        public int Order { get; set; }

        /// <summary>
        /// Gets or sets the external reference ID of the service.
        /// </summary>
        [JsonProperty("externalRefId")]
        public string ExternalRefId { get; set; }

        /// <summary>
        /// Gets or sets the first priority of the service.
        /// </summary>
        [JsonProperty("priority1")]
        public string Priority1 { get; set; }

        /// <summary>
        /// Gets or sets the second priority of the service.
        /// </summary>
        [JsonProperty("priority2")]
        public string Priority2 { get; set; }

        /// <summary>
        /// Gets or sets the type of the service.
        /// </summary>
        [JsonProperty("serviceType")]
        [JsonConverter(typeof(NullableEnumConverter))]
        public ServiceType? ServiceType { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether it's a wait period service.
        /// </summary>
        [JsonProperty("isWaitPeriodService")]
        public bool? IsWaitPeriodService { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether it's a limit service.
        /// </summary>
        [JsonProperty("isLimitService")]
        public bool? IsLimitService { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether it's a usage service.
        /// </summary>
        [JsonProperty("isUsageService")]
        public bool? IsUsageService { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether it's a display service.
        /// </summary>
        [JsonProperty("isDisplayService")]
        public bool? IsDisplayService { get; set; }

        /// <summary>
        /// Gets or sets the child services of this service.
        /// </summary>
        [JsonProperty("services")]
        public Service2[]? Services { get; set; }

        /// <summary>
        /// Gets or sets the periods of the service.
        /// </summary>
        [JsonProperty("periods")]
        public CoverDetail[]? Periods { get; set; }

        /// <summary>
        /// Gets or sets the inclusion type of the service.
        /// </summary>
        [JsonProperty("inclusionType")]
        public string InclusionType { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this is a child node.
        /// </summary>
        [JsonProperty("isChildNode")]
        public bool? IsChildNode { get; set; }

        /// <summary>
        /// Gets or sets the service messages.
        /// </summary>
        [JsonProperty("serviceMessages")]
        public ServiceMessage2[]? Messages { get; set; }

        /// <summary>
        /// Gets the current period.
        /// </summary>
        [JsonIgnore]
        public CoverDetail? CurrentPeriod => Periods?.FirstOrDefault(p => p.StartDate <= DateTime.Today && p.EndDate >= DateTime.Today);

        /// <summary>
        /// Gets or sets the modality ID of the service.
        /// </summary>
        [JsonIgnore]
        public int? ModalityId { get; set; }

        /// <summary>
        /// Gets or sets the service's description.
        /// </summary>
        [JsonIgnore]
        public string? ServiceDescription { get; set; }

        /// <summary>
        /// Gets or sets the provider category that the service is mapped to.
        /// </summary>
        [JsonIgnore]
        public ProviderCategory? ServiceProviderCategory { get; set; }

        /// <summary>
        /// Gets or sets the provider type that the service is mapped to.
        /// </summary>
        [JsonIgnore]
        public ProviderType? ServiceProviderType { get; set; }

        /// <summary>
        /// Gets a value indicating whether it's a members first product service.
        /// </summary>
        [JsonIgnore]
        public bool IsMembersFirstProduct => Periods?.FirstOrDefault()?.Limits?.Any(l => l.ApplicabilityType == ApplicabilityType.MemberFirst) ?? false;

        /// <summary>
        /// Gets a value indicating whether it's a non members first product service.
        /// </summary>
        [JsonIgnore]
        public bool IsNonMembersFirstProduct => Periods?.FirstOrDefault()?.Limits?.Any(l => l.ApplicabilityType == ApplicabilityType.NonMemberFirst) ?? false;

        /// <summary>
        /// Gets or sets a value indicating whether this is a parent service of a members first product service.
        /// </summary>
        [JsonIgnore]
        public bool? IsMembersFirstParent { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether it's a top up bonus service.
        /// </summary>
        [JsonIgnore]
        public bool? IsTopUpBonus { get; set; }

        /// <summary>
        /// Gets or sets the icon image of the service.
        /// </summary>
        [JsonIgnore]
        public string? Icon { get; set; }

        /// <summary>
        /// Gets a list of filtered messages.
        /// </summary>
        /// <returns>A list of filtered messages.</returns>
        public List<ServiceMessage2>? GetActiveMessages()
        {
            // Messages of type GovernmentRemoved are left out and every other message is kept in
            // its original order, including messages whose MessageType is null, since a null
            // nullable enum never equals GovernmentRemoved. When Messages itself is null the
            // result is null rather than an empty list, so callers must check for null before
            // counting or iterating. An empty Messages array gives an empty list. Each call builds
            // a new list, so changes made to the returned list do not reach Messages.
            return Messages?.Where(m => m.MessageType != ServiceMessageType.GovernmentRemoved).ToList();
        }
    }

    /// <summary>
    /// A service notice.
    /// </summary>
    public sealed class ServiceNotice
    {
        /// <summary>
        /// Gets or sets the icon of the notice.
        /// </summary>
        [JsonProperty("icon")]
        public string Icon { get; set; }

        /// <summary>
        /// Gets or sets the description of the notice.
        /// </summary>
        [JsonProperty("description")]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the version from which the notice applies.
        /// </summary>
        [JsonProperty("fromVersion")]
        public ClientInfo2 FromVersion { get; set; }
    }
}
