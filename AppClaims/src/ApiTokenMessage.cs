/*
 * Message wrapping BffApiTokenDetails; the constructor is private, so Create is the only way to
 * build one from outside the class.
 */
using Bravavel.Mobile.MyBravavel.Core.Model.Auth;

namespace App.Claims
{
    internal sealed class ApiTokenMessage : MessageBase
    {
        private readonly BffApiTokenDetails _apiTokenDetails;

        public BffApiTokenDetails TokenDetails => _apiTokenDetails;

        private ApiTokenMessage(BffApiTokenDetails apiTokenDetails)
        {
            _apiTokenDetails = apiTokenDetails;
        }

        public static ApiTokenMessage Create(BffApiTokenDetails apiTokenDetails)
        {
            return new ApiTokenMessage(apiTokenDetails);
        }
    }
}
