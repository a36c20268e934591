using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;

namespace App.Claims
{
    /// <summary>
    /// Extras Leaf View Model.
    /// </summary>
    public sealed class ServiceDetailViewModel : MessengerViewModel
    {
        /// <summary>
        /// The navigation key.
        /// </summary>
        public const string LeafNodeKey = "extrasleafnode";

        /// <summary>
        /// Dependencies are held as Lazy so each service is resolved on first use.
        /// </summary>
        private readonly Lazy<MembershipService> applicationWorkerLazy;
        private readonly Lazy<CoverDetailsService> documentWorkerLazy;
        private readonly Lazy<IDateFormatter> platformDependencyWorkerLazy;
        private readonly Lazy<IAnalyticsTracker> logEventWorkerLazy;

        private string serviceName;
        private ServiceBenefit service;

        private RelayCommand viewProductSheetCommand;

        private string limitMessage;
        /// <summary>
        /// This backing field is only ever read by its property; nothing in this class sets it.
        /// </summary>
        private DateTime? entitlementMessageDate;

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceDetailViewModel" /> class.
        /// </summary>
        /// <param name="applicationWorker">Membership Service.</param>
        /// <param name="documentWorker">Cover Details Service.</param>
        /// <param name="platformDependencyWorker">Date Formatter.</param>
        /// <param name="logEventWorker">Analytics Tracker.</param>
        public ServiceDetailViewModel(
            Lazy<MembershipService> applicationWorker,
            Lazy<CoverDetailsService> documentWorker,
            Lazy<IDateFormatter> platformDependencyWorker,
            Lazy<IAnalyticsTracker> logEventWorker)
        {
            this.applicationWorkerLazy = applicationWorker;
            this.documentWorkerLazy = documentWorker;
            this.platformDependencyWorkerLazy = platformDependencyWorker;
            this.logEventWorkerLazy = logEventWorker;
        }

        /// <summary>
        /// Gets the Service Name.
        /// </summary>
        public string ServiceName
        {
            get => this.serviceName;
            private set => this.SetProperty(ref this.serviceName, value);
        }

        /// <summary>
        /// Gets the Limit Message.
        /// </summary>
        public string LimitMessage
        {
            get => this.limitMessage;
            private set => this.SetProperty(ref this.limitMessage, value);
        }

        /// <summary>
        /// Gets the entitlement message date.
        /// </summary>
        public DateTime? EntitlementMessageDate
        {
            get => this.entitlementMessageDate;
            private set => this.SetProperty(ref this.entitlementMessageDate, value);
        }

        /// <summary>
        /// Gets the description of the service.
        /// </summary>
        public string ServiceDescription => this.Service?.Data?.ServiceDescription;

        /// <summary>
        /// Gets the benefits used.
        /// </summary>
        public decimal BenefitsUsed => (this.Service as BenefitBase)?.TotalBenefitUsed ?? 0;

        /// <summary>
        /// Gets the benefits remaining.
        /// </summary>
        public decimal BenefitsRemaining => this.Service?.TotalBenefitRemaining ?? 0;

        /// <summary>
        /// Gets the benefits total, or returns 0 if null.
        /// </summary>
        public decimal BenefitsTotal => this.Service?.TotalBenefits ?? 0;

        /// <summary>
        /// Gets a value indicating whether this instance is unlimited.
        /// </summary>
        public bool IsUnlimited => this.Service?.IsUnlimited ?? false;

        /// <summary>
        /// Gets a value indicating whether this instance is in the waiting period.
        /// </summary>
        public bool IsInWaitingPeriod => this.Service?.IsInWaitingPeriod ?? false;

        /// <summary>
        /// Gets the open pdf command.
        /// </summary>
        public RelayCommand ViewProductSheetCommand =>
            this.viewProductSheetCommand ??= new RelayCommand(this.ViewProductSheet);

        /// <summary>
        /// The computed properties read through this service, so a new value must also raise their
        /// change events.
        /// </summary>
        private ServiceBenefit Service
        {
            get => this.service;
            set
            {
                // Change events fire only when a different instance is set; setting the same
                // instance raises nothing.
                if (this.SetProperty(ref this.service, value))
                {
                    this.NotifyPropertyChanges();
                }
            }
        }

        /// <summary>
        /// Applies the navigation arguments.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <exception cref="ArgumentNullException">context.</exception>
        public void ApplyNavigationArguments(NavigationArguments2 context)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context), "Must be included to use this ViewModel");
            }

            this.ServiceName = context.ServiceName;
            this.Service = context.Service;
            // Service is dereferenced without a null check, so arguments without a service throw
            // here. The message is built after Service is set, so it reflects the new service.
            this.LimitMessage = this.Service.GetEntitlementMessage(this.platformDependencyWorkerLazy.Value);
        }

        /// <summary>
        /// Log event of viewing extras screen
        /// </summary>
        public void TrackLeafView()
        {
            this.logEventWorkerLazy.Value.LogEvent(StringTable.Text027, new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(AnalyticsEvents.ExtrasServiceName, this.ServiceName) }, true, false, null);
        }

        private void NotifyPropertyChanges()
        {
            this.OnPropertyChanged(nameof(this.ServiceDescription));
            this.OnPropertyChanged(nameof(this.BenefitsUsed));
            this.OnPropertyChanged(nameof(this.BenefitsRemaining));
            this.OnPropertyChanged(nameof(this.BenefitsTotal));
            this.OnPropertyChanged(nameof(this.IsUnlimited));
            this.OnPropertyChanged(nameof(this.IsInWaitingPeriod));
        }

        private async Task OpenProductSheet()
        {
            // Nothing is opened until membership data reports ready; a not-ready result returns
            // quietly.
            if (await this.applicationWorkerLazy.Value.IsReadyAsync() == false)
            {
                return;
            }

            // Any missing link in the cover chain leaves the URL null and the command does
            // nothing.
            var fileUrl = this.applicationWorkerLazy.Value.Membership.Cover?.ProductDetailsForCover?.AncillaryProduct?.UrlToPdf;
            // Only an absolute URI is accepted; a relative or malformed string is dropped without
            // a message.
            if (fileUrl == null || Uri.TryCreate(fileUrl, UriKind.Absolute, out var url) == false)
            {
                return;
            }

            await this.documentWorkerLazy.Value.DownloadAndViewPdfAsync(url, string.Empty);
        }

        /// <summary>
        /// async void is the shape RelayCommand expects. An exception thrown here is not returned
        /// to the caller.
        /// </summary>
        private async void ViewProductSheet()
        {
            await this.OpenProductSheet();
        }
    }
}
