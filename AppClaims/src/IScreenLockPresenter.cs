/*
 * Reports whether a screen lock is being shown.
 */
namespace App.Claims
{
    public interface IScreenLockPresenter
    {
        bool IsPresentingScreenLock { get; }
    }
}
