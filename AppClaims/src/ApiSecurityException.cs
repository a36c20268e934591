/*
 * A plain exception type that carries only a message.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Networking
{
    public class ApiSecurityException : System.Exception
    {
        public ApiSecurityException(string message)
            : base(message)
        {
        }
    }
}
