/*
 * Six notification kinds whose underlying values run from 0 to 5 in declaration order.
 */
namespace App.Claims
{
    public enum NotificationKind
    {
        Option1,
        Option2,
        Option3,
        Option4,
        Option5,
        Option6,
    }
}
