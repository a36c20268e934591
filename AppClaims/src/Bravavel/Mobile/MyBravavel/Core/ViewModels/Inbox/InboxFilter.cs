/*
 * Inbox filters; AllCommunications is zero and Other is 3.
 */
namespace Bravavel.Mobile.MyBravavel.Core.ViewModels.Inbox
{
    public enum InboxFilter
    {
        AllCommunications,
        TaxStatements,
        RateReviews,
        Other,
    }
}
