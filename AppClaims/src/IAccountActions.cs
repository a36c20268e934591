/*
 * Empty marker interface that the account service interfaces derive from.
 */
namespace App.Claims
{
    public interface IAccountActions
    {
    }
}
