/*
 * View model for an intermediate level of a tree of extras benefits. Initialize copies the service
 * name, the service and the selected person id from a BookingRequest, and Items exposes that
 * service's child list. NavigateToChildCommand takes an index into Items and opens either another
 * intermediate screen or a leaf screen, passing a new BookingRequest that keeps the same person
 * id. MakeClaimCommand logs an event with the given url and then checks for an existing saved
 * claim for the selected person. Initialize must run before NavigateToChildCommand.
 */
using System.Collections.ObjectModel;
using Bravavel.Mobile.MyBravavel.Droid.Constants;
using CommunityToolkit.Mvvm.Input;

namespace App.Claims
{
    public sealed class ExtrasIntermediateViewModel : MessengerViewModelBase, IClaimListViewModel
    {
        public const string IntermediateNodeKey = "extrasintermediatenode";

        private readonly Lazy<INavigationService> navigationService;
        private readonly Lazy<IAnalyticsService> loggingService;
        private readonly Lazy<ISavedClaimStore> savedClaimStore;
        private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;
        private string? serviceName;
        private long? selectedPersonId;
        private BenefitViewModel? extrasService;
        private readonly RelayCommand<int> navigateToChildCommand;
        private readonly RelayCommand<string> makeClaimCommand;

        public ExtrasIntermediateViewModel(
            Lazy<INavigationService> navigationService,
            Lazy<IAnalyticsService> loggingService,
            Lazy<ISavedClaimStore> savedClaimStore,
            Lazy<IMainThreadDispatcher> mainThreadDispatcher)
        {
            this.navigationService = navigationService;
            this.loggingService = loggingService;
            this.savedClaimStore = savedClaimStore;
            this.mainThreadDispatcher = mainThreadDispatcher;

            this.navigateToChildCommand = new RelayCommand<int>(this.NavigateToChild);
            this.makeClaimCommand = new RelayCommand<string>(this.MakeClaim);
        }

        public string? ServiceName
        {
            get => this.serviceName;

            private set
            {
                this.SetProperty(ref this.serviceName, value, nameof(this.ServiceName));
            }
        }

        public BenefitViewModel? ExtrasService
        {
            get => this.extrasService;

            private set
            {
                this.SetProperty(ref this.extrasService, value, nameof(this.ExtrasService));
            }
        }

        /// <summary>
        /// Read through ExtrasService on every access, so it is null until Initialize supplies a
        /// service.
        /// </summary>
        public ObservableCollection<BenefitViewModel>? Items => this.ExtrasService?.Items;

        public RelayCommand<int> NavigateToChildCommand => this.navigateToChildCommand;

        public RelayCommand<string> MakeClaimCommand => this.makeClaimCommand;

        public void Initialize(BookingRequest navigationResult)
        {
            if (navigationResult is null)
            {
                throw new ArgumentNullException(nameof(navigationResult), $"{nameof(navigationResult)} cannot be null");
            }

            this.ServiceName = navigationResult.ServiceName;
            this.ExtrasService = navigationResult.Service;
            // The person id is kept private and is not bindable; it is only passed on to child
            // screens and to the saved-claim check.
            this.selectedPersonId = navigationResult.SelectedPersonId;
        }

        public void LogView()
        {
            this.loggingService.Value.LogEvent(StringTable2.Text026, new List<KeyValuePair<string, string?>>()
            {
                new (StringTable.Text082, this.ServiceName),
            });
        }

        private void NavigateToChild(int index)
        {
            // The only bounds check is against Count. For example, with 3 items an index of 3 or
            // more returns without navigating.
            if (this.ExtrasService!.Items.Count <= index)
            {
                return;
            }

            var builder = this.ExtrasService.Items[index];

            // Null entries and entries whose ServiceLimitType is GenderChoice.Third are ignored.
            if (builder is null || builder.ServiceLimitType == GenderChoice.Third)
            {
                return;
            }

            this.NavigateTo(builder);
        }

        private void NavigateTo(BenefitViewModel service)
        {
            // A service without Data, or one that is a TopUpBonusLimit, does not lead to another
            // screen.
            if (service.Data is null || service is TopUpBonusLimit)
            {
                return;
            }

            // A missing person id is sent to the next screen as 0.
            var selectedPersonId = this.selectedPersonId.GetValueOrDefault();

            var nav = new BookingRequest()
            {
                Service = service,
                ServiceName = service.ExtrasTitle,
                SelectedPersonId = selectedPersonId,
            };

            // A child that has its own children opens the intermediate screen again, which lets
            // this view model walk down the tree one level at a time. Other children open the leaf
            // screen.
            var screen = service.HasChildren
                ? NavigationScreeTransitionTokens.ExtrasIntermediate
                : NavigationScreeTransitionTokens.ExtrasLeaf;

            this.navigationService.Value.NavigateTo(screen, nav);
        }

        private void MakeClaim(string? url)
        {
            this.loggingService.Value.LogEvent(
                StringTable.Text081,
                new List<KeyValuePair<string, string?>>
                { new (StringTable.Text082, url) },
                false);

            // The check runs through the main-thread dispatcher, and the method returns without
            // waiting for it to finish. Unlike NavigateTo, it passes the nullable person id
            // unchanged.
            this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(async () =>
            {
                await this.savedClaimStore.Value.CheckExistingClaimAsync(this.selectedPersonId);
            });
        }
    }
}
