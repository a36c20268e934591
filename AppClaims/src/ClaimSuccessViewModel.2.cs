/*
 * Backs a claim success screen. LoadClaim copies a ClaimSummary into bindable properties and
 * builds analytics context data, and Done navigates to a route read from resources. The explicit
 * IConnectivityService member forwards pre-rating dialog requests to an injected
 * IConnectivityService. Data setters pass SetProperty an extra argument looked up from resources.
 * Attachment names live in one ObservableCollection created in the constructor and refilled in
 * place. Services are Lazy and are resolved on first use.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Bravavel.Mobile.MyBravavel.Core.ViewModels;
using CommunityToolkit.Mvvm.Input;

namespace App.Claims
{
    public sealed class ClaimSuccessViewModel : DeactivatableBase, IConnectivityService
    {
        public const string SuccessEventName = "oshc.claim.success";
        private readonly System.Lazy<NavigationService> _navigationService;
        /// <summary>
        /// Used only by the explicit ShowPreRatingDialogAsync at the end of the class, which hands
        /// each call to this service.
        /// </summary>
        private readonly System.Lazy<IConnectivityService> _preRatingService;
        private readonly System.Lazy<IAnalyticsTracker> _analyticsTracker;
        private bool? _isProviderPaid;
        private PaymentMethod? _paymentMethod;
        private string _referenceNumber;
        private RelayCommand _doneCommand;
        private Dictionary<string, List<KeyValuePair<string, string>>> _claimDetails;
        /// <summary>
        /// Readonly and created once in the constructor. LoadClaim clears and refills it rather
        /// than replacing it, so anything holding this instance keeps seeing current names.
        /// </summary>
        private readonly ObservableCollection<string> _attachmentFileNames;
        private List<KeyValuePair<string, string>> _analyticsContextData;

        public ClaimSuccessViewModel(System.Lazy<NavigationService> navigationService,
            System.Lazy<IConnectivityService> preRatingService,
            System.Lazy<IAnalyticsTracker> analyticsTracker)
        {
            _navigationService = navigationService;
            _attachmentFileNames = new ObservableCollection<string>();
            _preRatingService = preRatingService;
            _analyticsTracker = analyticsTracker;
        }

        public Dictionary<string, List<KeyValuePair<string, string>>> ClaimDetails
        {
            get => _claimDetails;
            private set => SetProperty(ref _claimDetails, value, ResourceStrings.GetString(51593));
        }

        public RelayCommand DoneCommand
        {
            get
            {
                // Built on first read and cached, so every binding gets the same command instance.
                if ((_doneCommand == null ? 0 : 1) == 0)
                {
                    _doneCommand = new RelayCommand(Done);
                }
                return _doneCommand;
            }
        }

        public string ReferenceNumber
        {
            get => _referenceNumber;
            private set => SetProperty(ref _referenceNumber, value, ResourceStrings.GetString(51610));
        }

        public ObservableCollection<string> AttachmentFileNames => _attachmentFileNames;

        /// <summary>
        /// Unlike the other loaded values, this setter is public, so callers can change it after
        /// LoadClaim.
        /// </summary>
        public bool? IsProviderPaid
        {
            get => _isProviderPaid;
            set => SetProperty(ref _isProviderPaid, value, ResourceStrings.GetString(51643));
        }

        public PaymentMethod? PaymentMethod
        {
            get => _paymentMethod;
            private set => SetProperty(ref _paymentMethod, value, ResourceStrings.GetString(51656));
        }

        public System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>> AnalyticsContextData
        {
            get => _analyticsContextData;
            private set => _analyticsContextData = value;
        }

        public void LoadClaim(ClaimSummary claim)
        {
            // A null claim returns early and leaves every property, the attachment list and the
            // analytics data as they were.
            if ((claim == null ? 0 : 1) == 0)
            {
                return;
            }

            ClaimDetails = claim.ClaimDetails;
            ReferenceNumber = claim.ReferenceNumber;
            IsProviderPaid = claim.IsProviderPaid;
            PaymentMethod = claim.PaymentMethod;
            // Clearing first means loading a second claim replaces the previous names instead of
            // appending to them. An empty source leaves the collection empty.
            AttachmentFileNames.Clear();
            foreach (var fileName in claim.AttachmentFileNames)
            {
                AttachmentFileNames.Add(fileName);
            }

            // Starts from the tracker's membership category list and adds a status and the claim's
            // service title.
            var contextData = _analyticsTracker.Value.MembershipCategoryData();
            // The status is always the Paid member of Status, whatever the claim holds, and
            // ToString on that enum value yields the text "Paid".
            contextData.Add(new System.Collections.Generic.KeyValuePair<string, string>(AnalyticsEvents.ClaimStatusKey, Status.Paid.ToString()));
            contextData.Add(new System.Collections.Generic.KeyValuePair<string, string>(AnalyticsEvents.ServiceTitleKey,
                claim.ServiceTitle));
            // Assigned straight to the field, so unlike the SetProperty-backed properties no
            // SetProperty call is made here.
            AnalyticsContextData = contextData;
        }

        private void Done()
        {
            _navigationService.Value.NavigateTo(ResourceStrings.GetString(51678));
        }

        /// <summary>
        /// Explicit implementation, so it is reachable only through an IConnectivityService
        /// reference. It awaits the injected service with the same flag and token, so cancellation
        /// passes straight through.
        /// </summary>
        async Task IConnectivityService.ShowPreRatingDialogAsync(bool value, CancellationToken cancellationToken)
        {
            await _preRatingService.Value.ShowPreRatingDialogAsync(value, cancellationToken);
        }
    }
}
