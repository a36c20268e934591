/*
 * Controls an Android floating bubble through the FloatViewManager singleton: it shows the bubble
 * unless the chat fragment is present, hides it, and runs an idle cycle that dims and then hides
 * it. Initialise subscribes to the manager's click and visibility events, and DisposeInternal
 * removes them, so the two calls bracket the presenter's lifetime. Each show, hide or new idle
 * cycle cancels the token source in initBubbbleTimer, so an earlier cycle stops at its next token
 * check. All view calls are marshalled to the main thread.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.ApplicationModel;

namespace App.Claims
{
    public class BubblePresenter : BubblePresenterBase
    {
        /// <summary>
        /// Holds the token source of the current idle cycle; each new cycle replaces it, and show,
        /// hide and fade cancel it.
        /// </summary>
        private CancellationTokenSource initBubbbleTimer;

        /// <summary>
        /// Starts false and becomes true after the first announcing show, which makes later
        /// announcements use the other string resource.
        /// </summary>
        private bool shownAccessbilityMessage;

        public BubblePresenter(Lazy<IAnalyticsService> analyticsServiceLazy, Lazy<IMessenger> messengerLazy)
            : base(analyticsServiceLazy, messengerLazy)
        {
        }

        protected override void Initialise()
        {
            base.Initialise();

            FloatViewManager.Instance.Clicked += this.OnBubbleClicked;
            FloatViewManager.Instance.VisibilityChanged += this.OnBubbleStateChanged;
        }

        protected override void DisposeInternal()
        {
            base.DisposeInternal();

            FloatViewManager.Instance.Clicked -= this.OnBubbleClicked;
            FloatViewManager.Instance.VisibilityChanged -= this.OnBubbleStateChanged;
        }

        protected override IBackstackNavigationService GetNavigationService()
        {
            return ContainerBootstrap.Container.Resolve<IBackstackNavigationService>();
        }

        protected override async Task ShowBubbleInternalAsync(int? bubbleSize, bool announce)
        {
            // Cancelling first stops a running idle cycle from fading or hiding the bubble that is
            // about to be shown again.
            this.initBubbbleTimer?.Cancel();

            // When the chat fragment is present, the bubble is hidden instead, and neither the
            // idle cycle nor the announcement runs.
            if (this.IsChatScreenVisible())
            {
                await MainThread.InvokeOnMainThreadAsync(() =>
                {
                    FloatViewManager.Instance.Hide();
                });

                return;
            }

            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                FloatViewManager.Instance.Show(bubbleSize);
            });

            // The idle cycle runs on without being awaited, so the announcement below is not
            // delayed by it.
            _ = this.FadeBubbleWithDelayedAsync();

            if (!announce)
            {
                return;
            }

            var context = Platform.CurrentActivity?.ApplicationContext;
            // This is resolved before the switch to the main thread; if there is no current
            // activity or resources, the announcement text is null.
            var accessbilityAnomuncement = context?.Resources?.GetString(this.shownAccessbilityMessage ? 2131952855 : 2131952438);
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                Android.Views.ViewGroup rootView = Platform.CurrentActivity?.GetContentView();
                // Without a content view nothing is announced, but the flag below is still set.
                if (rootView is null)
                {
                    return;
                }

                rootView.AnnounceForAccessibility(accessbilityAnomuncement);
            });

            this.shownAccessbilityMessage = true;
        }

        protected override async Task HideBubbleInternalAsync()
        {
            // Hiding also stops the idle cycle, which itself ends by calling this method after its
            // final fade.
            this.initBubbbleTimer?.Cancel();

            if (!FloatViewManager.Instance.IsVisible)
            {
                return;
            }

            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                FloatViewManager.Instance.Hide();
            });
        }

        private bool IsChatScreenVisible()
        {
            // Only MainActivity is inspected, so any other current activity counts as the chat not
            // being visible.
            if (Platform.CurrentActivity is MainActivity mainActivity)
            {
                if (mainActivity.SupportFragmentManager.FindFragmentByTag(ChatFragment.TAG) is ChatFragment)
                {
                    return true;
                }
            }

            return false;
        }

        private void OnBubbleStateChanged(object sender, bool isVisible)
        {
            // Events that arrive while the manager reports the bubble as hidden are ignored.
            if (!FloatViewManager.Instance.IsVisible)
            {
                return;
            }

            // This runs off the event thread: a true flag hides the bubble, and a false flag
            // restarts the idle cycle.
            _ = Task.Run(async () =>
            {
                if (isVisible)
                {
                    await this.HideBubbleInternalAsync();
                }
                else
                {
                    await this.FadeBubbleWithDelayedAsync();
                }
            });
        }

        private async void OnBubbleClicked(object sender, EventArgs e)
        {
            // The bubble is hidden before navigation to the previous page begins.
            await this.HideBubbleInternalAsync();
            this.NavigateAndLogPreviousPage();
        }

        private async Task FadeBubbleWithDelayedAsync()
        {
            this.initBubbbleTimer?.Cancel();

            if (!FloatViewManager.Instance.IsVisible)
            {
                return;
            }

            // The source is created after the visibility check, so when the bubble is hidden the
            // old, already cancelled source stays in place.
            this.initBubbbleTimer = new CancellationTokenSource();

            // Opacity goes back to full first, so a bubble dimmed by an earlier cycle is restored.
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await FloatViewManager.Instance.FadeAsync(1f, null);
            });

            // This duration is shared by both timed fades below; the restoring fade above passes
            // null instead.
            long fadeDuration = 500L;

            try
            {
                var token = this.initBubbbleTimer.Token;

                // Traced with no cancellation: after 1 minute opacity drops to 0.5, after 5 more
                // minutes (6 in total) it drops to 0, and then the bubble is hidden.
                await Task.Delay(TimeSpan.FromMinutes(1), token);

                token.ThrowIfCancellationRequested();

                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    await FloatViewManager.Instance.FadeAsync(0.5f, fadeDuration);
                });

                token.ThrowIfCancellationRequested();

                await Task.Delay(TimeSpan.FromMinutes(5), token);

                token.ThrowIfCancellationRequested();

                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    await FloatViewManager.Instance.FadeAsync(0f, fadeDuration);
                });

                token.ThrowIfCancellationRequested();

                // This cancels the cycle's own token, which does no harm because it is the last
                // step.
                await this.HideBubbleInternalAsync();
            }
            catch (OperationCanceledException)
            {
                /* handle operatation cancelled. do nothing */
            }
        }
    }
}
