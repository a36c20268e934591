/*
 * How often a reminder repeats: daily, weekly, monthly or yearly.
 */
namespace App.Claims
{
    public enum ReminderInterval
    {
        Daily = 0,
        Weekly = 1,
        Monthly = 2,
        Yearly = 3,
    }
}
