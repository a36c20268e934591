/*
 * Builds the read-only state behind a claim detail screen from a ClaimHeader returned by the
 * claims API. InitViewModel is the entry point: it stores the header, refills the treatment item
 * list (optionally limited by a member suffix filter), copies header fields into bindable
 * properties and then logs an analytics event. Setting Provider or ReferringProvider rebuilds the
 * display name and address strings, and setting BenefitPaid or FeeCharged calls the
 * AdditionalCalculations hook for derived classes. ShowPreRatingDialogAsync hands the pre-rating
 * prompt to the injected ClaimStatusService unless the claim was rejected.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Bravavel.Mobile.GarvaRel.Core.Resources;

namespace App.Claims
{
    /// <summary>
    /// The self-referencing generic parameter lets the attachment upload base work with the
    /// concrete view model type; the class also implements ClaimStatusService by delegating to an
    /// injected instance.
    /// </summary>
    public abstract class ClaimDetailBase<TBaseViewModel> :
        AttachmentUploadViewModel<TBaseViewModel>, ClaimStatusService where TBaseViewModel : ClaimDetailBase<TBaseViewModel>
    {
        /// <summary>
        /// One collection instance lives for the whole view model and is cleared and refilled on
        /// each InitViewModel call, so bindings attached to it keep working across reloads.
        /// </summary>
        private readonly ObservableCollection<ClaimItem3> claimedTreatmentItems =
            new ObservableCollection<ClaimItem3>();

        /// <summary>
        /// The services are held as Lazy and resolved only on first use of .Value, so building the
        /// view model does not build them.
        /// </summary>
        private readonly Lazy<ClaimStatusService> preRatingServiceLazy;
        private readonly Lazy<IAnalyticsService> customLocalytics;
        private readonly Lazy<IMembershipSession> membershipServiceLazy;
        private readonly Lazy<IModalityService> modalitiesService;
        private DateTime submittedDate;
        private string email;
        private int claimantSuffix;
        private bool isPendingClaim;
        private Status status;
        private string claimNumber;
        private ClaimType claimType;
        private HealthProvider provider;
        private decimal? feeCharged;
        private decimal? benefitPaid;
        private bool receiptsUploaded;
        private bool isReferringProvider;
        private ClaimHeader claimResponseModel;
        private string providerAddress;
        private string providerName;
        private string referringProviderAddress;
        private string referringProviderName;
        private HealthProvider referringProvider;
        private List<KeyValuePair<string, string>> analyticsContextData;
        private bool navigatedFromHistory;
        /// <summary>
        /// Only read while items are being filled, so SetSuffixFilter has to be called before
        /// InitViewModel for the filter to apply.
        /// </summary>
        protected int? SuffixFilter { get; private set; }

        protected ClaimDetailBase(
            Lazy<IUserFeedbackService> userFeedbackService,
            Lazy<IFileSourceProvider> fileSourceProvider,
            Lazy<IImageProcessor> imageProcessor,
            Lazy<IFileSystem> fileSystem,
            Lazy<IMembershipSession> membershipServiceLazy,
            Lazy<IConfigurationService> configurationService,
            Lazy<ClaimStatusService> preRatingService,
            Lazy<IAnalyticsService> customLocalytics,
            Lazy<IMainThreadDispatcher> mainThreadDispatcher,
            Lazy<IModalityService> modalitiesService)
            : base(userFeedbackService, fileSourceProvider, imageProcessor, fileSystem, configurationService, mainThreadDispatcher)
        {
            this.membershipServiceLazy = membershipServiceLazy;
            this.preRatingServiceLazy = preRatingService;
            this.customLocalytics = customLocalytics;
            this.modalitiesService = modalitiesService;
        }

        public ObservableCollection<ClaimItem3> ClaimedTreatmentItems => this.claimedTreatmentItems;

        public DateTime SubmittedDate
        {
            get => this.submittedDate;
            private set => this.SetProperty(ref this.submittedDate, value, nameof(SubmittedDate));
        }

        public Status Status
        {
            get => this.status;
            private set => this.SetProperty(ref this.status, value, nameof(Status));
        }

        public string ClaimNumber
        {
            get => this.claimNumber;
            private set => this.SetProperty(ref this.claimNumber, value, nameof(ClaimNumber));
        }

        public ClaimType ClaimType
        {
            get => this.claimType;
            private set => this.SetProperty(ref this.claimType, value, nameof(ClaimType));
        }

        /// <summary>
        /// This is a plain field setter with no change notification; its only use here is picking
        /// the default analytics event name.
        /// </summary>
        public bool NavigatedFromHistory
        {
            get => this.navigatedFromHistory;
            set => this.navigatedFromHistory = value;
        }

        /// <summary>
        /// Adds each item's MedicareBenefit, counting null as 0, and is true only for a positive
        /// total; for example items with 0, null and 12.50 total 12.50 and give true, while an
        /// empty list totals 0 and gives false.
        /// </summary>
        public bool IsDomesticMedical
        {
            get
            {
                if (this.ClaimedTreatmentItems == null)
                {
                    return false;
                }

                var sum = this.ClaimedTreatmentItems.Sum(x => x.MedicareBenefit ?? 0);
                return sum > 0;
            }
        }

        public string ProviderAddress
        {
            get => this.providerAddress;
            private set => this.SetProperty(ref this.providerAddress, value, nameof(ProviderAddress));
        }

        public string ProviderName
        {
            get => this.providerName;
            private set => this.SetProperty(ref this.providerName, value, nameof(ProviderName));
        }

        public string ReferringProviderAddress
        {
            get => this.referringProviderAddress;
            private set => this.SetProperty(ref this.referringProviderAddress, value, nameof(ReferringProviderAddress));
        }

        public string ReferringProviderName
        {
            get => this.referringProviderName;
            private set => this.SetProperty(ref this.referringProviderName, value, nameof(ReferringProviderName));
        }

        public List<KeyValuePair<string, string>> AnalyticsContextData
        {
            get => this.analyticsContextData;
            private set => this.analyticsContextData = value;
        }

        /// <summary>
        /// Each set calls AdditionalCalculations even when the value has not changed.
        /// </summary>
        public decimal? FeeCharged
        {
            get => this.feeCharged;
            private set
            {
                this.SetProperty(ref this.feeCharged, value, nameof(this.FeeCharged));
                this.AdditionalCalculations();
            }
        }

        public decimal? BenefitPaid
        {
            get => this.benefitPaid;
            private set
            {
                this.SetProperty(ref this.benefitPaid, value, nameof(this.BenefitPaid));
                this.AdditionalCalculations();
            }
        }

        public bool ReceiptsUploaded
        {
            get => this.receiptsUploaded;
            set => this.SetProperty(ref this.receiptsUploaded, value, nameof(this.ReceiptsUploaded));
        }

        public bool IsReferringProvider
        {
            get => this.isReferringProvider;
            private set => this.SetProperty(ref this.isReferringProvider, value, nameof(this.IsReferringProvider));
        }

        public ClaimHeader ClaimResponseModel
        {
            get => this.claimResponseModel;
            set => this.SetProperty(ref this.claimResponseModel, value, nameof(this.ClaimResponseModel));
        }

        private string Email
        {
            get => this.email;
            set => this.SetProperty(ref this.email, value, nameof(this.Email));
        }

        private int ClaimantSuffix
        {
            get => this.claimantSuffix;
            set => this.SetProperty(ref this.claimantSuffix, value, nameof(this.ClaimantSuffix));
        }

        private bool IsPendingClaim
        {
            get => this.isPendingClaim;
            set => this.SetProperty(ref this.isPendingClaim, value, nameof(this.IsPendingClaim));
        }

        /// <summary>
        /// Assigning a provider at once rebuilds ProviderName and ProviderAddress from the backing
        /// field.
        /// </summary>
        private HealthProvider Provider
        {
            get => this.provider;
            set
            {
                this.SetProperty(ref this.provider, value, nameof(this.Provider));
                this.CreateProviderFromModel();
            }
        }

        private HealthProvider ReferringProvider
        {
            get => this.referringProvider;
            set
            {
                this.SetProperty(ref this.referringProvider, value, nameof(this.ReferringProvider));
                this.CreateReferringProviderFromModel();
            }
        }

        /// <summary>
        /// Returns false when there is no header or no item list, but true for an empty item list,
        /// because All holds for an empty sequence.
        /// </summary>
        protected bool HasOnlyUnknownPaymentItems
        {
            get
            {
                if (this.ClaimResponseModel != null && this.ClaimResponseModel.Items != null)
                {
                    return this.ClaimResponseModel.Items.All(item => item.PaymentMethod == ClaimPaymentMethod.Unknown);
                }

                return false;
            }
        }

        /// <summary>
        /// Called from the BenefitPaid and FeeCharged setters; during InitViewModel it runs twice,
        /// and only the second run, after FeeCharged, sees both totals from the new header.
        /// </summary>
        protected virtual void AdditionalCalculations()
        {
            // To be overridden by the derived class
        }

        /// <summary>
        /// Produces "{For} {name} {On}" from the two resource strings around the member display
        /// name.
        /// </summary>
        public string GetMemberLineTitle(int personSuffix)
        {
            return $"{AppResources.For} {this.GetMemberDisplayName(personSuffix)} {AppResources.On}";
        }

        /// <summary>
        /// Looks up the member authorised to claim for with a matching suffix; when none matches it
        /// uses the first member in that list instead.
        /// </summary>
        private string GetMemberDisplayName(int personSuffix)
        {
            var member = this.membershipServiceLazy.Value.MembersAuthorizedToClaimFor
                .FirstOrDefault(x => x.Suffix == personSuffix);
            return member == null
                ? this.membershipServiceLazy.Value.MembersAuthorizedToClaimFor.First().DisplayName
                : member.DisplayName;
        }

        /// <summary>
        /// A null header returns at once and leaves all existing state as it was. The header is
        /// stored first because both the item fill and the field copy read ClaimResponseModel, and
        /// analytics runs last so it sees the new header.
        /// </summary>
        public async Task InitViewModel(ClaimHeader claimResponse, string eventName = null)
        {
            if (claimResponse == null)
            {
                return;
            }

            this.ClaimResponseModel = claimResponse;
            // Clearing first stops a second InitViewModel call from adding items twice.
            this.ClaimedTreatmentItems.Clear();
            this.AddClaimedTreatmentItems();
            this.CreateClaimResponseFromModel();
            await this.LogAnalyticsAsync(eventName);
        }

        /// <summary>
        /// With no suffix filter every item from the header is added; with a filter an item is kept
        /// only if its suffix equals the filter and also belongs to a member with claims authority.
        /// </summary>
        private void AddClaimedTreatmentItems()
        {
            var memberListSuffix = this.membershipServiceLazy.Value.MembersWithClaimsAuthorityFor
                .Select(x => x.PersonSuffix);

            // A header with no item list leaves the collection empty, since it was cleared just
            // before this call.
            if (this.ClaimResponseModel.Items == null)
            {
                return;
            }

            var filteredItems = this.SuffixFilter.HasValue ?
                this.ClaimResponseModel.Items.Where(x =>
                    memberListSuffix.Contains(x.Suffix) && x.Suffix == this.SuffixFilter.Value) : this.ClaimResponseModel.Items;

            foreach (var treatmentItem in filteredItems)
            {
                this.ClaimedTreatmentItems.Add(treatmentItem);
            }
        }

        /// <summary>
        /// Starts from the membership category pairs given by the analytics service, then adds a
        /// modality pair and a status pair before logging; the local list is not stored in
        /// AnalyticsContextData.
        /// </summary>
        private async Task LogAnalyticsAsync(string eventName = null)
        {
            var analyticsContextData = this.customLocalytics.Value.MembershipCategoryData();

            // When the modality service returns null or an empty title, the numeric ModalityId is
            // logged as text instead.
            var modalityName =
                await this.modalitiesService.Value.GetModalityTitleByIdAsync(this.ClaimResponseModel.ModalityId);

            analyticsContextData.Add(
                new KeyValuePair<string, string>(
                    StringTable.Text021,
                    string.IsNullOrEmpty(modalityName)
                        ? this.ClaimResponseModel.ModalityId.ToString()
                        : modalityName));

            analyticsContextData.Add(
                new KeyValuePair<string, string>(
                    StringTable.Text085,
                    this.ClaimResponseModel.Status.ToString()));

            // An explicit event name always wins; otherwise the choice depends on
            // NavigatedFromHistory.
            if (string.IsNullOrEmpty(eventName))
            {
                eventName = this.NavigatedFromHistory
                    ? StringTable2.Text029
                    : StringTable2.Text039;
            }

            this.customLocalytics.Value.LogEvent(eventName, analyticsContextData, true, false, null);
        }

        /// <summary>
        /// IsReferringProvider is set from the header before ReferringProvider, so the flag is
        /// already current when the referring provider setter rebuilds its name and address.
        /// </summary>
        private void CreateClaimResponseFromModel()
        {
            this.IsPendingClaim = this.ClaimResponseModel.IsPending;
            this.Status = this.ClaimResponseModel.Status;
            this.ClaimNumber = this.ClaimResponseModel.ClaimNumber;
            this.ClaimType = this.ClaimResponseModel.ClaimType;
            this.ClaimantSuffix = this.ClaimResponseModel.ClaimantSuffix;
            this.Email = this.ClaimResponseModel.Email;
            this.Provider = this.ClaimResponseModel.Provider;
            this.IsReferringProvider = this.ClaimResponseModel.ReferringProvider != null;
            this.ReferringProvider = this.ClaimResponseModel.ReferringProvider;
            this.SubmittedDate = this.ClaimResponseModel.SubmittedDate;
            // BenefitPaid is set before FeeCharged, so the first AdditionalCalculations run still
            // sees the previous header's fee.
            this.BenefitPaid = this.ClaimResponseModel.TotalBenefitPaid;
            this.FeeCharged = this.ClaimResponseModel.TotalFeeCharged;
        }

        /// <summary>
        /// Only stores the value; items already in ClaimedTreatmentItems are not filtered again
        /// until the next InitViewModel.
        /// </summary>
        public void SetSuffixFilter(int? suffix)
        {
            this.SuffixFilter = suffix;
        }

        private void CreateProviderFromModel()
        {
            this.CreateProviderAddress();
            this.CreateProviderName();
        }

        /// <summary>
        /// With initials the name reads as upper-case initials, a space and the converted provider
        /// name; without initials it is the converted name alone, or null if that name is null. A
        /// null provider gives an empty string.
        /// </summary>
        private void CreateProviderName()
        {
            if (this.provider != null)
            {
                this.ProviderName = string.IsNullOrEmpty(this.provider.Initials)
                    ? this.provider.ProviderName?.ToPascalCase(false)
                    : $"{this.provider.Initials.ToUpper()} {this.provider.ProviderName.ToPascalCase(false)}";
            }
            else
            {
                this.ProviderName = string.Empty;
            }
        }

        /// <summary>
        /// Address1 and Address2 are always joined with one space, even when Address2 is empty;
        /// Address3, State and Postcode are each added after a space only when non-empty, with
        /// State upper-cased. For example State "nsw", Postcode "2000" and an empty Address3 end
        /// the text in " NSW 2000".
        /// </summary>
        private void CreateProviderAddress()
        {
            if (this.provider != null)
            {
                var providerAddressFormat = string.Concat(
                    this.provider.Address1.ToPascalCase(false),
                    @" ",
                    this.provider.Address2.ToPascalCase(false),
                    !string.IsNullOrEmpty(this.provider.Address3)
                        ? $@" {this.provider.Address3.ToPascalCase(false)}"
                        : string.Empty,
                    !string.IsNullOrEmpty(this.provider.State)
                        ? $@" {this.provider.State.ToUpper()}"
                        : string.Empty,
                    !string.IsNullOrEmpty(this.provider.Postcode)
                        ? $@" {this.provider.Postcode}"
                        : string.Empty);
                this.ProviderAddress = providerAddressFormat;
            }
            else
            {
                this.ProviderAddress = string.Empty;
            }
        }

        private void CreateReferringProviderFromModel()
        {
            this.CreateReferringProviderAddress();
            this.CreateReferringProviderName();
        }

        /// <summary>
        /// Uses the same initials and name rules as CreateProviderName, applied to the referring
        /// provider.
        /// </summary>
        private void CreateReferringProviderName()
        {
            if (this.referringProvider != null)
            {
                this.ReferringProviderName = string.IsNullOrEmpty(this.referringProvider.Initials)
                    ? this.referringProvider.ProviderName?.ToPascalCase(false)
                    : $"{this.referringProvider.Initials.ToUpper()} {this.referringProvider.ProviderName.ToPascalCase(false)}";
            }
            else
            {
                this.ReferringProviderName = string.Empty;
            }
        }

        /// <summary>
        /// Uses the same layout as CreateProviderAddress, applied to the referring provider; a null
        /// referring provider gives an empty address.
        /// </summary>
        private void CreateReferringProviderAddress()
        {
            if (this.referringProvider != null)
            {
                var providerAddressFormat = string.Concat(
                    this.referringProvider.Address1.ToPascalCase(false),
                    @" ",
                    this.referringProvider.Address2.ToPascalCase(false),
                    !string.IsNullOrEmpty(this.referringProvider.Address3)
                        ? $@" {this.referringProvider.Address3.ToPascalCase(false)}"
                        : string.Empty,
                    !string.IsNullOrEmpty(this.referringProvider.State)
                        ? $@" {this.referringProvider.State.ToUpper()}"
                        : string.Empty,
                    !string.IsNullOrEmpty(this.referringProvider.Postcode)
                        ? $@" {this.referringProvider.Postcode}"
                        : string.Empty);

                this.ReferringProviderAddress = providerAddressFormat;
            }
            else
            {
                this.ReferringProviderAddress = string.Empty;
            }
        }

        /// <summary>
        /// Status is only set by InitViewModel, so before the first load it holds the enum's
        /// default value and the dialog is not skipped for that reason.
        /// </summary>
        public async Task ShowPreRatingDialogAsync(bool isRequired, CancellationToken cancellationToken)
        {
            // A rejected claim returns without showing the dialog and without resolving the lazy
            // service.
            if (this.Status == Status.Rejected)
            {
                return;
            }

            await this.preRatingServiceLazy.Value.ShowPreRatingDialogAsync(isRequired, cancellationToken);
        }
    }
}
