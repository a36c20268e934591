/*
 * Groups the services list, a bonus limit and a service-selection feature object under their JSON
 * keys. All three are plain pass-through properties that stay null when absent, and unlike the
 * other models the class is not sealed.
 */
using Newtonsoft.Json;

namespace App.Claims
{
    public class ServiceBenefits
    {
        [JsonProperty("services")]
        public Service2[] Services
        {
            get { return _services; }

            set { _services = value; }
        }

        [JsonProperty("bonus")]
        public BenefitLimit Bonus
        {
            get { return _bonus; }

            set { _bonus = value; }
        }

        [JsonProperty("serviceSelectionFeature")]
        public ServiceSelection ServiceSelectionFeature
        {
            get { return _serviceSelectionFeature; }

            set { _serviceSelectionFeature = value; }
        }

        private Service2[] _services;
        private BenefitLimit _bonus;
        private ServiceSelection _serviceSelectionFeature;
    }
}
