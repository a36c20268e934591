/*
 * Shows and hides a bubble in response to messenger traffic. Construction registers handlers that
 * send each IndexedMessage to the show hook and each PayloadMessage to the hide hook; disposal or
 * finalisation removes both. Subclasses supply the navigation service and the show and hide
 * behaviour.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Autofac;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;

namespace App.Claims
{
    public abstract class BubbleServiceBase : IStartable, IDisposable
    {
        private readonly Lazy<IAnalyticsTracker> analyticsTracker;
        private readonly Lazy<ISharedMessenger> sharedMessenger;

        protected BubbleServiceBase(
            Lazy<IAnalyticsTracker> analyticsTracker,
            Lazy<ISharedMessenger> sharedMessenger)
        {
            this.analyticsTracker = analyticsTracker;
            this.sharedMessenger = sharedMessenger;
            // Registering here makes the handlers live as soon as the base constructor returns,
            // before any derived constructor body runs; it also forces the lazy messenger to be
            // created.
            this.Initialise();
        }

        protected abstract INavigationService GetNavigationService();

        protected abstract Task ShowBubbleInternalAsync(int? bubbleIcon, bool isCheckNow);

        protected abstract Task HideBubbleInternalAsync();

        /// <summary>
        /// The same unregistration as Dispose runs here, so it still happens when Dispose is never
        /// called.
        /// </summary>
        ~BubbleServiceBase()
        {
            this.DisposeInternal();
        }

        /// <summary>
        /// Gets the shared messenger.
        /// </summary>
        protected Lazy<ISharedMessenger> SharedMessenger => this.sharedMessenger;

        /// <summary>
        /// Starts this instance.
        /// </summary>
        public void Start()
        {
        }

        /// <inheritdoc/>
        public void Dispose() => this.DisposeInternal();

        protected void LaunchScreen()
        {
            // GetNavigationService must return a NavigationService; any other implementation
            // throws InvalidCastException here.
            NavigationService navigationService = (NavigationService)this.GetNavigationService();
            // Read before navigating so the analytics event records the page being left, not the
            // new one.
            string screenName = navigationService.CurrentPageKey;
            navigationService.NavigateTo(ResourceStrings.GetString(36559));

            this.analyticsTracker.Value.LogEvent(
                AnalyticsEvents.EventNameOpenScreen,
                new List<KeyValuePair<string, string>>
                    {
                        new KeyValuePair<string, string>(
                            AnalyticsEvents.KeyFromScreenName,
                            screenName),
                    },
                false,
                false,
                null);
        }

        /// <summary>
        /// The message's Index becomes the bubble icon and Highlighted becomes isCheckNow.
        /// Overrides should call the base so the registrations match the two Unregister calls in
        /// DisposeInternal.
        /// </summary>
        protected virtual void Initialise()
        {
            // Register the message handlers
            this.sharedMessenger.Value.Register<IndexedMessage>(
                this,
                async (recipient, message) => await this.ShowBubbleInternalAsync(
                    message.Index,
                    message.Highlighted));

            this.sharedMessenger.Value.Register<PayloadMessage>(
                this,
                async (recipient, message) => await this.HideBubbleInternalAsync());
        }

        protected virtual void DisposeInternal()
        {
            // Unregister the messages
            this.sharedMessenger.Value.Unregister<IndexedMessage>(this);
            this.sharedMessenger.Value.Unregister<PayloadMessage>(this);
        }
    }
}
