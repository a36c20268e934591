/*
 * Ties the bubble to messenger traffic: an IndexedMessage shows it, passing Index as the size and
 * Highlighted as the announce flag, and a PayloadMessage hides it. Subclasses supply the
 * navigation service and the show and hide work. Registration happens in the constructor and is
 * removed by Dispose or by the finalizer.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Autofac;
using CommunityToolkit.Mvvm.Messaging;

namespace App.Claims
{
    /// <summary>
    /// Shows the chat bubble on an unread-messages count and hides it when the count is cleared.
    /// </summary>
    public abstract class BubblePresenterBase : IStartable, IDisposable
    {
        private readonly Lazy<IAnalyticsService> analyticsService;
        private readonly Lazy<IMessenger> messenger;

        protected BubblePresenterBase(Lazy<IAnalyticsService> analyticsService, Lazy<IMessenger> messenger)
        {
            this.analyticsService = analyticsService;
            this.messenger = messenger;
            // This is a virtual call from the constructor, so an Initialise override runs before
            // the subclass constructor body and can't rely on subclass fields.
            this.Initialise();
        }

        ~BubblePresenterBase()
        {
            this.DisposeInternal();
        }

        /// <summary>
        /// Autofac calls Start when the container is built; the wiring has already run in the
        /// constructor.
        /// </summary>
        public void Start()
        {
        }

        public void Dispose() => this.DisposeInternal();

        protected abstract IBackstackNavigationService GetNavigationService();

        protected abstract Task ShowBubbleInternalAsync(int? bubbleSize, bool announce);

        protected abstract Task HideBubbleInternalAsync();

        protected void NavigateAndLogPreviousPage()
        {
            INavigationService navigationService = this.GetNavigationService();
            // Read before NavigateTo so that the logged screen is the one being left.
            string screenName = navigationService.CurrentPageKey;
            navigationService.NavigateTo(ResourceStrings.GetString(36559));

            this.analyticsService.Value.LogEvent(
                AnalyticsEvents.EventNameOpenScreen,
                new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>(AnalyticsEvents.KeyFromScreenName, screenName),
                });
        }

        protected virtual void Initialise()
        {
            // Async lambdas become void delegates, so Send doesn't wait for the show or hide work,
            // and their exceptions don't reach the sender.
            this.messenger.Value.Register<IndexedMessage>(
                this,
                async (recipient, message) => await this.ShowBubbleInternalAsync(message.Index, message.Highlighted));

            this.messenger.Value.Register<PayloadMessage>(
                this,
                async (recipient, message) => await this.HideBubbleInternalAsync());
        }

        protected virtual void DisposeInternal()
        {
            this.messenger.Value.Unregister<IndexedMessage>(this);
            this.messenger.Value.Unregister<PayloadMessage>(this);
        }
    }
}
