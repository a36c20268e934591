/*
 * Six lifecycle stages in order from Created to Destroyed, with implicit values 0 to 5.
 */
namespace App.Claims
{
#pragma warning disable SA1602 // Enumeration items should be documented
    /// <summary>
    /// Lifecycle stage.
    /// </summary>
    public enum LifecycleStage
    {
        Created,
        Started,
        Resumed,
        Paused,
        Stopped,
        Destroyed,
    }
}
