/*
 * Plain record of a payment outcome in public fields: success flag, transaction and receipt ids,
 * account, plan, option, dates, amount and recurrence.
 */
using System;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;

namespace App.Claims {

  internal sealed class PaymentRequest2 {
    public bool isSuccessful;
    public string transactionId;
    public string receiptNumber;
    public PaymentOptionMethod paymentAccount;
    public ResultFlag paymentPlan;
    public PaymentOption paymentOption;
    public DateTime paymentDate;
    /// <summary>
    /// Nullable, unlike paymentDate, so it can stay unset.
    /// </summary>
    public DateTime?
        scheduledDate;
    public decimal amount;
    public PaymentRejectionReason?
        rejectionReason;
    public bool isRecurring;
  }
}
