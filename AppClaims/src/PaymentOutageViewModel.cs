using CommunityToolkit.Mvvm.Input;
using System;

namespace App.Claims
{
    /// <summary>
    /// Outage ViewModel for handling maintenance.
    /// </summary>
    public sealed class PaymentOutageViewModel : ViewModelBase
    {
        /// <summary>
        /// Outage key.
        /// </summary>
        public const string PaymentOutageKey = "payments.outage";

        /// <summary>
        /// The navigation service.
        /// </summary>
        private readonly Lazy<INavigationService> navigationService;

        /// <summary>
        /// The Html provider.
        /// </summary>
        private readonly Lazy<IHtmlProvider> htmlProvider;

        /// <summary>
        /// The device service.
        /// </summary>
        private readonly Lazy<IDeviceService> deviceService;

        /// <summary>
        /// The analytics service.
        /// </summary>
        private readonly Lazy<IAnalyticsService> analyticsService;

        /// <summary>
        /// Back command.
        /// </summary>
        private RelayCommand backCommand;

        /// <summary>
        /// Call command.
        /// </summary>
        private RelayCommand callCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="PaymentOutageViewModel" /> class.
        /// </summary>
        /// <param name="navigationService">The navigation service.</param>
        /// <param name="htmlProvider">The Html provider.</param>
        /// <param name="deviceService">The device service.</param>
        /// <param name="analyticsService">The analytics service.</param>
        public PaymentOutageViewModel(
            Lazy<INavigationService> navigationService,
            Lazy<IHtmlProvider> htmlProvider,
            Lazy<IDeviceService> deviceService,
            Lazy<IAnalyticsService> analyticsService)
        {
            // Only the Lazy wrappers are stored here; no service is resolved until a command runs
            // or StyledText is read, so building this ViewModel creates none of them.
            this.navigationService = navigationService;
            // BackCommand and CallCommand are each created on first access and then reused, so
            // bindings always see the same command instance.
            this.deviceService = deviceService;
            this.analyticsService = analyticsService;
            // Each read of StyledText calls the provider again; nothing is cached, so a binding
            // that refreshes receives freshly styled HTML.
            this.htmlProvider = htmlProvider;
        }

        /// <summary>
        /// Gets the back command.
        /// </summary>
        public RelayCommand BackCommand => this.backCommand ?? (this.backCommand = new RelayCommand(GoBack));

        /// <summary>
        /// Gets the call command.
        /// </summary>
        public RelayCommand CallCommand => this.callCommand ?? (this.callCommand = new RelayCommand(Call));

        /// <summary>
        /// Gets the styled outage text.
        /// </summary>
        public string StyledText => this.htmlProvider.Value.GetStyledHtml(Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.PaymentOutageText, null);

        /// <summary>
        /// Go back to the app.
        /// </summary>
        private void GoBack() => this.navigationService.Value.GoBack();

        /// <summary>
        /// Call to the specified number.
        /// </summary>
        private void Call()
        {
            // The analytics event is logged before the dialer opens, so it is recorded even if
            // placing the call fails or moves the app to the background.
            this.analyticsService.Value.LogEvent(StringTable.Text271, null, false, false, null);
            // The number comes from the app resources rather than from the caller, so every outage
            // call goes to the same support line.
            this.deviceService.Value.MakeACall(Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.PaymentOutageCallNumber);
        }
    }
}
