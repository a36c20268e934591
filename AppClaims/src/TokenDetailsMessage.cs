/*
 * Payload message carrying token details; the constructor is private, so instances come only from
 * From, which passes its argument through unchanged, null included.
 */
using Bravavel.Mobile.MyBravavel.Core.Model.Auth;

namespace App.Claims
{
    internal sealed class TokenDetailsMessage : PayloadHolder
    {
        private readonly BffApiTokenDetails authResult;

        private TokenDetailsMessage(BffApiTokenDetails authResult)
        {
            this.authResult = authResult;
        }

        public static TokenDetailsMessage From(BffApiTokenDetails newAuthResult)
        {
            return new TokenDetailsMessage(newAuthResult);
        }

        public BffApiTokenDetails TokenDetails => this.authResult;
    }
}
