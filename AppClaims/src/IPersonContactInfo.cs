using System.Threading.Tasks;

namespace App.Claims
{
    /// <summary>
    /// Contact kinds. Email, Phone and Address select what DeleteAsync removes. Sms is also listed;
    /// SMS is switched through UpdateSmsState.
    /// </summary>
    public enum ContactType
    {
        /// <summary>
        /// The email contact type.
        /// </summary>
        Email = 0,

        /// <summary>
        /// The phone contact type.
        /// </summary>
        Phone = 1,

        /// <summary>
        /// The address contact type.
        /// </summary>
        Address = 2,

        /// <summary>
        /// The SMS contact type.
        /// </summary>
        Sms = 3,
    }

    /// <summary>
    /// Member contact details and communication preferences. The HasNo* flags mark details that are
    /// absent. The Has*Action flags and IsUserActionRequired mark details that are still
    /// unconfirmed. Primary, mobile, home, postal and residential values can be set. Alternate
    /// values are read-only. UpdateSmsState toggles SMS opt-in, and SubmitCommsPrefAsync sends the
    /// whole preferences object. EssentialInformation groups the regulatory and service topics, and
    /// MarketingTopics groups the optional ones.
    /// </summary>
    public interface IPersonContactInfo
    {
        /// <summary>
        /// Gets a value indicating whether any contact detail is a user action (unconfirmed).
        /// </summary>
        bool IsUserActionRequired { get; }

        /// <summary>
        /// Gets a value indicating whether there is no email address attached.
        /// </summary>
        bool HasNoEmail { get; }

        /// <summary>
        /// Gets a value indicating whether there is no phone number attached.
        /// </summary>
        bool HasNoPhone { get; }

        /// <summary>
        /// Gets a value indicating whether there is no address is attached.
        /// </summary>
        bool HasNoAddress { get; }

        /// <summary>
        /// Gets a value indicating whether email is an action.
        /// </summary>
        bool HasEmailAction { get; }

        /// <summary>
        /// Gets a value indicating whether address is an action.
        /// </summary>
        bool HasAddressAction { get; }

        /// <summary>
        /// Gets a value indicating whether phone is an action.
        /// </summary>
        bool HasPhoneAction { get; }

        /// <summary>
        /// Gets a value indicating whether or not to show an authority message.
        /// </summary>
        bool ShowAuthorityMessage { get; }

        /// <summary>
        /// Gets or sets the primary email.
        /// </summary>
        EmailAddress2 PrimaryEmail { get; set; }

        /// <summary>
        /// Gets the alternate email.
        /// </summary>
        EmailAddress2 AlternateEmail { get; }

        /// <summary>
        /// Gets or sets the mobile Phone.
        /// </summary>
        PhoneNumber2 MobilePhone { get; set; }

        /// <summary>
        /// Gets or sets the home Phone.
        /// </summary>
        PhoneNumber2 HomePhone { get; set; }

        /// <summary>
        /// Gets the alternate phone.
        /// </summary>
        PhoneNumber2 AlternatePhone { get; }

        /// <summary>
        /// Gets or sets the standard addresses.
        /// </summary>
        AddressDetails StandardAddresses { get; set; }

        /// <summary>
        /// Gets or sets the Postal Address.
        /// </summary>
        Address3 PostalAddress { get; set; }

        /// <summary>
        /// Gets or sets the Residential Address.
        /// </summary>
        Address3 ResidentialAddress { get; set; }

        /// <summary>
        /// Gets the Alternate Address.
        /// </summary>
        Address3 AlternateAddress { get; }

        /// <summary>
        /// Deletes the contact details of the given type.
        /// </summary>
        /// <param name="state">The contact type.</param>
        /// <returns> An awaitable task. </returns>
        Task DeleteAsync(ContactType state);

        /// <summary>
        /// Update person SMS state by sending membership service provider API request.
        /// </summary>
        /// <param name="smsEnabled"> Changing switch state to on or off. </param>
        /// <returns> An awaitable task to change multi channel opt-ins. </returns>
        Task UpdateSmsState(bool smsEnabled);

        /// <summary>
        /// Sends request to update the communication preferences.
        /// </summary>
        /// <param name="commsPref"> Communication preferences details. </param>
        /// <returns> An awaitable task. </returns>
        Task SubmitCommsPrefAsync(CommunicationPreferences commsPref);

        /// <summary>
        /// Returns communications preferences topics that are
        /// essential for regulatory and service communications.
        /// </summary>
        System.Collections.Generic.IEnumerable<CommunicationTopic> EssentialInformation { get; }

        /// <summary>
        /// Returns communications preferences topics that are for marketing purposes.
        /// </summary>
        System.Collections.Generic.IEnumerable<CommunicationTopic> MarketingTopics { get; }

        /// <summary>
        /// Returns Service Communications communications preferences preference.
        /// </summary>
        ServiceCommunicationGroup ServiceCommunications { get; }
    }
}
