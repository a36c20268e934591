namespace App.Claims
{
    using System;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using Autofac;
    using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
    using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
    using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
    using Newtonsoft.Json;

    /// <summary>
    /// Digital card service.
    /// </summary>
    public class DigitalCardService : DigitalCardManager, IStartable
    {
        /// <summary>
        /// Resolved lazily, so the store is only created on first use.
        /// </summary>
        private readonly Lazy<IInsecureKeyStore> dataStore;
        private readonly Lazy<NavigationService> navigationService;

        /// <summary>
        /// Initializes a new instance of the <see cref="DigitalCardService"/> class.
        /// </summary>
        /// <param name="dataStore">Data store.</param>
        /// <param name="membershipService">Membership service.</param>
        /// <param name="cacheService">Cache service.</param>
        /// <param name="personApi">Person API.</param>
        /// <param name="secureDataStore">Secure data store.</param>
        /// <param name="remoteConfiguration">Remote configuration.</param>
        /// <param name="loggingService">Logging service.</param>
        /// <param name="navigationService">Navigation service.</param>
        /// <param name="policyService">Policy service.</param>
        /// <param name="sharedMessenger">Shared messenger service.</param>
        public DigitalCardService(
            Lazy<IInsecureKeyStore> dataStore,
            Lazy<MembershipService> membershipService,
            Lazy<ICacheService> cacheService,
            Lazy<IPersonApi> personApi,
            Lazy<ISecureKeyStore> secureDataStore,
            Lazy<IRemoteConfiguration> remoteConfiguration,
            Lazy<ILoggingService> loggingService,
            Lazy<NavigationService> navigationService,
            Lazy<PolicyService> policyService,
            Lazy<ISharedMessenger> sharedMessenger)
            : base(membershipService, cacheService, personApi, policyService, secureDataStore, remoteConfiguration, loggingService, sharedMessenger)
        {
            this.dataStore = dataStore;
            this.navigationService = navigationService;
        }

        /// <summary>
        /// Finalizes the instance.
        /// </summary>
        ~DigitalCardService()
        {
            // Dispose runs from the finalizer, so it must cope with being called during garbage
            // collection.
            this.Dispose();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="DigitalCardService"/> default feature on.
        /// </summary>
        protected override bool DefaultFeatureOn => true;

        /// <summary>
        /// Start the instance.
        /// Called automatically by Autofac container.
        /// </summary>
        public void Start()
        {
        }

        /// <inheritdoc/>
        public override Task<bool> IsDigitalCardInstalledAsync()
        {
            // On this platform the card feature counts as always present.
            return Task.FromResult(true);
        }

        /// <inheritdoc/>
        public override Task OpenDigitalCardAsync(bool showDialog, bool hideBottomBar = true)
        {
            // Both parameters are ignored; this always navigates to the card screen.
            this.navigationService.Value.NavigateTo(ResourceStrings.GetString(31394));
            return Task.CompletedTask;
        }

        /// <inheritdoc/>
        public override Task OpenInAppDigitalCard()
        {
            // Deliberately does nothing here; the card screen is opened through
            // OpenDigitalCardAsync instead.
            return Task.CompletedTask;
        }

        /// <inheritdoc/>
        public override async Task SetDefaultCardAsync(DigitalCard2 card)
        {
            // The card is written to the device before the base class sees it, so if the save
            // throws, the base call is skipped.
            await this.dataStore.Value.SaveStringAsync(ResourceStrings.GetString(31610), JsonConvert.SerializeObject(card));
            await base.SetDefaultCardAsync(card);
        }

        /// <inheritdoc/>
        public override async Task<DigitalCard2?> GetDefaultCardAsync()
        {
            // The card list request starts before the stored value is read, so both run at once;
            // when the stored card deserialises, this task's result is never used.
            var cardsTask = this.GetAllDigitalCardsAsync();
            var cardString = await this.dataStore.Value.GetStringAsync(ResourceStrings.GetString(31426));
            if (string.IsNullOrEmpty(cardString))
            {
                var cards = await cardsTask.ConfigureAwait(false);
                // Returns null when the list is empty or no card is flagged IsDefault.
                return cards.FirstOrDefault(c => c.IsDefault);
            }
            else
            {
                // Only JSON errors fall through to the card list; any other exception from
                // deserialising reaches the caller. Stored JSON "null" returns null rather than
                // falling back.
                try
                {
                    // Try to deserialise the stored card
                    return JsonConvert.DeserializeObject<DigitalCard2>(cardString);
                }
                catch (JsonException)
                {
                }

                // Get Default card from cards
                var allCards = await cardsTask.ConfigureAwait(false);
                // Same fallback as the empty-value path, and null under the same conditions.
                return allCards.FirstOrDefault(c => c.IsDefault);
            }
        }

        /// <inheritdoc/>
        protected override async void OnMemberLoggedOut(object? sender, AuthorityChangedMessage args)
        {
            base.OnMemberLoggedOut(sender, args);
            // This runs after the base handler returns. Because the method is async void, an
            // exception from the delete cannot be caught by whoever raised the logout message.
            await this.dataStore.Value.DeleteItemAsync(ResourceStrings.GetString(31506));
        }
    }
}
