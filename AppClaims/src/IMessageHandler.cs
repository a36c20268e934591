/*
 * Generic interface over a message type T, with no members declared.
 */
namespace App.Claims
{
    public interface IMessageHandler<T>
    {
    }
}
