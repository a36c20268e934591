/*
 * Runs the digital card inside the app on top of DigitalCardServiceBase. The card is always
 * reported as installed, and opening it navigates to a fixed in-app path. The chosen default card
 * is also kept as JSON under a fixed key in the event publisher's string storage.
 * GetDefaultCardAsync prefers that stored copy and falls back to the IsDefault flag in the full
 * card list when nothing is stored or the JSON cannot be parsed. Logging out runs the base
 * handling and then deletes the stored copy.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Bravavel.Mobile.MyBravavel.Core.Mvvm.Enums;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Services.Implementations.DigitalCard;
using Bravavel.Mobile.MyBravavel.Core.Services.Interfaces;
using Bravavel.Mobile.MyBravavel.ViewModels;
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Digital card service that shows the card inside the app.
    /// </summary>
    public class DigitalCardService : DigitalCardServiceBase, IStartable
    {
        /// <summary>
        /// Used here only as a string key-value store for the default card JSON, resolved on first
        /// use through Lazy.
        /// </summary>
        private readonly Lazy<IEventPublisher> eventPublisher;
        private readonly Lazy<INavigationService> navigationService;

        /// <summary>
        /// Initializes a new instance of the <see cref="DigitalCardService"/> class.
        /// </summary>
        /// <param name="eventPublisher">Lazy initializer of IEventPublisher.</param>
        /// <param name="membershipSession">Lazy initializer of IMembershipSession.</param>
        /// <param name="cacheService">Lazy initializer of ICacheService2.</param>
        /// <param name="personService">Lazy initializer of IPersonApi.</param>
        /// <param name="storageService">Lazy initializer of IStorageService.</param>
        /// <param name="configurationService">Lazy initializer of IConfigurationService.</param>
        /// <param name="exceptionLogger">Lazy initializer of IExceptionLogger.</param>
        /// <param name="navigationService">Lazy initializer of INavigationService.</param>
        /// <param name="policyService">Lazy initializer of IPolicyService.</param>
        /// <param name="messenger">Lazy initializer of IMessenger.</param>
        public DigitalCardService(
            Lazy<IEventPublisher> eventPublisher,
            Lazy<IMembershipSession> membershipSession,
            Lazy<ICacheService2> cacheService,
            Lazy<IPersonApi> personService,
            Lazy<IStorageService> storageService,
            Lazy<IConfigurationService> configurationService,
            Lazy<IExceptionLogger> exceptionLogger,
            Lazy<INavigationService> navigationService,
            Lazy<IPolicyService> policyService,
            Lazy<IMessenger> messenger)
            : base(membershipSession, cacheService, personService, policyService, storageService, configurationService, exceptionLogger, messenger)
        {
            this.eventPublisher = eventPublisher;
            this.navigationService = navigationService;
        }

        /// <inheritdoc/>
        ~DigitalCardService()
        {
            this.Dispose();
            GC.SuppressFinalize(this);
        }

        /// <inheritdoc/>
        protected override bool DefaultFeatureOn => true;

        /// <inheritdoc/>
        public void Start()
        {
        }

        /// <inheritdoc/>
        public override Task<bool> IsDigitalCardInstalledAsync()
        {
            // The card is shown in this app, so the result is true without any check.
            return Task.FromResult(true);
        }

        /// <inheritdoc/>
        public override Task OpenDigitalCardAsync(bool monitoringNavigation, bool refreshDigitalCardDataOnCardScreenOpen = true)
        {
            // Both parameters are ignored; the returned task is already complete once NavigateTo
            // returns.
            this.navigationService.Value.NavigateTo(MyBravavelConstants.PartnerAppPath);
            return Task.CompletedTask;
        }

        /// <inheritdoc/>
        public override async Task SetDefaultCardAsync(DigitalCard3 card)
        {
            // The local JSON copy is written before the base call, so if this save throws, the
            // base update does not run.
            await this.eventPublisher.Value.SaveStringAsync(MyBravavelConstants.AndroidDefaultDigitalCardNameKey, JsonConvert.SerializeObject(card));
            await base.SetDefaultCardAsync(card);
        }

        /// <inheritdoc/>
        public override async Task<DigitalCard3> GetDefaultCardAsync()
        {
            // The card list fetch starts before the storage read so the two overlap, but it is
            // awaited only on the fallback paths.
            var allCardsTask = this.GetAllDigitalCardsAsync();
            var jsonString = await this.eventPublisher.Value.GetStringAsync(MyBravavelConstants.AndroidDefaultDigitalCardNameKey);
            // An absent key, for example before any card was chosen or after logout deleted it,
            // yields null or empty and goes straight to the list lookup.
            if (string.IsNullOrEmpty(jsonString))
            {
                var cardList = await allCardsTask.ConfigureAwait(false);
                return cardList.FirstOrDefault(x => x.IsDefault);
            }

            // A stored JSON literal null deserializes to null and is returned as is rather than
            // falling back.
            try
            {
                return JsonConvert.DeserializeObject<DigitalCard3>(jsonString);
            }
            catch (JsonException)
            {
            }

            // Malformed JSON reaches this point and gets the same IsDefault lookup; FirstOrDefault
            // gives null when no card carries the flag.
            var cardListLocalSaveException = await allCardsTask.ConfigureAwait(false);
            return cardListLocalSaveException.FirstOrDefault(x => x.IsDefault);
        }

        /// <inheritdoc/>
        protected override async void OnMemberLoggedOut(object sender, PlainWrapper e)
        {
            // The base handler runs first, then the stored default is deleted so the next
            // GetDefaultCardAsync uses the card list.
            base.OnMemberLoggedOut(sender, e);
            await this.eventPublisher.Value.DeleteItemAsync(MyBravavelConstants.AndroidDefaultDigitalCardNameKey);
        }
    }
}
