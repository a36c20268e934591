/*
 * Kinds of redirect item; zero, the default, is Undefined.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Model
{
  public enum RedirectItemType
  {
    Undefined = 0,
    PaymentItem = 1,
  }
}
