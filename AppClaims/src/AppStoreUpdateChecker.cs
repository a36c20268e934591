using System;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;

namespace App.Claims
{
    /// <summary>
    /// Responsible for prompting the user if they are running an outdated version.
    /// </summary>
    /// <seealso cref="IUpdateChecker" />
    public abstract class AppStoreUpdateChecker : IUpdateChecker, IDisposable
    {
        private readonly Lazy<IDialogService> dialogService;
        private readonly Lazy<ISecureKeyStore> keyStore;
        private int initiateLock;

        /// <summary>
        /// A timespan after which an update is required.
        /// </summary>
        private static readonly TimeSpan UpdateInterval = TimeSpan.FromDays(14);

        /// <summary>
        /// Initializes a new instance of the <see cref="AppStoreUpdateChecker" /> class.
        /// </summary>
        /// <param name="dialogService">The dialog service.</param>
        /// <param name="keyStore">The key store.</param>
        protected AppStoreUpdateChecker(Lazy<IDialogService> dialogService, Lazy<ISecureKeyStore> keyStore)
        {
            this.dialogService = dialogService;
            this.keyStore = keyStore;
        }

        /// <inheritdoc />
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Check for app updates.
        /// <para>
        /// Show the user a message and a link to the appstore (android)
        /// or will perform an in-app update (android) if:
        /// <list type="number">
        /// <item>
        /// possible/respects our time interval
        /// </item>
        /// <item>
        /// true when store has a new major build of app
        /// </item>
        /// </list>
        /// </para>
        /// <para>Note that to actually check for a major update, the inheriting class must
        /// implement <seealso cref="AppStoreUpdateChecker.DoesNeedUpdateAsync" /></para>
        /// </summary>
        public async Task<bool> CheckForUpdateAsync()
        {
            // A false result here means no update is needed. Any path after this point returns
            // true, except when another prompt is already running.
            if (!await this.DoesNeedUpdateAsync())
            {
                return false;
            }

            // The update is still needed, so this returns true even though the member is not asked
            // yet.
            if (!await this.IsTimeToCheckAsync())
            {
                return true;
            }

            // Only one prompt may run at a time. A caller that loses this race gets false, even
            // though an update is needed.
            if (Interlocked.CompareExchange(ref this.initiateLock, 1, 0) != 0)
            {
                return false;
            }

            try
            {
                // Declining still counts as needing an update. The time of the prompt is recorded
                // either way.
                if (!await this.ShouldUpdateAsync())
                {
                    return true;
                }

                await this.StartUpdateFlowAsync();
            }
            finally
            {
                // This runs in the finally block, so the lock is released even when the dialog or
                // the update flow throws. Without it, no later call could prompt again.
                Interlocked.Exchange(ref this.initiateLock, 0);
            }

            return true;
        }

        /// <summary>
        /// Determines whether this instance needs an update.
        /// <para>
        /// True when there is a new major build of the app
        /// </para>
        /// </summary>
        /// <returns><c>true</c> if this instance needs an update; otherwise, <c>false</c>.</returns>
        public abstract Task<bool> DoesNeedUpdateAsync();

        /// <summary>
        /// Starts the update flow.
        /// </summary>
        protected abstract Task StartUpdateFlowAsync();

        /// <summary>
        /// Releases resources held by this instance.
        /// </summary>
        /// <param name="disposing"><c>true</c> when called from <see cref="Dispose()" />.</param>
        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Is it time to perform an update check?
        /// </summary>
        private async Task<bool> IsTimeToCheckAsync()
        {
            var lastCheck = await this.keyStore.Value.GetDateTimeAsync(ResourceStrings.GetString(45036));

            // if there's no record of a previous check, then do it now
            if (lastCheck == null)
            {
                return true;
            }

            var now = DateTime.UtcNow;
            // The comparison is strict. A check exactly 14 days after the last one is not yet due,
            // while one at 14 days and 1 second is.
            return (now - lastCheck) > UpdateInterval;
        }

        /// <summary>
        /// Should we update the app.
        /// </summary>
        private async Task<bool> ShouldUpdateAsync()
        {
            // The dialog reports the member's choice through a callback. This source turns that
            // callback into an awaitable result.
            var completionSource = new TaskCompletionSource<bool>();

            await this.dialogService.Value.ShowMessage(
                AppResources.AppStoreVersionUpgradeMessage,
                AppResources.AppStoreVersionUpgradeTitle,
                AppResources.AppStoreVersionUpgradeConfirm,
                AppResources.AppStoreVersionUpgradeCancel,
                result => completionSource.SetResult(result));

            // This waits until the callback fires. If the callback never runs, this call never
            // finishes and the lock stays held.
            var shouldUpdate = await completionSource.Task;
            // The time is saved only after the member has answered, and it is saved in UTC to
            // match the comparison above.
            await this.keyStore.Value.SaveDateTimeAsync(ResourceStrings.GetString(44909), DateTime.UtcNow);

            return shouldUpdate;
        }
    }
}
