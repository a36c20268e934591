/*
 * Message that carries one AccountManageAction, set at construction and read back through Action.
 */
using Bravavel.Mobile.MyBravavel.Core.Services.AccountManagement;

namespace App.Claims
{
    internal sealed class AccountActionMessage : PayloadHolder
    {
        private readonly AccountManageAction actionType;

        public AccountActionMessage(AccountManageAction action)
        {
            this.actionType = action;
        }

        public AccountManageAction Action => this.actionType;
    }
}
