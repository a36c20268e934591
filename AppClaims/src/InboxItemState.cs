/*
 * Lifecycle states of an inbox item, from Created through Deleted.
 */
namespace App.Claims
{
    public enum InboxItemState
    {
        Created = 0,
        Read = 1,
        Archived = 2,
        Deleted = 3,
    }
}
