/*
 * Backs the screen shown after a claim is submitted. ApplyClaimResult copies the claim details,
 * reference number, payment method, provider-paid flag and attachment names from a ClaimSubmission
 * into bindable properties, and builds analytics context data with a paid status. The Done command
 * returns to the home page. The class also implements ClaimStatusService by passing the pre-rating
 * dialog request on to another injected ClaimStatusService, so callers holding the interface reach
 * that implementation through this view model.
 */
using System;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Bravavel.Mobile.MyBravavel.Core.ViewModels;
using CommunityToolkit.Mvvm.Input;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;

namespace App.Claims
{
    public sealed class ClaimSuccessViewModel : ViewModelBase, ClaimStatusService
    {
        public const string SuccessLogEventName = "oshc.claim.success";

        private readonly Lazy<INavigationService> navigationService;
        private readonly Lazy<ClaimStatusService> preRatingViewModel;
        private readonly Lazy<IAnalyticsService> analyticsService;
        private Dictionary<string, List<KeyValuePair<string, string>>> claimDetails;
        private bool? isProviderPaid;
        private string referenceNumber;
        private PaymentMethod? paymentMethod;
        private RelayCommand doneCommand;
        /// <summary>
        /// This collection is readonly and created once in the constructor, so the bound instance
        /// never changes. ApplyClaimResult refills it in place rather than replacing it.
        /// </summary>
        private readonly ObservableCollection<string> attachmentFileNames;
        private List<KeyValuePair<string, string>> analyticsContextData;

        /// <summary>
        /// Initializes a new instance of the <see cref="ClaimSuccessViewModel"/> class.
        /// </summary>
        /// <param name="navigationService">Navigation Service.</param>
        /// <param name="preRatingViewModel">PreRatingViewModel.</param>
        /// <param name="analyticsService">Analytics service.</param>
        public ClaimSuccessViewModel(Lazy<INavigationService> navigationService, Lazy<ClaimStatusService> preRatingViewModel, Lazy<IAnalyticsService> analyticsService)
        {
            this.navigationService = navigationService;
            this.preRatingViewModel = preRatingViewModel;
            this.analyticsService = analyticsService;
            this.attachmentFileNames = new ObservableCollection<string>();
        }

        /// <summary>
        /// Gets the claim details.
        /// </summary>
        public Dictionary<string, List<KeyValuePair<string, string>>> ClaimDetails
        {
            get => this.claimDetails;
            private set => this.SetProperty(ref this.claimDetails, value);
        }

        /// <summary>
        /// Gets the Done command.
        /// </summary>
        public RelayCommand DoneCommand
        {
            get
            {
                return this.doneCommand ??= new RelayCommand(this.DoneCommandExecute);
            }
        }

        /// <summary>
        /// Gets the reference number.
        /// </summary>
        public string ReferenceNumber
        {
            get => this.referenceNumber;
            private set => this.SetProperty(ref this.referenceNumber, value);
        }

        /// <summary>
        /// Gets the attachment file names.
        /// </summary>
        public ObservableCollection<string> AttachmentFileNames => this.attachmentFileNames;

        /// <summary>
        /// Gets or sets a value indicating whether is provider paid.
        /// </summary>
        public bool? IsProviderPaid
        {
            get => this.isProviderPaid;
            // Unlike the other result properties, this setter is public, so a bound view or a
            // caller can change the value after ApplyClaimResult has set it.
            set => this.SetProperty(ref this.isProviderPaid, value);
        }

        /// <summary>
        /// Gets the payment method.
        /// </summary>
        public PaymentMethod? PaymentMethod
        {
            get => this.paymentMethod;
            private set => this.SetProperty(ref this.paymentMethod, value);
        }

        /// <summary>
        /// Gets Analytics Context Data.
        /// </summary>
        public List<KeyValuePair<string, string>> AnalyticsContextData
        {
            get { return this.analyticsContextData; }
            private set { this.analyticsContextData = value; }
        }

        /// <summary>
        /// This method is to apply the result of a submitted claim.
        /// </summary>
        /// <param name="parameter">The ClaimSubmission passed from previous page.</param>
        public void ApplyClaimResult(ClaimSubmission parameter)
        {
            // A null submission is ignored, which leaves every value from any earlier result in
            // place, including the earlier analytics context data.
            if (parameter == null)
            {
                return;
            }

            this.ClaimDetails = parameter.ClaimDetails;
            this.ReferenceNumber = parameter.ReferenceNumber;
            this.PaymentMethod = parameter.PaymentMethod;
            this.IsProviderPaid = parameter.IsProviderPaid;
            // Clearing before adding stops names from piling up across repeated calls. Observers
            // get a reset and then one add per name; two attachments, for example, give one reset
            // and two add notifications.
            this.attachmentFileNames.Clear();

            foreach (var fileName in parameter.AttachmentFileNames)
            {
                this.attachmentFileNames.Add(fileName);
            }

            // Instance for attach analytics dimension.
            List<KeyValuePair<string, string>> tempContextData = default;
            tempContextData = this.analyticsService.Value.MembershipCategoryData();
            tempContextData.Add(new KeyValuePair<string, string>(StringTable.Text021, parameter.ServiceTitle));
            // The status dimension is always the Paid value here, whatever the submission's
            // payment method or provider-paid flag.
            tempContextData.Add(new KeyValuePair<string, string>(StringTable.Text085, Status.Paid.ToString()));

            this.AnalyticsContextData = tempContextData;
        }

        private void DoneCommandExecute()
        {
            this.navigationService.Value.NavigateTo(NavigationConstants.HomeViewModel);
        }

        /// <summary>
        /// This is an explicit interface implementation, so it can only be reached through a
        /// ClaimStatusService reference. It awaits the injected service's own
        /// ShowPreRatingDialogAsync with the same flag and token, so cancellation and exceptions
        /// come through from that call.
        /// </summary>
        async Task ClaimStatusService.ShowPreRatingDialogAsync(bool showDialog, CancellationToken cancellationToken)
        {
            await this.preRatingViewModel.Value.ShowPreRatingDialogAsync(showDialog, cancellationToken);
        }
    }
}
