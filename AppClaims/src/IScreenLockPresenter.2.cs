namespace App.Claims
{
    /// <summary>
    /// Presents the screen lock.
    /// </summary>
    public interface IScreenLockPresenter
    {
        /// <summary>
        /// Gets a value indicating whether the screen lock is being presented.
        /// </summary>
        bool IsPresentingScreenLock { get; }
    }
}
