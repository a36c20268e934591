/*
 * Holds coverage and selected dates, with today's, outstanding and suggested amounts kept as
 * strings.
 */
using System;

namespace App.Claims {
  public sealed class PaymentSummary {
    public DateTime DateCoveredTo {get;set;}
    public DateTime SelectedDate {get;set;}
    public string PayTodayAmount {get;set;}
    public string OutstandingBalance {get;set;}
    public string AmountSuggested {get;set;}
  }
}
