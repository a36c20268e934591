/*
 * View model for a screen that lists the child entries of one extras service benefit and lets the
 * user open a child or start a claim. ApplyNavigationArguments must run first, because both
 * commands read the service, and the claim check reads the person id, that it stores. Tapping a
 * row passes the row position to NavigateToChildCommand, which opens either another screen of this
 * kind or a leaf detail screen for that child. MakeClaimCommand logs an analytics event, then runs
 * the claim check through the main thread dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;

namespace App.Claims
{
    /// <summary>
    /// ExtrasViewModel.
    /// </summary>
    public sealed class ExtrasViewModel : MessengerViewModel, IBenefitsViewModel
    {
        /// <summary>
        /// The navigation key.
        /// </summary>
        public const string IntermediateNodeKey = "extrasintermediatenode";

        /// <summary>
        /// Each dependency is resolved only on its first Value access, so building the view model
        /// creates none of them.
        /// </summary>
        private readonly Lazy<NavigationService> myBravavelNavigationWorkerLazy;
        private readonly Lazy<ISavedClaimStore> claimsWorkerLazy;
        private readonly Lazy<IAnalyticsTracker> logEventWorkerLazy;
        private readonly Lazy<IMainThreadDispatcher> platformDependencyWorkerLazy;

        /// <summary>
        /// Both commands are built once in the constructor and exposed through read-only
        /// properties, so bindings always see the same instances.
        /// </summary>
        private readonly RelayCommand<int> navigateToChildCommand;
        private readonly RelayCommand<string> makeClaimCommand;

        private string serviceName;
        /// <summary>
        /// Stays null until navigation arguments are applied. The claim check receives it as is,
        /// while child navigation turns null into 0.
        /// </summary>
        private long? selectedPersonId;
        private ServiceBenefit extrasService;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExtrasViewModel"/> class.
        /// </summary>
        /// <param name="navigationWorker">The navigation service.</param>
        /// <param name="loggingWorker">The analytics tracker.</param>
        /// <param name="claimsWorker">The saved claim store.</param>
        /// <param name="platformDependencyWorker">The main thread dispatcher.</param>
        public ExtrasViewModel(
            Lazy<NavigationService> navigationWorker,
            Lazy<IAnalyticsTracker> loggingWorker,
            Lazy<ISavedClaimStore> claimsWorker,
            Lazy<IMainThreadDispatcher> platformDependencyWorker)
        {
            this.myBravavelNavigationWorkerLazy = navigationWorker;
            this.logEventWorkerLazy = loggingWorker;
            this.claimsWorkerLazy = claimsWorker;
            this.platformDependencyWorkerLazy = platformDependencyWorker;
            this.navigateToChildCommand = new RelayCommand<int>(this.NavigateToChild);
            this.makeClaimCommand = new RelayCommand<string>(this.MakeClaim);
        }

        /// <summary>
        /// Gets the service name.
        /// </summary>
        /// <value>
        /// The service name.
        /// </value>
        public string ServiceName
        {
            get => this.serviceName;
            private set => this.SetProperty(ref this.serviceName, value);
        }

        /// <summary>
        /// Gets the extras service.
        /// </summary>
        /// <value>
        /// The extras service.
        /// </value>
        public ServiceBenefit ExtrasService
        {
            get => this.extrasService;
            private set
            {
                // SetProperty returns true only when the reference actually changed. Items is
                // derived from ExtrasService, so its change must be raised here too, or a bound
                // list would keep showing the old collection.
                if (this.SetProperty(ref this.extrasService, value))
                {
                    this.OnPropertyChanged(nameof(this.Items));
                }
            }
        }

        /// <summary>
        /// Gets the extras.
        /// </summary>
        public ObservableCollection<ServiceBenefit> Items => this.ExtrasService?.Items;

        /// <summary>
        /// Gets the navigate to child command.
        /// </summary>
        public RelayCommand<int> NavigateToChildCommand => this.navigateToChildCommand;

        /// <summary>
        /// Gets the navigate to claim command.
        /// </summary>
        public RelayCommand<string> MakeClaimCommand => this.makeClaimCommand;

        /// <summary>
        /// Applies the navigation arguments.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <exception cref="System.ArgumentNullException">context.</exception>
        public void ApplyNavigationArguments(NavigationArguments2 context)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context), "Must be included to use this ViewModel");
            }

            this.ServiceName = context.ServiceName;
            this.ExtrasService = context.Service;
            this.selectedPersonId = context.SelectedPersonId;
        }

        /// <summary>
        /// Logs the screen view.
        /// </summary>
        public void TrackIntermediateView()
        {
            // Screen-view event with the service name as its single parameter. The first flag is
            // true here but false in the claim event.
            this.logEventWorkerLazy.Value.LogEvent(StringTable.Text026, new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(AnalyticsEvents.ExtrasServiceName, this.ServiceName) }, true, false, null);
        }

        private void NavigateToChild(int position)
        {
            // Positions at or past the end are ignored. For example, with 3 items, position 3
            // returns without navigating.
            if (this.ExtrasService.Items.Count <= position)
            {
                return;
            }

            var serviceToNavigate = this.ExtrasService.Items[position];

            // Children that are null, or whose limit type is None, cannot be opened.
            if (serviceToNavigate == null || serviceToNavigate.ServiceLimitType == ExtrasServiceLimitType.None)
            {
                return;
            }

            this.NavigateToLeafNode(serviceToNavigate);
        }

        private void NavigateToLeafNode(ServiceBenefit extrasService)
        {
            // Entries without Data, and summary items, have no detail screen.
            if (extrasService.Data == null || extrasService is BenefitSummaryItem)
            {
                return;
            }

            // A missing person id becomes 0 for the next screen.
            var selectedId = this.selectedPersonId.GetValueOrDefault();

            var extraPageParameters = new NavigationArguments2()
            {
                Service = extrasService,
                ServiceName = extrasService.ExtrasTitle,
                SelectedPersonId = selectedId
            };

            // These strings equal IntermediateNodeKey and ServiceDetailViewModel.LeafNodeKey. A
            // child with its own children therefore opens another screen of this kind, one level
            // deeper, while any other child opens the leaf detail screen.
            var navigationWorker = extrasService.HasChildren ? "extrasintermediatenode" : "extrasleafnode";

            this.myBravavelNavigationWorkerLazy.Value.NavigateTo(navigationWorker, extraPageParameters);
        }

        private void MakeClaim(string makingClaim)
        {
            // The command parameter is logged as the service name.
            this.logEventWorkerLazy.Value.LogEvent(AnalyticsEvents.ClickedInputClaimFromClaimsScreen, new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(AnalyticsEvents.ExtrasServiceName, makingClaim) }, false, false, null);
            // Passes the parameterless async overload as a method group. The returned task is not
            // awaited, so the command completes before the claim check does.
            this.platformDependencyWorkerLazy.Value.InvokeOnMainThreadAsync(this.MakeClaim);
        }

        private async Task MakeClaim()
        {
            // Uses the id stored by ApplyNavigationArguments, which may still be null.
            await this.claimsWorkerLazy.Value.CheckExistingClaimAsync(this.selectedPersonId);
        }
    }
}
