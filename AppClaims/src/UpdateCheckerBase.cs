/*
 * Decides whether an app-store upgrade prompt is due and, if the user accepts, runs a
 * platform-specific update flow. CheckForUpdateAsync first asks the subclass whether an update is
 * needed. It then reads a stored timestamp to skip prompting inside a fourteen-day window. Finally
 * it uses an interlocked flag so only one prompt runs at a time. Subclasses supply
 * DoesNeedUpdateAsync and StartUpdateFlowAsync, and the dialog and storage services are resolved
 * lazily on first use.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Resources;

namespace App.Claims
{
    /// <inheritdoc cref="IUpdateChecker"/>
    public abstract class UpdateCheckerBase : IUpdateChecker, IDisposable
    {
        private readonly Lazy<IDialogService> dialogService;
        private readonly Lazy<IStorageService> preferences;

        /// <summary>
        /// Zero means no prompt is running and one means a prompt or update flow is in progress; it
        /// is changed only through Interlocked, so concurrent callers see a consistent value.
        /// </summary>
        private int monitorUpdateRunningSemaphore = 0;

        private static readonly TimeSpan reminderInterval = TimeSpan.FromDays(14);

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateCheckerBase"/> class.
        /// </summary>
        /// <param name="dialogService">Dialog service.</param>
        /// <param name="preferences">Preferences service.</param>
        protected UpdateCheckerBase(Lazy<IDialogService> dialogService, Lazy<IStorageService> preferences)
        {
            this.dialogService = dialogService;
            this.preferences = preferences;
        }

        /// <summary>
        /// Releases resource.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <inheritdoc cref="IUpdateChecker.DoesNeedUpdateAsync"/>
        public abstract Task<bool> DoesNeedUpdateAsync();

        /// <inheritdoc cref="IUpdateChecker.CheckForUpdateAsync"/>
        public async Task<bool> CheckForUpdateAsync()
        {
            if (!(await this.DoesNeedUpdateAsync()))
            {
                return false;
            }

            // Inside the reminder window an update is still reported as needed, but no prompt is
            // shown.
            if (await this.IsWithinReminderWindowAsync())
            {
                return true;
            }

            // Atomically switches the flag from 0 to 1; a caller that finds it already at 1 skips
            // prompting and gets false.
            if (Interlocked.CompareExchange(ref this.monitorUpdateRunningSemaphore, 1, 0) == 0)
            {
                try
                {
                    if (await this.PromptUserAsync())
                    {
                        await this.StartUpdateFlowAsync();
                    }
                }
                finally
                {
                    // Reset in finally, so an exception from the dialog or update flow cannot
                    // leave the flag stuck at 1 and block every later prompt.
                    Interlocked.Exchange(ref this.monitorUpdateRunningSemaphore, 0);
                }

                // Returned whether the user accepted or declined.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Performs the actual ui flow launch for each platform.
        /// </summary>
        /// <returns>A <see cref="Task"/> that can be awaited until the flow is fully completed.</returns>
        protected abstract Task StartUpdateFlowAsync();

        /// <summary>
        /// Releases resource.
        /// </summary>
        /// <param name="disposing">Whether the runtime is disposing.</param>
        protected virtual void Dispose(bool disposing)
        {
        }

        private async Task<bool> PromptUserAsync()
        {
            // Turns the callback-based dialog into an awaitable result; the value is whatever the
            // dialog passes to the callback.
            var completion = new TaskCompletionSource<bool>();
            await this.dialogService.Value.ShowMessage(
                AppResources.AppStoreVersionUpgradeMessage,
                AppResources.AppStoreVersionUpgradeTitle,
                AppResources.AppStoreVersionUpgradeConfirm,
                AppResources.AppStoreVersionUpgradeCancel,
                (useCurrent) => completion.SetResult(useCurrent));

            var updateNow = await completion.Task;

            // Records the prompt time whether the user accepted or declined.
            await this.preferences.Value.SaveDateTimeAsync(StringTable3.Get(52394), DateTime.UtcNow);

            return updateNow;
        }

        private async Task<bool> IsWithinReminderWindowAsync()
        {
            var lastPromptTime = await this.preferences.Value.GetDateTimeAsync("NextCheckForUpdateTime");
            // With no stored time the method reports being outside the window, so prompting can
            // proceed.
            if (lastPromptTime == null)
            {
                return false;
            }

            var currentDateTime = DateTime.UtcNow;
            var timeElapsedSinceLastShowTime = (currentDateTime - lastPromptTime);

            // For example, a prompt 10 days ago gives 10 days elapsed, which is not above 14, so
            // the method returns true (inside the window); at exactly 14 days it still returns
            // true, and at 15 days it returns false.
            var needsToShowUpdate = timeElapsedSinceLastShowTime > UpdateCheckerBase.reminderInterval;

            return !needsToShowUpdate;
        }
    }
}
