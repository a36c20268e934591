/*
 * Turns a desired debit date into the first day of its month, never earlier than the first of the
 * current month.
 */
using System;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;

namespace App.Claims
{
    internal static class PaymentExtensions
    {
        public static DateTime GetEffectiveMonthFromDesiredPaymentDebitDate(DateTime desiredDebitDate, DateTime utcNow, PaymentFrequencyType? frequency, bool isOneOff)
        {
            var desiredMonth = new DateTime(desiredDebitDate.Year, desiredDebitDate.Month, 1);
            var currentMonth = new DateTime(utcNow.Year, utcNow.Month, 1);
            // For example, a desired 15 March with now 10 May gives 1 May, and a desired 20 July
            // gives 1 July.
            return desiredMonth < currentMonth ? currentMonth : desiredMonth;
        }
    }
}
