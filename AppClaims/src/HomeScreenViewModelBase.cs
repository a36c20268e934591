using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using CommunityToolkit.Mvvm.ComponentModel;
using WeakEvent;

namespace App.Claims
{
    /// <summary>
    /// The home screen view model base.
    /// </summary>
    public abstract class HomeScreenViewModelBase : ObservableRecipient
    {
        /// <summary>
        /// The membership service.
        /// </summary>
        protected readonly Lazy<MembershipService> LazyDataService;
        /// <summary>
        /// Defines the logger.
        /// </summary>
        protected readonly Lazy<ILoggingService> LazyLoggingService;
        /// <summary>
        /// Defines the navigation service.
        /// </summary>
        protected readonly Lazy<INavigationService> LazyNavigationService;

        private readonly Lazy<ISharedMessenger> sharedMessenger;
        /// <summary>
        /// Listeners are held weakly so the screen subscribing to a card does not keep that card
        /// alive after it is dropped.
        /// </summary>
        private readonly WeakEventSource<PropertyChangedEventArgs> propertyChanged = new WeakEventSource<PropertyChangedEventArgs>();
        private readonly ObservableCollection<HomeScreenItem> alerts = new ObservableCollection<HomeScreenItem>();

        private bool isVisible;
        private bool disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="HomeScreenViewModelBase"/> class.
        /// </summary>
        /// <param name="dataService">The membership service.</param>
        /// <param name="navigationService">The navigation service.</param>
        /// <param name="sharedMessenger">The shared messenger.</param>
        /// <param name="logger">The logger.</param>
        protected HomeScreenViewModelBase(
            Lazy<MembershipService> dataService,
            Lazy<INavigationService> navigationService,
            Lazy<ISharedMessenger> sharedMessenger,
            Lazy<ILoggingService> logger)
        {
            this.LazyDataService = dataService;
            this.LazyNavigationService = navigationService;
            this.sharedMessenger = sharedMessenger;
            this.LazyLoggingService = logger;
        }

        /// <summary>
        /// Gets the alerts.
        /// </summary>
        /// <value>
        /// The alerts.
        /// </value>
        public ObservableCollection<HomeScreenItem> Alerts => this.alerts;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is visible.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is visible; otherwise, <c>false</c>.
        /// </value>
        public virtual bool IsVisible
        {
            get => this.isVisible;

            // SetProperty raises change only when the value differs, which also reaches
            // ObservedPropertyChanged through the override below.
            set => this.SetProperty(ref this.isVisible, value);
        }

        /// <summary>
        /// Gets the home screen item.
        /// </summary>
        /// <value>
        /// The home screen item.
        /// </value>
        public abstract HomeScreenItem HomeScreenItem { get; }

        /// <summary>
        /// Sets a value indicating whether [home screen content has changed].
        /// </summary>
        /// <value>
        /// <c>true</c> if [home screen content has changed]; otherwise, <c>false</c>.
        /// </value>
        public bool HomeScreenContentHasChanged
        {
            // Write-only trigger: setting false does nothing, setting true forces a full rebind;
            // no value is stored.
            set => this.UpdateScreenContentChangedFlag(value);
        }

        /// <summary>
        /// Gets the primary navigation path.
        /// </summary>
        /// <value>
        /// The primary navigation path.
        /// </value>
        protected abstract string PrimaryNavigationPath { get; }

        /// <summary>
        /// Occurs when a property value changes, held through weak references.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs> ObservedPropertyChanged
        {
            add => this.propertyChanged.Subscribe(value);
            remove => this.propertyChanged.Unsubscribe(value);
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="HomeScreenViewModelBase"/> class.
        /// </summary>
        ~HomeScreenViewModelBase()
        {
            // From the finalizer only the disposed flag is set; the messenger is not touched since
            // it may already be collected.
            this.Dispose(false);
        }

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Handles the refresh requested message.
        /// </summary>
        /// <param name="recipient">The recipient.</param>
        /// <param name="message">The message.</param>
        private void RefreshRequestedHandler(object recipient, RefreshRequestedMessage message)
        {
            // Refreshes only happen for logged-in messages; any other refresh message leaves the
            // card's current details in place.
            if (message.LoggedIn)
            {
                // Fire and forget: the task is discarded, so a fault in a refresh is not observed
                // or logged here, unlike the initial load.
                _ = Task.Run(() => this.RefreshDetailsAsync()).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Starts <see cref="InitializeAsync"/> on the thread pool. Each derived constructor calls it last, once its own
        /// fields are set, so AddActionsIfNeededAsync and UpdateDetailsAsync never read them unset. Faults are handed to
        /// the logger rather than lost.
        /// </summary>
        protected void StartInitialization()
        {
            TaskExtensions.ObserveFaultsWithLogging(Task.Run(() => this.InitializeAsync()), this.LazyLoggingService);
        }

        /// <summary>
        /// Registers for refresh messages, adds the actions and loads the details.
        /// </summary>
        /// <returns>A <see cref="Task"/> representing the asynchronous operation.</returns>
        private async Task InitializeAsync()
        {
            // Registration comes first so a refresh message sent while the first load is still
            // running is not missed; that can make two UpdateDetailsAsync calls overlap, so
            // overrides must tolerate running concurrently.
            this.sharedMessenger.Value.Register<RefreshRequestedMessage>(this, this.RefreshRequestedHandler);
            // Actions are added before details load, so the card can be tapped even if loading the
            // details fails or is slow.
            await this.AddActionsIfNeededAsync().ConfigureAwait(false);
            await this.UpdateDetailsAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Reloads the details.
        /// </summary>
        /// <returns>A <see cref="Task"/> representing the asynchronous operation.</returns>
        private async Task RefreshDetailsAsync()
        {
            await this.UpdateDetailsAsync();
        }

        /// <summary>
        /// Updates the details.
        /// </summary>
        /// <returns>A <see cref="Task"/> representing the asynchronous operation.</returns>
        protected abstract Task UpdateDetailsAsync();

        /// <summary>
        /// Adds the actions if needed.
        /// </summary>
        /// <returns>A <see cref="Task"/> representing the asynchronous operation.</returns>
        public virtual Task AddActionsIfNeededAsync()
        {
            // An action already set on the item is kept, so a subclass or the item itself can
            // supply its own tap behaviour and repeated calls never replace it.
            if (this.HomeScreenItem.PrimaryNavigationAction is null)
            {
                this.HomeScreenItem.PrimaryNavigationAction = this.PrimaryNavigationAction;
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Primaries the navigation action.
        /// </summary>
        protected virtual void PrimaryNavigationAction()
        {
            ((NavigationService)this.LazyNavigationService.Value).NavigateTo(this.PrimaryNavigationPath);
        }

        /// <summary>
        /// Unregisters the message.
        /// </summary>
        protected virtual void UnregisterMessage()
        {
            // Must run on dispose, otherwise the messenger keeps delivering refresh messages to a
            // card that is no longer shown.
            this.sharedMessenger.Value.Unregister<RefreshRequestedMessage>(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated Dispose calls are ignored, so the messenger unregister runs at most once.
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                // Stopped being used.
                this.UnregisterMessage();
            }

            this.disposed = true;
        }

        /// <summary>
        /// Notifies that the content has changed.
        /// </summary>
        protected void NotifyContentChanged()
        {
            // An empty property name tells bindings that every property changed, so the whole card
            // is re-read in one notification.
            this.OnPropertyChanged(string.Empty);
        }

        /// <inheritdoc/>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // Forwarding here after the base raise means ObservedPropertyChanged listeners see
            // every change, including the all-properties one, without the card holding them alive.
            this.propertyChanged.Raise(this, e);
        }

        /// <summary>
        /// Updates the screen content changed flag.
        /// </summary>
        /// <param name="screenContentChanged">if set to <c>true</c> [screen content changed].</param>
        private void UpdateScreenContentChangedFlag(bool screenContentChanged)
        {
            // Does the UI need to be reloaded ?
            if (!screenContentChanged)
            {
                return;
            }

            // We need to let the UI refresh itself
            this.NotifyContentChanged();
        }
    }
}
