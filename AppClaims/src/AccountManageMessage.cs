/*
 * Message types built on MessageBase: AccountManageMessage carries an AccountManageAction and uses
 * the base's parameterless constructor with no invoker, while RawMessage and RawValueMessage only
 * forward an invoker to the base.
 */
using Bravavel.Mobile.MyBravavel.Core.Services.AccountManagement;

namespace App.Claims
{
    internal sealed class AccountManageMessage : MessageBase
    {
        private readonly AccountManageAction action;

        public AccountManageAction AccountAction => action;

        public AccountManageMessage(AccountManageAction action)
        {
            this.action = action;
        }
    }
    internal sealed class RawMessage : MessageBase
    {
        public RawMessage(object invoker)
            : base(invoker)
        {
        }
    }
    internal sealed class RawValueMessage : MessageBase
    {
        public RawValueMessage(object invoker)
            : base(invoker)
        {
        }
    }
}
