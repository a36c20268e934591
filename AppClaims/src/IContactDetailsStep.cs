namespace App.Claims
{
    using Bravavel.Mobile.MyBravavel.Core.ViewModels;

    /// <summary>
    /// Contact information interface.
    /// </summary>
    internal interface IContactDetailsStep : IClaimFlowStep
    {
        /// <summary>
        /// Gets or sets address id.
        /// </summary>
        long? AddressId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is overseas address.
        /// </summary>
        bool IsAddressOverseas { get; set; }

        /// <summary>
        /// Gets or sets the contact address.
        /// </summary>
        string Address { get; set; }

        /// <summary>
        /// Gets or sets phone contact number.
        /// </summary>
        string PhoneContactNumber { get; set; }

        /// <summary>
        /// Gets or sets phone number type.
        /// </summary>
        PhoneNumber PhoneNumberType { get; set; }

        /// <summary>
        /// Gets or sets email address.
        /// </summary>
        string EmailAddress { get; set; }

        /// <summary>
        /// Gets or sets a value indicating if this modality has an invoice.
        /// </summary>
        bool HasInvoice { get; set; }
    }
}
