using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Messaging;

namespace App.Claims
{
    /// <summary>
    /// Represents the home screen item view model.
    /// </summary>
    internal abstract class HomeItemViewModelBase : IDisposable
    {
        /// <summary>
        /// The membership session.
        /// </summary>
        protected readonly Lazy<IMembershipSession> lazyDataService;

        /// <summary>
        /// The logger used for background task failures.
        /// </summary>
        protected readonly Lazy<IExceptionLogger> lazyTaskTracker;

        /// <summary>
        /// The navigation service.
        /// </summary>
        protected readonly Lazy<IBackstackNavigationService> lazyNavigation;

        /// <summary>
        /// The messenger.
        /// </summary>
        protected readonly Lazy<IMessenger> lazyMessenger;

        // The same services under the names the item view models call them by.
        protected Lazy<IMembershipSession> membershipSession => lazyDataService;

        protected Lazy<IMembershipSession> LazyMembershipSession => lazyDataService;

        protected Lazy<IExceptionLogger> exceptionLogger => lazyTaskTracker;

        protected Lazy<IExceptionLogger> LazyExceptionLogger => lazyTaskTracker;

        protected Lazy<IBackstackNavigationService> navigationService => lazyNavigation;

        protected Lazy<IBackstackNavigationService> LazyNavigationService => lazyNavigation;

        protected Lazy<IMessenger> LazyMessenger => lazyMessenger;

        private readonly ObservableCollection<HomeScreenItem> alerts = new ObservableCollection<HomeScreenItem>();
        private bool isVisible;
        private bool hasDisposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="HomeItemViewModelBase"/> class.
        /// </summary>
        /// <param name="dataService">The membership session.</param>
        /// <param name="navigationService">The navigation service.</param>
        /// <param name="messenger">The messenger.</param>
        /// <param name="taskTracker">The logger used for background task failures.</param>
        protected HomeItemViewModelBase(Lazy<IMembershipSession> dataService, Lazy<IBackstackNavigationService> navigationService, Lazy<IMessenger> messenger, Lazy<IExceptionLogger> taskTracker)
        {
            lazyDataService = dataService;
            lazyNavigation = navigationService;
            lazyMessenger = messenger;
            lazyTaskTracker = taskTracker;
            // Registration runs on the thread pool, so the constructor returns before the
            // messenger subscription and action setup are done. Faults from that task go to
            // TaskExtensions.ObserveExceptions along with the logger.
            TaskExtensions.ObserveExceptions(Task.Run(RegisterAsync), lazyTaskTracker);
        }

        /// <summary>
        /// Property changed event handler.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Gets the home screen item.
        /// </summary>
        public abstract HomeScreenItem HomeScreenItem { get; }

        /// <summary>
        /// Gets the alerts.
        /// </summary>
        public ObservableCollection<HomeScreenItem> Alerts => alerts;

        /// <summary>
        /// Gets a value indicating whether the card is visible.
        /// </summary>
        /// <value>True if the card is visible; otherwise false.</value>
        public virtual bool IsVisible
        {
            get
            {
                return isVisible;
            }

            // Only derived cards can change visibility.
            protected set
            {
                SetProperty(ref isVisible, value);
            }
        }

        /// <summary>
        /// Sets a value indicating whether the card is active.
        /// </summary>
        public bool IsActive
        {
            // This property is write-only and has no backing field.
            set
            {
                NotifyIfActive(value);
            }
        }

        /// <summary>
        /// Gets the navigation path used when the primary action is selected.
        /// </summary>
        protected abstract string PrimaryNavigationPath { get; }

        /// <summary>
        /// Finalizes an instance of the <see cref="HomeItemViewModelBase"/> class.
        /// </summary>
        ~HomeItemViewModelBase()
        {
            Dispose(false);
        }

        /// <summary>
        /// Dispose method.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Cleanup is already done, so the finalizer does not need to run.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Adds actions if needed.
        /// </summary>
        /// <returns>A completed task.</returns>
        public virtual Task AddActionsIfNeededAsync()
        {
            HomeScreenItem alert = HomeScreenItem;

            // An action that is already set is kept, so repeated calls never overwrite it.
            if (alert.PrimaryNavigationAction is null)
            {
                alert.PrimaryNavigationAction = PrimaryNavigationAction;
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Updates the details of the item.
        /// </summary>
        /// <returns>The update task.</returns>
        protected abstract Task UpdateDetailsAsync();

        /// <summary>
        /// The primary navigation action.
        /// </summary>
        protected virtual void PrimaryNavigationAction()
        {
            lazyNavigation.Value.NavigateTo(PrimaryNavigationPath);
        }

        /// <summary>
        /// Unregister message.
        /// </summary>
        protected virtual void UnregisterMessage()
        {
            // This uses the same recipient instance that RegisterAsync subscribes with.
            lazyMessenger.Value.Unregister<MembershipState>(this);
        }

        /// <summary>
        /// Dispose method.
        /// </summary>
        /// <param name="isDisposing">Is to dispose.</param>
        protected virtual void Dispose(bool isDisposing)
        {
            // Repeated Dispose calls do nothing after the first.
            if (hasDisposed) return;

            // Only an explicit Dispose unregisters from the messenger. The finalizer path skips it
            // because other managed objects may already be finalized.
            if (isDisposing) UnregisterMessage();

            hasDisposed = true;
        }

        private void SetProperty(ref bool storage, bool value)
        {
            // No event is raised when the value is unchanged.
            if (storage == value)
            {
                return;
            }

            storage = value;
            // The handler is copied to a local so an unsubscribe between the null check and the
            // call cannot leave it null.
            PropertyChangedEventHandler? handler = PropertyChanged;
            if (handler is null)
            {
                return;
            }

            handler(this, new PropertyChangedEventArgs(nameof(IsVisible)));
        }

        private void NotifyIfActive(bool isActive)
        {
            // Setting false raises nothing. Setting true raises the event every time, because no
            // active state is stored.
            if (!isActive)
            {
                return;
            }

            PropertyChangedEventHandler? handler = PropertyChanged;
            if (handler is null)
            {
                return;
            }

            handler(this, new PropertyChangedEventArgs(StringTable3.Get(65393)));
        }

        private void OnMembershipStateMessage(object recipient, MembershipState message)
        {
            // Messages whose IsActive is false are ignored, so details refresh only when cover
            // becomes active.
            if (message.IsActive)
            {
                // The refresh runs on the thread pool, so the messenger callback returns without
                // waiting for UpdateDetailsAsync. The task is not awaited.
                TaskExtensions.ObserveExceptions(Task.Run(RefreshDetailsAsync), lazyTaskTracker);
            }
        }

        private async Task RegisterAsync()
        {
            lazyMessenger.Value.Register<MembershipState>(this, OnMembershipStateMessage);

            await AddActionsIfNeededAsync();
        }

        private async Task RefreshDetailsAsync()
        {
            await UpdateDetailsAsync();
        }
    }
}
