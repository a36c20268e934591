/*
 * Load state of a page: Idle at zero, then Loading and Loaded.
 */
namespace App.Claims
{
    internal enum PageLoadState
    {
        Idle,
        Loading,
        Loaded,
    }
}
