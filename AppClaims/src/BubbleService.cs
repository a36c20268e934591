/*
 * Shows a floating bubble through FloatViewManager, keeps it on screen for a timed fade-out, and
 * hides it when it is tapped, when the manager reports it active, or when the chat overlay sheet
 * is open. Initialise subscribes to the manager's two events and DisposeInternal removes the same
 * handlers. One shared cancellation token source ties the work together: each show, hide and
 * keep-alive cancels the running fade sequence first, so only the newest sequence can fade or hide
 * the bubble. All view calls are sent to the main thread.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Microsoft.Maui.ApplicationModel;

namespace App.Claims
{
    /// <inheritdoc/>
    public class BubbleService : BubbleServiceBase
    {
        /// <summary>
        /// Belongs to the current keep-alive sequence and is replaced each time one starts.
        /// </summary>
        private CancellationTokenSource cancellationTokenSourceForBubble;
        /// <summary>
        /// Chooses which of two announcement strings is read; it is false until the first announced
        /// show and stays true afterwards.
        /// </summary>
        private bool hasShownTooltipForAlterNotification;

        /// <summary>
        /// Initializes a new instance of the <see cref="BubbleService" /> class.
        /// </summary>
        /// <param name="analyticsTracker">Defines the <see cref="IAnalyticsTracker" />.</param>
        /// <param name="sharedMessenger">Defines the <see cref="ISharedMessenger" />.</param>
        public BubbleService(Lazy<IAnalyticsTracker> analyticsTracker, Lazy<ISharedMessenger> sharedMessenger)
            : base(analyticsTracker, sharedMessenger)
        {
        }

        /// <inheritdoc/>
        protected override void Initialise()
        {
            base.Initialise();
            // These handlers must be removed in DisposeInternal, otherwise the events keep calling
            // into a disposed service.
            FloatViewManager.Instance.Clicked += this.OnStatusUpdateCompleted;
            FloatViewManager.Instance.ActiveChanged += this.OnNotificationStatusChanged;
        }

        /// <inheritdoc/>
        protected override void DisposeInternal()
        {
            base.DisposeInternal();
            FloatViewManager.Instance.Clicked -= this.OnStatusUpdateCompleted;
            FloatViewManager.Instance.ActiveChanged -= this.OnNotificationStatusChanged;
        }

        /// <inheritdoc/>
        protected override INavigationService GetNavigationService()
        {
            return ContainerBootstrap.Container.Resolve<INavigationService>();
        }

        /// <inheritdoc/>
        protected override async Task ShowBubbleInternalAsync(int? text, bool hasToBeCalledBack)
        {
            // Without a current activity there is nothing to host the bubble or supply resources,
            // so the call does nothing.
            if (Microsoft.Maui.ApplicationModel.Platform.CurrentActivity == null)
            {
                return;
            }

            // Cancels a pending fade so it cannot hide the bubble that is about to be shown.
            this.cancellationTokenSourceForBubble?.Cancel();
            // While the chat overlay sheet is open, the bubble is hidden instead of shown and no
            // keep-alive starts.
            if (this.HideBubbleIfShown())
            {
                await MainThread.InvokeOnMainThreadAsync(FloatViewManager.Instance.Hide);
                return;
            }

            await MainThread.InvokeOnMainThreadAsync(() => FloatViewManager.Instance.Show(text));
            // Started before the announcement and awaited after it, so when hasToBeCalledBack is
            // true the announcement is read while the bubble is still shown.
            Task keepAliveTask = this.KeepBubbleAliveAsync();
            if (hasToBeCalledBack)
            {
                // The lookup yields null if the activity, context or resources are missing.
                string announcement = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity?.ApplicationContext?.Resources?.GetString(this.hasShownTooltipForAlterNotification ? 2131952894 : 2131952465);
                await MainThread.InvokeOnMainThreadAsync(() =>
                {
                    Android.Views.ViewGroup floatingRootView = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity?.GetBubbleRootView();
                    if (floatingRootView == null)
                    {
                        return;
                    }

                    floatingRootView.AnnounceForAccessibility(announcement);
                });
                // Set even when no root view was found and nothing was announced.
                this.hasShownTooltipForAlterNotification = true;
            }

            // This task therefore finishes only when the whole sequence ends or is cancelled,
            // which can take about six minutes.
            await keepAliveTask;
        }

        /// <inheritdoc/>
        protected override async Task HideBubbleInternalAsync()
        {
            // Stops a running keep-alive so it cannot fade the bubble after it has been hidden.
            this.cancellationTokenSourceForBubble?.Cancel();
            if (FloatViewManager.Instance.IsShown)
            {
                await MainThread.InvokeOnMainThreadAsync(FloatViewManager.Instance.Hide);
            }
        }

        /// <summary>
        /// Runs this timeline: full opacity, half opacity after one minute, zero after five more
        /// minutes, then hide. Cancellation at any step ends it quietly. It returns at once if the
        /// bubble is not shown.
        /// </summary>
        private async Task KeepBubbleAliveAsync()
        {
            // Prevents two timelines from running at the same time.
            this.cancellationTokenSourceForBubble?.Cancel();
            if (!FloatViewManager.Instance.IsShown)
            {
                return;
            }

            this.cancellationTokenSourceForBubble = new CancellationTokenSource();
            // Restores full opacity, for example after an earlier sequence left the bubble at 0.5.
            await MainThread.InvokeOnMainThreadAsync(() => FloatViewManager.Instance.FadeToAsync(1f, null));
            long fadeDuration = 500L;
            try
            {
                // Captured locally because a later call can replace the field, and this sequence
                // must keep checking its own token.
                CancellationToken cancellationToken = this.cancellationTokenSourceForBubble.Token;
                await Task.Delay(TimeSpan.FromMinutes(1), cancellationToken);
                // The fade calls take no token, so a cancellation that arrives during a fade is
                // caught at the next check.
                cancellationToken.ThrowIfCancellationRequested();
                await MainThread.InvokeOnMainThreadAsync(() => FloatViewManager.Instance.FadeToAsync(0.5f, fadeDuration));
                cancellationToken.ThrowIfCancellationRequested();
                await Task.Delay(TimeSpan.FromMinutes(5), cancellationToken);
                cancellationToken.ThrowIfCancellationRequested();
                await MainThread.InvokeOnMainThreadAsync(() => FloatViewManager.Instance.FadeToAsync(0f, fadeDuration));
                cancellationToken.ThrowIfCancellationRequested();
                // This hide cancels the current source, which has no effect because no check
                // follows.
                await this.HideBubbleInternalAsync();
            }
            catch (OperationCanceledException)
            {
                // NOTE: This is to ignore the exception when the cancellation token request is triggered
            }
        }

        private bool HideBubbleIfShown()
        {
            // Returns true only when the activity is MainActivity and the fragment tagged
            // "overlaySheet" is a ChatFragment.
            if (Microsoft.Maui.ApplicationModel.Platform.CurrentActivity is MainActivity hostActivity &&
                     hostActivity.SupportFragmentManager.FindFragmentByTag("overlaySheet") is ChatFragment)
            {
                return true;
            }

            return false;
        }

        private void OnNotificationStatusChanged(object sender, bool receivedNotificaiton)
        {
            if (!FloatViewManager.Instance.IsShown)
            {
                return;
            }

            // Runs in the background so the handler returns at once. A true value hides the
            // bubble; a false value restarts the timeline from full opacity.
            _ = Task.Run(async () =>
            {
                if (receivedNotificaiton)
                {
                    await this.HideBubbleInternalAsync();
                }
                else
                {
                    await this.KeepBubbleAliveAsync();
                }
            });
        }

        private async void OnStatusUpdateCompleted(object sender, EventArgs e)
        {
            // Hides the bubble before LaunchScreen runs.
            await this.HideBubbleInternalAsync();
            this.LaunchScreen();
        }
    }
}
