/*
 * Selects which kind of content a popup screen shows; String is zero.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Services.DialogService
{
    public enum PopupScreenType
    {
        String,
        Exclusions,
        CoPayment,
    }
}
