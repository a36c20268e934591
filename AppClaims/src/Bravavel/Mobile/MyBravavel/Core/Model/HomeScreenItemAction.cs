/*
 * Action tied to a home-screen item; zero, the default, is None.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Model
{
  public enum HomeScreenItemAction
  {
    None = 0,
    Close = 1,
    Navigate = 2,
  }
}
