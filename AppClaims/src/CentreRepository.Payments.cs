/*
 * Adds two payment helpers to the centre repository.
 */
using System;
using System.Threading.Tasks;

namespace App.Claims
{
    internal sealed partial class CentreRepository : IPaymentService, IDisposable
    {
        /// <summary>
        /// The update button is hidden whenever payment details exist.
        /// </summary>
        private bool ShouldHideUpdateButton(PaymentDetails2 details) => details != null;

        /// <summary>
        /// Ignores the month and year arguments and calls the parameterless overload.
        /// </summary>
        private Task<PaymentDetails2> EnsureTokenValidationOrRefreshAsync(int allowableMonths, int? year, int? month) => this.EnsureTokenValidationOrRefreshAsync();
    }
}
