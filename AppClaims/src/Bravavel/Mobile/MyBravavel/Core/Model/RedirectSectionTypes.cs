/*
 * Sections a redirect can point at; the zero default is InfoSection, not an unset value.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Model
{
  public enum RedirectSectionTypes
  {
    InfoSection = 0,
    AccountSection = 1,
    CoverSection = 2,
    EstimatesSection = 3,
    OffersSection = 4,
    PaymentSection = 5,
  }
}
