/*
 * Reacts to certificate pinning reports by logging a SecurityException and forcing a logout, and
 * to EmptyMessage by forcing a logout and showing an error snackbar. Start stores this monitor in
 * a static slot and registers for EmptyMessage; derived classes call the static
 * ReportPinningOutcome, which forwards to whichever monitor last called Start, or drops the report
 * if none has. Reports run on the thread pool, logging first and then logging out. Dispose or the
 * finalizer unregisters the handler and clears the static slot only if it still points at this
 * monitor.
 */
using System;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using CommunityToolkit.Mvvm.Messaging;

namespace App.Claims
{
    internal abstract class CertificatePinningMonitor : ISessionStarter, IDisposable
    {
        /// <summary>
        /// A message within 30 seconds of the last shown snackbar shows none; with one shown at 0
        /// s, a message at 10 s is skipped and one at 35 s shows.
        /// </summary>
        private static readonly TimeSpan DialogCooldown = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Shared by every monitor; the last one to call Start receives all reports.
        /// </summary>
        private static CertificatePinningMonitor? instance;
        private readonly Lazy<ISessionService> logoutService;
        private readonly Lazy<IUserFeedbackService> userNotifications;
        private readonly Lazy<IExceptionLogger> exceptionManager;
        private readonly Lazy<IMessenger> messenger;
        /// <summary>
        /// Starts at the default DateTime, so the first message always passes the cooldown check.
        /// </summary>
        private DateTime lastDialogShown;

        protected CertificatePinningMonitor(
            Lazy<ISessionService> logoutService,
            Lazy<IUserFeedbackService> userNotifications,
            Lazy<IExceptionLogger> exceptionManager,
            Lazy<IMessenger> messenger)
        {
            this.logoutService = logoutService;
            this.exceptionManager = exceptionManager;
            this.userNotifications = userNotifications;
            this.messenger = messenger;
        }

        public enum PinningOutcome
        {
            Valid = 0,
            Invalid = 1,
        }

        ~CertificatePinningMonitor()
        {
            Cleanup();
        }

        public void Start()
        {
            instance = this;
            // Registration is keyed to this instance, which is what Cleanup later removes.
            messenger.Value.Register<EmptyMessage>(this, (_, _) =>
            {
                DebounceDialogAndUnregister();
            });
        }

        public void Dispose()
        {
            Cleanup();
            GC.SuppressFinalize(this);
        }

        protected static void ReportPinningOutcome(PinningOutcome outcome)
        {
            // Read once into a local so a concurrent Cleanup clearing the static cannot null it
            // between the check and the call.
            CertificatePinningMonitor? handler = instance;
            if (handler is null)
            {
                return;
            }

            handler.HandleOnBackground(outcome);
        }

        private void HandleOnBackground(PinningOutcome outcome)
        {
            // The task is discarded, so the caller returns at once without waiting for logging or
            // logout.
            _ = Task.Run(() => HandleInternal(outcome));
        }

        private void DebounceDialogAndUnregister()
        {
            // Logout is started without waiting, so the snackbar check runs straight away.
            _ = Task.Run(LogoutOnMainThread).ConfigureAwait(false);
            DebounceDialog();
        }

        private void DebounceDialog()
        {
            // Uses <=, so a message exactly 30 seconds after the last snackbar is still
            // suppressed.
            if (DateTime.UtcNow - lastDialogShown <= DialogCooldown)
            {
                return;
            }

            lastDialogShown = DateTime.UtcNow;
            ShowDialog();
        }

        private void ShowDialog()
        {
            var message = AppResources.CertificatePinningError;
            userNotifications.Value.ShowSnackBar(message, SnackBarStyle.Error, null, null, false);
        }

        private async Task HandleInternal(PinningOutcome outcome)
        {
            // Logging completes before the forced logout begins.
            await LogPinningOutcomeAsync(outcome);
            await ForceLogoutAsync(BenefitType.Maternity);
        }

        private async Task ForceLogoutAsync(BenefitType reason)
        {
            await logoutService.Value.ForceLogoutAsync(reason);
        }

        private async Task LogPinningOutcomeAsync(PinningOutcome outcome)
        {
            var message = ConvertReasonToMessage(outcome);
            await exceptionManager.Value.LogHandledExceptionAsync(new SecurityException(message));
        }

        private string ConvertReasonToMessage(PinningOutcome outcome)
        {
            // Only Invalid gets the host-name text; Valid and any other value return the
            // pinning-failure text.
            switch (outcome)
            {
                case PinningOutcome.Invalid:
                    return Constants.HostNameVerificationFailed;
                default:
                    return Constants.CertificatePinningFailed;
            }
        }

        private void Cleanup()
        {
            messenger.Value.Unregister<EmptyMessage>(this);
            // Clears the static, if it still refers to this monitor, so reports after disposal are ignored.
            Interlocked.CompareExchange(ref instance, null, this);
        }

        private async Task LogoutOnMainThread()
        {
            // Errors from the logout are logged here instead of escaping the discarded task.
            try
            {
                await logoutService.Value.ForceLogoutAsync(BenefitType.Podiatry);
            }
            catch (Exception ex)
            {
                await exceptionManager.Value.LogHandledExceptionAsync(ex);
            }
        }
    }
}
