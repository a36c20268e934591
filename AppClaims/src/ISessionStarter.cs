/*
 * Internal contract with a single synchronous Start method and nothing else.
 */
namespace App.Claims
{
    internal interface ISessionStarter
    {
        void Start();
    }
}
