/*
 * Priority levels for chat work: Pending, Urgent or Background.
 */
namespace App.Claims
{
    internal enum ChatPriority
    {
        Pending = 0,
        Urgent = 1,
        Background = 2,
    }
}
