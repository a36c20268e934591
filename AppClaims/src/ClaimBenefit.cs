namespace App.Claims
{
    using System;
    using System.Linq;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
    using Newtonsoft.Json;

    /// <summary>
    /// Model class representing the details of the combination of sections/categories/things available under a service for a feature.
    /// For example if a 'special service' is applicable to 'G' State packages, it will be available under 'Combinations' section, with State 'G'
    /// and with specified Sections/Categories & Things that have coverage in G state.
    /// </summary>
    public sealed class ClaimBenefit
    {
        /// <summary>
        /// Gets or sets the codes for service/category/section.
        /// </summary>
        [JsonProperty("codes")]
        public string[] Codes { get; set; }

        /// <summary>
        ///  Gets or sets the name of the codes. Trimmed B and C.
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the icon.
        /// </summary>
        [JsonProperty("icon")]
        public string Icon { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        [JsonProperty("description")]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the list of <see cref="ServiceNotice"/>.
        /// </summary>
        [JsonProperty("overrides")]
        public ServiceNotice[] Overrides { get; set; }

        /// <summary>
        /// Checks if the codes exist in order and service object.
        /// </summary>
        /// <param name="service">service object.</param>
        /// <returns>boolean value indicating if code exists.</returns>
        public bool MatchesService(Service2 service)
        {
            // With no codes nothing can match, so the service is never covered by this benefit.
            if (Codes is null)
            {
                return false;
            }

            // A service group wrapping exactly one extras sub-service with a different reference
            // id takes that sub-service's reference id instead.
            if (service.ServiceType == ServiceType.Servicegroup)
            {
                // The sub-service match must also have its own Services; ids compare after
                // stripping leading zeros, ignoring case.
                if (service.Services != null
                    && service.Services.Any(s => s.ServiceType == ServiceType.Extras)
                    && service.Services != null
                    && service.Services.Length == 1
                    && service.Services.Any(ss => ss.ExternalRefId != null
                    && !ss.ExternalRefId.TrimStart('0')
                    .Equals(service.ExternalRefId?.TrimStart('0'), StringComparison.InvariantCultureIgnoreCase)
                    && ss.Services != null))
                {
                    // Set the 'ExternalRefId' in this object with the value present in Sub Services,
                    // Because then only we can identity if the service code, Over the riding this 'Service Group'
                    service.ExternalRefId = service.Services.FirstOrDefault().ExternalRefId;
                }
            }

            // Leading zeros are stripped so "00123" and "123" compare equal; a null Code stays
            // null and matches no code.
            var code = service.Code?.TrimStart('0');
            var externalRefId = service.ExternalRefId?.TrimStart('0');

            // The benefit covers the service when either its code or its reference id matches any
            // listed code.
            var isServiceCodeExistInThiSection = Codes.Any(c => c.TrimStart('0').Equals(code, StringComparison.InvariantCultureIgnoreCase));

            var isServiceReferenceCodeExistInThiSection = Codes.Any(c => c.TrimStart('0').Equals(externalRefId, StringComparison.InvariantCultureIgnoreCase));

            return isServiceCodeExistInThiSection || isServiceReferenceCodeExistInThiSection;
        }
    }
}
