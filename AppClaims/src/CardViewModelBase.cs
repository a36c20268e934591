/*
 * Base view model that loads the member's digital card in the background as soon as it is built,
 * showing a wait dialog meanwhile. The constructor takes the single semaphore slot and starts
 * RefreshCardAsync on a worker thread. That method waits for the membership service to be ready,
 * publishes the card and its number through change-notifying properties, and then calls the
 * derived class's ChildInitAsync. Its finally block dismisses the dialog and releases the
 * semaphore whether or not the load succeeded. LinkClickCommand opens absolute links as a web
 * page.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using CommunityToolkit.Mvvm.Input;

namespace App.Claims
{
    /// <summary>
    /// The other version's base of the membership card view models, on its service names: the
    /// running program's <see cref="MembershipCardViewModelBase"/> (loads the member's card once
    /// the membership is ready, then hands over to <see cref="ChildInitAsync"/>). Written from
    /// its callers.
    /// </summary>
    public abstract class CardViewModelBase : MessengerViewModel
    {
        /// <summary>
        /// Starts with one free slot, which the constructor takes at once; it is given back only
        /// when the card load ends.
        /// </summary>
        private readonly SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1);
        private readonly Lazy<MembershipService> membershipService;
        private readonly Lazy<IDeviceCapabilities> deviceCapabilities;
        private readonly Lazy<IExtendedDialogService> dialogService;
        private string digitalCardNumber;
        private DigitalCard3 digitalMembershipCard;
        private RelayCommand<string> linkClickCommand;

        protected CardViewModelBase(Lazy<MembershipService> membershipService, Lazy<IDeviceCapabilities> deviceCapabilities, Lazy<IExtendedDialogService> dialogService, Lazy<ISharedMessenger> messenger)
        {
            this.membershipService = membershipService;
            this.deviceCapabilities = deviceCapabilities;
            this.dialogService = dialogService;
            this.SharedMessenger = messenger;
            // This does not block because the count starts at one; the slot stays taken until the
            // finally in RefreshCardAsync releases it.
            this.semaphoreSlim.Wait();
            // Not awaited, so construction returns before the card is loaded.
            Task.Run(() => this.RefreshCardAsync());
        }

        protected Lazy<ISharedMessenger> SharedMessenger { get; }

        public DigitalCard3 DigitalMembershipCard
        {
            get => this.digitalMembershipCard;
            private set => this.SetProperty(ref this.digitalMembershipCard, value, nameof(this.DigitalMembershipCard));
        }

        public string DigitalCardNumber
        {
            get => this.digitalCardNumber;
            private set => this.SetProperty(ref this.digitalCardNumber, value, nameof(this.DigitalCardNumber));
        }

        /// <summary>
        /// Created on first read and reused afterwards.
        /// </summary>
        public RelayCommand<string> LinkClickCommand => this.linkClickCommand ??= new RelayCommand<string>(this.OnLinkClick);

        protected abstract Task ChildInitAsync();

        private async Task RefreshCardAsync()
        {
            try
            {
                await this.dialogService.Value.ShowWaitAsync();
                // When the membership is not ready, no card is set and ChildInitAsync is not
                // called, but the dialog is still dismissed.
                if (await this.membershipService.Value.IsReadyAsync())
                {
                    var card = this.membershipService.Value.Card;
                    this.DigitalMembershipCard = card;
                    // A null card leaves the number null as well.
                    this.DigitalCardNumber = card?.CardNumber;
                    await this.ChildInitAsync();
                }
            }
            finally
            {
                await this.dialogService.Value.DismissWaitAsync();
                this.semaphoreSlim.Release();
            }
        }

        private void OnLinkClick(string link)
        {
            if (!string.IsNullOrEmpty(link) && Uri.TryCreate(link, UriKind.Absolute, out Uri result))
            {
                this.deviceCapabilities.Value.ShowWebPage(result, false);
            }
        }
    }
}
