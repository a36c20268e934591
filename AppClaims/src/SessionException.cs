/*
 * Exception type built from a message alone, with no inner exception.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Services.Session
{
    public class SessionException : System.Exception
    {
        public SessionException(string message)
            : base(message)
        {
        }
    }
}
