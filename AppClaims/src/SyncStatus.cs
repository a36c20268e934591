/*
 * Whether syncing is enabled; Enabled is 0, the default value.
 */
namespace App.Claims
{
    internal enum SyncStatus
    {
        Enabled = 0,
        Disabled = 1,
    }
}
