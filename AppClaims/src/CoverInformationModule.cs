/*
 * Declares a view model that adds nothing to HomeCoverViewModel except a public string constant.
 * Its constructor takes the same set of dependencies as the base and hands them on unchanged, so
 * all behaviour comes from the base class. Each dependency is wrapped in Lazy, so passing one
 * through does not resolve the service; it is created only when something first reads its Value.
 */
namespace App.Claims
{
    using System;
    using System.Collections.Generic;
    using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
    using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
    using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;

    internal sealed class CoverInformationModule : HomeCoverViewModel
    {
        /// <summary>
        /// Public constant whose value is the literal "coverinformation".
        /// </summary>
        public const string coverInformationId = "coverinformation";

        /// <summary>
        /// The base call is positional, so the order of these 24 arguments must match the base
        /// constructor's parameter order exactly. Adding, removing or reordering a dependency in
        /// HomeCoverViewModel needs the same change here. Note that the Lazy&lt;IUploadQueue&gt;
        /// argument is named sessionService and is passed in that slot unchanged.
        /// </summary>
        public CoverInformationModule(
            Lazy<IRemoteConfiguration> remoteConfiguration,
            Lazy<IDeviceCapabilities> deviceCapabilities,
            Lazy<MembershipService> membershipService,
            Lazy<IAnalyticsTracker> analyticsTracker,
            Lazy<ILoggingService> loggingService,
            Lazy<INavigationService> navigationService,
            Lazy<ILocationService2> locationService,
            Lazy<CoverDetailsService> coverDetailsService,
            Lazy<DigitalCardService2> digitalCardService,
            Lazy<ISecureKeyStore> secureKeyStore,
            Lazy<IAppLifetimeSharedKeystore> appLifetimeSharedKeystore,
            Lazy<INotificationService2> notificationService,
            Lazy<IExtendedDialogService> dialogService,
            Lazy<IAppLockService> appLockService,
            Lazy<IDateFormatter> dateFormatter,
            Lazy<CoverMembershipService> coverMembershipService,
            Lazy<PolicyService> policyService,
            Lazy<IMainThreadDispatcher> mainThreadDispatcher,
            Lazy<ISharedMessenger> messenger,
            Lazy<IEnumerable<AlertingItem>> alertingItems,
            Lazy<IUploadQueue> sessionService,
            Lazy<ILogoutService> logoutService,
            Lazy<ExtrasCatalogService> extrasCatalogService,
            Lazy<IChatService> chatService)
            : base(
                remoteConfiguration,
                deviceCapabilities,
                membershipService,
                analyticsTracker,
                loggingService,
                navigationService,
                locationService,
                coverDetailsService,
                digitalCardService,
                secureKeyStore,
                appLifetimeSharedKeystore,
                notificationService,
                dialogService,
                appLockService,
                dateFormatter,
                coverMembershipService,
                policyService,
                mainThreadDispatcher,
                messenger,
                alertingItems,
                sessionService,
                logoutService,
                extrasCatalogService,
                chatService)
        {
        }
    }
}
