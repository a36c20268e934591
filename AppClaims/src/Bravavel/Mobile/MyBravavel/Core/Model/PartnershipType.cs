/*
 * Partnership tiers; None is 4, so a zero default reads as MembersFirstPlatinum.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Model
{
  public enum PartnershipType
  {
    MembersFirstPlatinum = 0,
    MembersFirst = 1,
    MembersFirstUltimate = 2,
    Partner = 3,
    None = 4,
  }
}
