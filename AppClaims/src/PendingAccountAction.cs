using Bravavel.Mobile.MyBravavel.Core.Services.AccountManagement;

namespace App.Claims
{
    /// <summary>
    /// The account action waiting for its web sign-in, as the other version's account session
    /// manager stores it (JSON in the secure key store). Written from its callers.
    /// </summary>
    public sealed class PendingAccountAction
    {
        public AccountManageAction Action { get; set; }

        public PendingActionStatus Status { get; set; }
    }

    /// <summary>
    /// The secure-store key under which the account session manager keeps the sign-in state of a
    /// pending account action. Written from its callers; only that class reads and writes it.
    /// </summary>
    internal static class AuthDetailsHelper
    {
        public const string DataStoreAccountManageType = "AccountManageType";
    }
}
