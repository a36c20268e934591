// JSON shapes of the app's profile models, by their JSON names: contact details (ContactInfo and the contacts it
// holds, ContactResponse, ContactConfirmations), communication preferences, feedback, access verification.
// Enum values are numbers, as the app writes them (no string converters on these models).
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Stubs.Server.Models
{
    public sealed class ContactInfo
    {
        [JsonProperty("email")]
        public EmailGroup Email { get; set; } = new EmailGroup();

        [JsonProperty("phone")]
        public PhoneGroup Phone { get; set; } = new PhoneGroup();

        [JsonProperty("addresses")]
        public AddressSet Addresses { get; set; } = new AddressSet();
    }

    public sealed class EmailGroup
    {
        [JsonProperty("primary")]
        public EmailAddress Primary { get; set; }

        [JsonProperty("alternate")]
        public EmailAddress Alternate { get; set; }
    }

    public sealed class PhoneGroup
    {
        [JsonProperty("mobile")]
        public PhoneNumber Mobile { get; set; }

        [JsonProperty("home")]
        public PhoneNumber Home { get; set; }

        [JsonProperty("alternate")]
        public PhoneNumber Alternate { get; set; }
    }

    public sealed class AddressSet
    {
        [JsonProperty("standard")]
        public AddressPair Standard { get; set; }

        [JsonProperty("alternate")]
        public PostalAddress Alternate { get; set; }
    }

    public sealed class AddressPair
    {
        [JsonProperty("postal")]
        public PostalAddress Postal { get; set; }

        [JsonProperty("residential")]
        public PostalAddress Residential { get; set; }

        [JsonProperty("isResidentialSameAsPostal")]
        public bool IsResidentialSameAsPostal { get; set; }
    }

    // ContactBase: LocatorType 1 residential, 2 postal, 4 alternate address, 5/6 primary/alternate email,
    // 7 landline, 8 mobile, 9 alternate number; ContactType 1 post, 2 email, 3 home, 4 work, 5 mobile.
    public abstract class ContactItem
    {
        [JsonProperty("contactId")]
        public long? ContactId { get; set; }

        [JsonProperty("locatorType")]
        public int LocatorType { get; set; }

        [JsonProperty("isVerified")]
        public bool IsVerified { get; set; }

        [JsonProperty("isInferred")]
        public bool IsInferred { get; set; }

        [JsonProperty("isUnknown")]
        public bool IsUnknown { get; set; }

        [JsonProperty("isCleared")]
        public bool IsCleared { get; set; }

        [JsonProperty("isValid")]
        public bool IsValid { get; set; }

        [JsonProperty("contactType")]
        public int ContactType { get; set; }
    }

    public sealed class EmailAddress : ContactItem
    {
        [JsonProperty("emailAddress")]
        public string Address { get; set; }
    }

    public sealed class PhoneNumber : ContactItem
    {
        [JsonProperty("countryCode")]
        public string CountryCode { get; set; }

        [JsonProperty("countryIsdCode")]
        public string CountryIsdCode { get; set; }

        [JsonProperty("phoneNumber")]
        public string Number { get; set; }

        [JsonProperty("isSmsOptIn")]
        public bool IsSmsOptIn { get; set; }
    }

    public sealed class PostalAddress : ContactItem
    {
        [JsonProperty("addressLine1")]
        public string AddressLine1 { get; set; }

        [JsonProperty("addressLine2")]
        public string AddressLine2 { get; set; }

        [JsonProperty("addressLine3")]
        public string AddressLine3 { get; set; }

        [JsonProperty("suburb")]
        public string Suburb { get; set; }

        [JsonProperty("state")]
        public string State { get; set; }

        [JsonProperty("postCode")]
        public string PostCode { get; set; }

        [JsonProperty("countryCode")]
        public string CountryCode { get; set; }

        [JsonProperty("isOverseas")]
        public bool IsOverseas { get; set; }

        [JsonProperty("isMembershipLevel")]
        public bool IsMembershipLevel { get; set; }
    }

    // Status: 0 unchanged, 1 success, 2 warning, 3 error, 4 state mismatch, 5 non-residential, 6 duplicate.
    public class ContactResponse
    {
        [JsonProperty("contactId")]
        public long? ContactId { get; set; }

        [JsonProperty("status")]
        public int Status { get; set; }

        [JsonProperty("validationResults")]
        public string[] ValidationResults { get; set; }
    }

    public sealed class ContactConfirmation : ContactResponse
    {
        [JsonProperty("offlineConfirmation")]
        public string OfflineConfirmation { get; set; }
    }

    public sealed class ContactConfirmations
    {
        [JsonProperty("postal")]
        public ContactConfirmation Postal { get; set; }

        [JsonProperty("residential")]
        public ContactConfirmation Residential { get; set; }
    }

    public sealed class CommunicationPreferences
    {
        [JsonProperty("essentialInformation")]
        public List<CommunicationTopic> EssentialInformation { get; set; }

        [JsonProperty("marketingTopics")]
        public List<CommunicationTopic> MarketingTopics { get; set; }

        [JsonProperty("serviceCommunications")]
        public ServiceCommunicationGroup ServiceCommunications { get; set; }
    }

    public sealed class CommunicationTopic
    {
        [JsonProperty("communicationPrefId")]
        public long? CommunicationPrefId { get; set; }

        [JsonProperty("topicId")]
        public int TopicId { get; set; }

        [JsonProperty("topicName")]
        public string TopicName { get; set; }

        // CommPrefContactType: 1 postal, 2 email, 3 phone.
        [JsonProperty("contactPreference")]
        public int? ContactPreference { get; set; }

        [JsonProperty("optIn")]
        public bool OptIn { get; set; }
    }

    public sealed class ServiceCommunicationGroup
    {
        [JsonProperty("serviceSettings")]
        public List<ServiceSetting> ServiceSettings { get; set; }

        [JsonProperty("memberNumber")]
        public long MemberNumber { get; set; }
    }

    public sealed class ServiceSetting
    {
        [JsonProperty("settingName")]
        public string SettingName { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("optIn")]
        public bool OptIn { get; set; }

        [JsonProperty("settingType")]
        public string SettingType { get; set; }
    }

    public sealed class CodeSet
    {
        [JsonProperty("codes")]
        public string[] Codes { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }
    }

    public sealed class FeedbackReport
    {
        [JsonProperty("feedbackType")]
        public int FeedbackType { get; set; }

        [JsonProperty("feedbackFeature")]
        public int FeedbackFeature { get; set; }

        [JsonProperty("systemData")]
        public Dictionary<string, string> SystemData { get; set; }

        [JsonProperty("contactData")]
        public Dictionary<string, string> ContactData { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }
    }

    public sealed class OperationResult
    {
        [JsonProperty("isSuccessful")]
        public bool IsSuccessful { get; set; }
    }

    public sealed class SurveyRequest
    {
        [JsonProperty("surveyType")]
        public string SurveyType { get; set; }
    }

    public sealed class AccessVerificationSession
    {
        [JsonProperty("accessVerificationUrl")]
        public string AccessVerificationUrl { get; set; }

        [JsonProperty("sessionId")]
        public string SessionId { get; set; }
    }
}
