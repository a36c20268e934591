/*
 * Holds a selected date and its bounds; nothing here enforces the range.
 */
using System;

namespace App.Claims {
  public sealed partial class DatePickerState {

    public DateTime MaximumDate {get;set;}
    public DateTime MinimumDate {get;set;}
    public DateTime SelectedDate {get;set;}
  }
}
