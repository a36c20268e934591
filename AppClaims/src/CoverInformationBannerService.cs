/*
 * A home-screen view model subtype that adds one public string constant and otherwise takes all
 * its behaviour from HomeScreenViewModel. Its constructor accepts the base class's thirty
 * dependencies, each wrapped in Lazy, and passes every one straight to the base constructor with
 * no work of its own. Because the arguments are positional, the parameter order here must stay the
 * same as the base constructor's.
 */
namespace App.Claims;

using System;
using System.Collections.Generic;

using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using CommunityToolkit.Mvvm.Messaging;

internal sealed class CoverInformationBannerService : HomeScreenViewModel
{
    /// <summary>
    /// A compile-time constant, so any code that reads it gets this exact lowercase text copied in
    /// at build time.
    /// </summary>
    public const string CoverInformationKey = "coverinformation";

    /// <summary>
    /// Each Lazy wrapper defers creating its service until its Value is first read, and this
    /// constructor never reads one.
    /// </summary>
    public CoverInformationBannerService(Lazy<IConfigurationService> configurationService, Lazy<IDeviceService> deviceService, Lazy<IMembershipSession> membershipSession, Lazy<IAnalyticsService> analyticsService, Lazy<IExceptionLogger> exceptionLogger, Lazy<IBackstackNavigationService> backstackNavigationService, Lazy<ILocationService2> locationService, Lazy<IPdfViewer> pdfViewer, Lazy<IDigitalCardService> digitalCardService, Lazy<IStatisticsService> statisticsService, Lazy<IStorageService> storageService, Lazy<FallbackStoreFactory> fallbackStoreFactory, Lazy<IRedirectService> redirectService, Lazy<IMessageRepository> messageRepository, Lazy<INotificationService> notificationService, Lazy<IUserFeedbackService> userFeedbackService, Lazy<INearestBranchService> nearestBranchService, Lazy<IAppLockService> appLockService, Lazy<IDateFormatter> dateFormatter, Lazy<IPaymentService> paymentService, Lazy<IPaymentApi> paymentApi, Lazy<IMessagingService> messagingService, Lazy<IInboxClient> inboxClient, Lazy<IPolicyService> policyService, Lazy<IMainThreadDispatcher> mainThreadDispatcher, Lazy<IMessenger> messenger, Lazy<IEnumerable<IHomeViewModel>> homeViewModels, Lazy<IUploadQueue> uploadQueue, Lazy<ISessionService> sessionService, Lazy<IObvetraSurvey> obvetraSurvey)
        : base(configurationService, deviceService, membershipSession, analyticsService, exceptionLogger, backstackNavigationService, locationService, pdfViewer, digitalCardService, statisticsService, storageService, fallbackStoreFactory, redirectService, messageRepository, notificationService, userFeedbackService, nearestBranchService, appLockService, dateFormatter, paymentService, paymentApi, messagingService, inboxClient, policyService, mainThreadDispatcher, messenger, homeViewModels, uploadQueue, sessionService, obvetraSurvey)
    {
    }
}
