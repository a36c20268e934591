/*
 * Account management actions; None is 5, so an unset value is DeleteAccount, not None.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Services.AccountManagement
{
    public enum AccountManageAction
    {
        DeleteAccount,
        UpdatePassword,
        UpdateMobile,
        UpdateEmail,
        ExternalLogin,
        None,
    }
}
