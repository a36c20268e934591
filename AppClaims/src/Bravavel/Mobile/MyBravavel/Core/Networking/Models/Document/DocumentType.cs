/*
 * Document kinds; TaxStatement is 0, the default value.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Document
{
    public enum DocumentType
    {
        TaxStatement = 0,
        RateReview = 1,
        Other = 2
    }
}
