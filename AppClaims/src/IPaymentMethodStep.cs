namespace App.Claims
{
    /// <summary>
    /// Payment method interface.
    /// </summary>
    internal interface IPaymentMethodStep : IClaimFlowStep
    {
        /// <summary>
        /// Gets or sets the chosen payment method.
        /// </summary>
        Bravavel.Mobile.MyBravavel.Core.ViewModels.PaymentMethod PaymentMethod { get; set; }

        /// <summary>
        /// Gets or sets account name.
        /// </summary>
        string AccountName { get; set; }

        /// <summary>
        /// Gets or sets account number.
        /// </summary>
        string AccountNumber { get; set; }

        /// <summary>
        /// Gets or sets account BSB.
        /// </summary>
        string AccountBsb { get; set; }

        /// <summary>
        /// Gets or sets bank name.
        /// </summary>
        string BankName { get; set; }

        /// <summary>
        /// Gets or sets cheque send to address.
        /// </summary>
        string ChequeSendToAddress { get; set; }
    }
}
