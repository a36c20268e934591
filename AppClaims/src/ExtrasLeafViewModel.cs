/*
 * View model for the leaf screen of an extras benefit. ApplyNavigationParameter stores the service
 * name and the service, then builds LimitMessage from the service's GetEntitlementMessage using
 * the date formatter. The benefit figures are derived from the stored service and fall back to
 * zero or false when there is none. Because these figures have no fields of their own, the private
 * ExtrasService setter raises change notifications for them whenever the service changes.
 * ViewProductSheetCommand waits for the membership session, reads the product PDF url from the
 * cover and opens it when it is a valid absolute URI.
 */
using CommunityToolkit.Mvvm.Input;

namespace App.Claims
{
    public sealed class ExtrasLeafViewModel : MessengerViewModelBase
    {
        public const string LeafNodeKey = "extrasleafnode";

        private readonly Lazy<IMembershipSession> membershipSession;
        private readonly Lazy<IPdfViewer> pdfViewer;
        private readonly Lazy<IDateFormatter> dateFormatter;
        private readonly Lazy<IAnalyticsService> loggingService;
        private string? serviceName;
        private BenefitViewModel? extrasService;
        private RelayCommand? viewProductSheetCommand;
        private string? limitMessage;
        private DateTime? entitlementMessageDate;

        public ExtrasLeafViewModel(
            Lazy<IMembershipSession> membershipSession,
            Lazy<IPdfViewer> pdfViewer,
            Lazy<IDateFormatter> dateFormatter,
            Lazy<IAnalyticsService> loggingService)
        {
            this.membershipSession = membershipSession;
            this.pdfViewer = pdfViewer;
            this.dateFormatter = dateFormatter;
            this.loggingService = loggingService;
        }

        public string? ServiceName
        {
            get => this.serviceName;

            private set
            {
                this.SetProperty(ref this.serviceName, value, nameof(this.ServiceName));
            }
        }

        public string? LimitMessage
        {
            get => this.limitMessage;

            private set
            {
                this.SetProperty(ref this.limitMessage, value, nameof(this.LimitMessage));
            }
        }

        public DateTime? EntitlementMessageDate
        {
            get => this.entitlementMessageDate;

            private set
            {
                this.SetProperty(ref this.entitlementMessageDate, value, nameof(this.EntitlementMessageDate));
            }
        }

        public string? ServiceDescription => this.extrasService?.Data?.ServiceDescription;

        /// <summary>
        /// Only a BenefitsSummary reports an amount used. Any other service type gives 0 here, even
        /// though it may still supply a remaining amount and a total.
        /// </summary>
        public decimal BenefitsUsed => (this.extrasService as BenefitsSummary)?.TotalBenefitUsed ?? decimal.Zero;

        public decimal BenefitsRemaining => this.extrasService?.TotalBenefitRemaining ?? decimal.Zero;

        public decimal BenefitsTotal => this.extrasService?.TotalBenefits ?? decimal.Zero;

        public bool IsUnlimited => this.extrasService?.IsUnlimited ?? false;

        public bool IsInWaitingPeriod => this.extrasService?.IsInWaitingPeriod ?? false;

        public RelayCommand ViewProductSheetCommand
        {
            get
            {
                // The command is created on first read and then reused.
                return this.viewProductSheetCommand ??= new RelayCommand(this.ViewProductSheetAsync);
            }
        }

        private BenefitViewModel? ExtrasService
        {
            get => this.extrasService;

            set
            {
                // SetProperty returns true only when the value actually changes, so assigning the
                // same service again raises no notifications for the derived properties.
                if (this.SetProperty(ref this.extrasService, value, nameof(this.ExtrasService)))
                {
                    this.NotifyDataChanges();
                }
            }
        }

        public void ApplyNavigationParameter(BookingRequest navigationResult)
        {
            if (navigationResult is null)
            {
                throw new ArgumentNullException(nameof(navigationResult), $"{nameof(navigationResult)} cannot be null");
            }

            this.ServiceName = navigationResult.ServiceName;
            this.ExtrasService = navigationResult.Service;
            // Service must not be null here, because ExtrasService is dereferenced. This call runs
            // after ExtrasService has been set, so it reads the new service.
            this.LimitMessage = this.ExtrasService!.GetEntitlementMessage(this.dateFormatter.Value);
        }

        public void LogView()
        {
            this.loggingService.Value.LogEvent(StringTable2.Text027, new List<KeyValuePair<string, string?>>()
            {
                new (StringTable.Text082, this.ServiceName),
            });
        }

        private void NotifyDataChanges()
        {
            // This list has to match the getters above that read extrasService. A new derived
            // property needs its own line here, or bindings will keep showing the old value.
            this.OnPropertyChanged(nameof(this.ServiceDescription));
            this.OnPropertyChanged(nameof(this.BenefitsUsed));
            this.OnPropertyChanged(nameof(this.BenefitsRemaining));
            this.OnPropertyChanged(nameof(this.BenefitsTotal));
            this.OnPropertyChanged(nameof(this.IsUnlimited));
            this.OnPropertyChanged(nameof(this.IsInWaitingPeriod));
        }

        /// <summary>
        /// RelayCommand takes a synchronous delegate, so the method is async void: Execute returns
        /// at the first await, before the PDF is opened. ConfigureAwait(true) resumes each step on
        /// the captured context.
        /// </summary>
        private async void ViewProductSheetAsync()
        {
            // Nothing happens while the membership session is not ready.
            if (!await this.membershipSession.Value.IsReadyAsync().ConfigureAwait(true))
            {
                return;
            }

            var membership = this.membershipSession.Value.Membership;
            // If any link in the cover chain is missing, pdfUrl becomes null.
            var pdfUrl = membership.Cover?.ProductDetailsForCover?.AncillaryProduct?.UrlToPdf;
            // Relative or malformed strings fail TryCreate. For example, "docs/sheet.pdf" is not
            // absolute, so no download is attempted.
            if (pdfUrl is null || !Uri.TryCreate(pdfUrl, UriKind.Absolute, out var uri))
            {
                return;
            }

            await this.pdfViewer.Value.DownloadAndViewPdfAsync(uri, string.Empty).ConfigureAwait(true);
        }
    }
}
