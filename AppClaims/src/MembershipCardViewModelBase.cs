/*
 * Base for membership card screens. The constructor takes its own semaphore and starts a
 * background load: show a wait indicator, wait for the membership session, copy the session's card
 * and card number into bindable properties, then run the subclass's ChildInitAsync. A finally step
 * always dismisses the indicator and releases the semaphore, even when the session is not ready or
 * a step throws. It also offers a command that opens absolute links through the device service.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;

namespace App.Claims
{
        /// <summary>
    /// Show digital OSCH card base model.
    /// </summary>
    public abstract class MembershipCardViewModelBase : ConnectivityViewModel
    {
        /// <summary>
        /// This semaphore has one slot. The constructor holds it until the first card load
        /// finishes, so anything waiting on it runs only after that load.
        /// </summary>
        private readonly SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1);
        private readonly Lazy<IMembershipSession> lazyOshcHelper;
        private readonly Lazy<IUserFeedbackService> lazyAnalyticsService;
        private readonly Lazy<IDeviceService> lazyNavigationService;
        private string digitalCardNumber;
        private DigitalCard3 digitalMembershipCard;
        private RelayCommand<string> linkClickCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="MembershipCardViewModelBase"/> class.
        /// </summary>
        /// <param name="lazyOshcHelper">Membership session</param>
        /// <param name="lazyNavigationService">Device service</param>
        /// <param name="lazyAnalyticsService">User feedback service</param>
        /// <param name="messenger">Default Messenger</param>
        protected MembershipCardViewModelBase(Lazy<IMembershipSession> lazyOshcHelper, Lazy<IDeviceService> lazyNavigationService, Lazy<IUserFeedbackService> lazyAnalyticsService, Lazy<IMessenger> messenger)
            : base(lazyAnalyticsService, messenger)
        {
            this.lazyOshcHelper = lazyOshcHelper;
            this.lazyNavigationService = lazyNavigationService;
            this.lazyAnalyticsService = lazyAnalyticsService;
            // This never blocks, because the new semaphore still has its one free slot.
            this.semaphoreSlim.Wait();
            // The load is not awaited, so the constructor returns while the card properties are
            // still null.
            Task.Run(() => this.RefreshCardAsync());
        }

        /// <summary>
        /// Gets or sets digital membership card.
        /// </summary>
        public DigitalCard3 DigitalMembershipCard
        {
            get => this.digitalMembershipCard;
            private set => this.SetProperty(ref this.digitalMembershipCard, value, nameof(this.DigitalMembershipCard));
        }

        /// <summary>
        /// Gets or sets digital membership card number.
        /// </summary>
        public string DigitalCardNumber
        {
            get => this.digitalCardNumber;
            private set => this.SetProperty(ref this.digitalCardNumber, value, nameof(this.DigitalCardNumber));
        }

        /// <summary>
        /// The command is created on first access and then reused.
        /// </summary>
        public RelayCommand<string> LinkClickCommand => this.linkClickCommand ??= new RelayCommand<string>(this.OnLinkClick);

        /// <summary>
        /// This runs only after the session reports ready and both card properties are set, so
        /// overrides can read them.
        /// </summary>
        protected abstract Task ChildInitAsync();

        private Task OpenLinkAsync(string link)
        {
            // Null, empty or relative links such as "help/faq" fail these checks and are ignored
            // without any message.
            if (!string.IsNullOrEmpty(link))
            {
                bool created = Uri.TryCreate(link, UriKind.Absolute, out Uri result);
                if (created)
                {
                    this.lazyNavigationService.Value.ShowWebPage(result, false);
                }
            }

            return Task.CompletedTask;
        }

        private async Task RefreshCardAsync()
        {
            try
            {
                await this.lazyAnalyticsService.Value.ShowWaitAsync();
                if (await this.lazyOshcHelper.Value.IsReadyAsync())
                {
                    // If the session has no card, both DigitalMembershipCard and DigitalCardNumber
                    // become null.
                    var cardNumber = this.lazyOshcHelper.Value.Card?.CardNumber;
                    this.DigitalMembershipCard = this.lazyOshcHelper.Value.Card;
                    this.DigitalCardNumber = cardNumber;
                    await this.ChildInitAsync();
                }
            }
            finally
            {
                // The indicator is dismissed before the semaphore is released, so a waiter never
                // resumes while the indicator is still showing.
                await this.lazyAnalyticsService.Value.DismissWaitAsync();
                this.semaphoreSlim.Release();
            }
        }

        /// <summary>
        /// The method is async void because RelayCommand&lt;string&gt; takes a method that returns
        /// nothing.
        /// </summary>
        private async void OnLinkClick(string link)
        {
            await this.OpenLinkAsync(link);
        }
    }
}
