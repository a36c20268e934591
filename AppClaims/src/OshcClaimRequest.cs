/*
 * Request body of an Oshc claim, built on ModalityBase and serialised with Newtonsoft.Json under
 * the camelCase names given in each JsonProperty. It carries the membership number and suffix, the
 * claimant, contact details, payment account and the accident, cost recovery, hospital and medical
 * details.
 */
using System.Collections.Generic;
using App.Claims;
using Newtonsoft.Json;

namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Oshc
{
    internal sealed class OshcClaimRequest : ModalityBase
    {
        [JsonProperty(PropertyName = "membershipNumber")]
        public long? MembershipNumber { get; set; }

        [JsonProperty(PropertyName = "suffix")]
        public int? Suffix { get; set; }

        [JsonProperty(PropertyName = "claimantPersonId")]
        public long? ClaimantPersonId { get; set; }

        [JsonProperty(PropertyName = "emailId")]
        public string EmailId { get; set; }

        [JsonProperty(PropertyName = "phone")]
        public string Phone { get; set; }

        [JsonProperty(PropertyName = "address")]
        public string Address { get; set; }

        [JsonProperty(PropertyName = "accountInformation")]
        public PaymentAccount AccountInformation { get; set; }

        [JsonProperty(PropertyName = "accidentDetail")]
        public AccidentInformation AccidentDetail { get; set; }

        [JsonProperty(PropertyName = "costRecovery")]
        public CostRecoveryDetail CostRecovery { get; set; }

        [JsonProperty(PropertyName = "hospitalDetail")]
        public HospitalPeriod HospitalDetail { get; set; }

        [JsonProperty(PropertyName = "medicalDetail")]
        public MedicalDetails MedicalDetail { get; set; }

        /// <summary>
        /// Declared as a string rather than a bool, so this flag is serialised as text.
        /// </summary>
        [JsonProperty(PropertyName = "doesNotContainPaymentCardInfo")]
        public string DoesNotContainPaymentCardInfo { get; set; }

        /// <summary>
        /// JsonIgnore keeps the uploaded files out of the serialised JSON body.
        /// </summary>
        [JsonIgnore]
        public IList<UploadItem> PostedFiles { get; set; }
    }
}
