/*
 * Wraps Entitlements from the backend with a local last-updated timestamp that is left out of
 * JSON. FromBase copies Services, ServiceSelectionFeature and Bonus into a new instance, and the
 * timestamp starts as null.
 */
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Common;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Feature;
using Newtonsoft.Json;
using System;

namespace App.Claims
{
    /// <summary>
    /// Represents the set of services from the backend
    /// </summary>
    public sealed class ExtendedServiceInfo : Entitlements, ILastUpdatedTimestamp
    {
        public ExtendedServiceInfo()
        {
        }

        private ExtendedServiceInfo(Entitlements source)
        {
            Services = source.Services;
            ServiceSelectionFeature = source.ServiceSelectionFeature;
            Bonus = source.Bonus;
        }

        /// <summary>
        /// Ignored by the serializer, so the timestamp is never written to or read from JSON.
        /// </summary>
        [JsonIgnore]
        public DateTime? LastUpdatedOn
        {
            get => lastUpdatedOn;
            set => lastUpdatedOn = value;
        }

        private DateTime? lastUpdatedOn;

        public static ExtendedServiceInfo FromBase(Entitlements source)
        {
            return new ExtendedServiceInfo(source);
        }
    }
}
