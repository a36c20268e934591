using System;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;

namespace App.Claims
{
    internal static class PaymentBusinessLogic
    {
        // The picker may move through the rest of the current calendar year.
        public static int? GetAllowableNavigationMonths(DateTime utcNow) => 13 - utcNow.Month;

        public static DateTime FigureOutPaymentDate(DateTime desiredDate, int minimumDays, DateTime utcNow, PaymentFrequencyType frequency)
        {
            var earliest = utcNow.Date.AddDays(minimumDays);
            return desiredDate.Date < earliest ? earliest : desiredDate.Date;
        }
    }
}
