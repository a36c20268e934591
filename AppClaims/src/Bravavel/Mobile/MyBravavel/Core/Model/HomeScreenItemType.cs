/*
 * Kinds of home-screen item, numbered from Header at 0 to Footer at 6.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Model
{
  public enum HomeScreenItemType
  {
    Header = 0,
    Urgent = 1,
    Caution = 2,
    Info = 3,
    Cover = 4,
    Standard = 5,
    Footer = 6,
  }
}
