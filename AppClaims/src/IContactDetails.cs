/*
 * Member contact details: get-only flags for missing details, required actions and the authority
 * message, plus email, phone and address slots. The primary slots are settable and every Alternate
 * member is read-only. It also holds communication preference lists and async calls to delete,
 * toggle SMS and submit preferences.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace App.Claims
{
    public interface IContactDetails
    {
        bool IsUserActionRequired { get; }

        bool HasNoEmail { get; }

        bool HasNoPhone { get; }

        bool HasNoAddress { get; }

        bool HasEmailAction { get; }

        bool HasAddressAction { get; }

        bool HasPhoneAction { get; }

        bool ShowAuthorityMessage { get; }

        EmailDetails PrimaryEmail { get; set; }

        EmailDetails AlternateEmail { get; }

        PhoneDetails MobilePhone { get; set; }

        PhoneDetails HomePhone { get; set; }

        PhoneDetails AlternatePhone { get; }

        StandardAddressSet StandardAddresses { get; set; }

        PostalAddress2 PostalAddress { get; set; }

        PostalAddress2 ResidentialAddress { get; set; }

        PostalAddress2 AlternateAddress { get; }

        /// <summary>
        /// EssentialInformation and MarketingTopics are separate sequences of
        /// CommunicationPreference, while service communications are held apart as a single object.
        /// </summary>
        IEnumerable<CommunicationPreference> EssentialInformation { get; }

        IEnumerable<CommunicationPreference> MarketingTopics { get; }

        ServiceCommunicationPreferences ServiceCommunications { get; }

        /// <summary>
        /// The reason is one of UserRequested, Expired, Superseded or Failed.
        /// </summary>
        Task DeleteAsync(DeleteReason reason);

        Task UpdateSmsState(bool isEnabled);

        Task SubmitCommsPrefAsync(CommunicationPreferences preferences);
    }
}
