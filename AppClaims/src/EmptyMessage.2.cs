/*
 * Message type that adds no members, carrying only what MessageBase holds.
 */
namespace App.Claims
{
    internal sealed class EmptyMessage : MessageBase
    {
    }
}
