/*
 * Exposes the home screen's membership, cover, payment and visibility state as bindable
 * properties, each with a private setter that goes through SetProperty so bound views are told of
 * changes. Every property change is also relayed to settingChangedSource through the
 * OnPropertyChanged override. RegisterMessages subscribes the view model to eleven message types,
 * and OnDeactivated undoes those subscriptions and detaches the per-item change handlers. The
 * analytics methods wrap analyticsService calls with fixed event keys. ClearMembershipData resets
 * the membership state and cancels both pending load tokens.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.Services.NearestBravavelCentre;
using CommunityToolkit.Mvvm.Messaging;

namespace App.Claims
{
    public partial class HomeScreenViewModel : ViewModelBase, IUrlHandler, IAccountActions
    {
        public bool IsMessagingToggledOn { get { return isBannerVisible; } private set { this.SetProperty(ref isBannerVisible, value); } }

        /// <summary>
        /// Changing this value also cancels any load running under loadCancellation. Setting the
        /// same value again does nothing, because the cancel runs only when SetProperty reports a
        /// change.
        /// </summary>
        public bool IsPassAdded { get { return isLoadingProducts; } private set { if (this.SetProperty(ref isLoadingProducts, value)) loadCancellation?.Cancel(); } }

        public bool IsOshcUser { get { return isLoadingCover; } private set { this.SetProperty(ref isLoadingCover, value); } }

        public bool IsOvcUser { get { return isLoadingDetails; } private set { this.SetProperty(ref isLoadingDetails, value); } }

        public bool IsPackagedProduct { get { return isLoadingExtras; } private set { this.SetProperty(ref isLoadingExtras, value); } }

        public bool IsPayByPayrollDeduction { get { return isLoadingClaims; } private set { this.SetProperty(ref isLoadingClaims, value); } }

        public bool IsPaymentServiceToggledOn { get { return isLoadingAnalytics; } private set { this.SetProperty(ref isLoadingAnalytics, value); } }

        public decimal? LastExtrasClaimValue { get { return lastExtrasClaimValue; } private set { this.SetProperty(ref lastExtrasClaimValue, value); } }

        public DateTime? LastPayment { get { return lastPayment; } private set { this.SetProperty(ref lastPayment, value); } }

        public double? LifetimeHealthCover { get { return lifetimeHealthCover; } private set { this.SetProperty(ref lifetimeHealthCover, value); } }

        public BannerMessage2? BannerMessage { get { return bannerMessage; } private set { this.SetProperty(ref bannerMessage, value); } }

        public long? MembershipNumber { get { return lastSyncTicks; } private set { this.SetProperty(ref lastSyncTicks, value); } }

        public string? MembershipType { get { return membershipType; } private set { this.SetProperty(ref membershipType, value); } }

        public DateTime? MemberSince { get { return coverStartDate; } private set { this.SetProperty(ref coverStartDate, value); } }

        /// <summary>
        /// Never null for the view. When menuItems is unset, each read returns a fresh empty list
        /// rather than a shared instance.
        /// </summary>
        public IEnumerable<StepKind> MenuItemTypes => menuItems ?? new List<StepKind>();

        public BravavelCentre? NearestBravavelCentre { get { return nearestBravavelCentre; } private set { this.SetProperty(ref nearestBravavelCentre, value); } }

        public string? OutstandingBalanceText { get { return arrearsText; } private set { this.SetProperty(ref arrearsText, value); } }

        public string? PaymentCardSubtitleText { get { return feedbackText; } private set { this.SetProperty(ref feedbackText, value); } }

        public string? PaymentCardLabelText { get { return bannerText; } private set { this.SetProperty(ref bannerText, value); } }

        public string? PaymentCardValueText { get { return paymentCardValueText; } private set { this.SetProperty(ref paymentCardValueText, value); } }

        public int? PendingClaimsCount { get { return pendingClaimsCount; } private set { this.SetProperty(ref pendingClaimsCount, value); } }

        public decimal? Premium { get { return discountAmount; } private set { this.SetProperty(ref discountAmount, value); } }

        public string? PremiumFrequencyText { get { return membershipId; } private set { this.SetProperty(ref membershipId, value); } }

        public string? RecentProvider { get { return coverStatusText; } private set { this.SetProperty(ref coverStatusText, value); } }

        public string? LatestInboxDocument { get { return contactNumber; } private set { this.SetProperty(ref contactNumber, value); } }

        public bool ShowAgeBasedDiscount { get { return isLoadingArrears; } private set { this.SetProperty(ref isLoadingArrears, value); } }

        public bool ShowCoverUntil { get { return isLoadingPromo; } private set { this.SetProperty(ref isLoadingPromo, value); } }

        public bool ShowDigitalCard { get { return isLoadingMembers; } private set { this.SetProperty(ref isLoadingMembers, value); } }

        public bool ShowInbox { get { return isLoadingPolicies; } private set { this.SetProperty(ref isLoadingPolicies, value); } }

        public bool ShowExtrasUsage { get { return isLoadingContacts; } private set { this.SetProperty(ref isLoadingContacts, value); } }

        public bool ShowFamilyType { get { return isLoadingSettings; } private set { this.SetProperty(ref isLoadingSettings, value); } }

        public bool ShowGovernmentRebate { get { return isLoadingNavigation; } private set { this.SetProperty(ref isLoadingNavigation, value); } }

        public bool ShowLastPaymentReceived { get { return isLoadingMessages; } private set { this.SetProperty(ref isLoadingMessages, value); } }

        public bool ShowLifetimeHealthCover { get { return isLoadingCentres; } private set { this.SetProperty(ref isLoadingCentres, value); } }

        public bool ShowMemberSince { get { return isLoadingReceipts; } private set { this.SetProperty(ref isLoadingReceipts, value); } }

        public bool ShowPayments { get { return isLoadingTelemetry; } private set { this.SetProperty(ref isLoadingTelemetry, value); } }

        public bool ShowPremium { get { return isLoadingSession; } private set { this.SetProperty(ref isLoadingSession, value); } }

        public DigitalCard3 DigitalMembershipCard { get { return ancillaryCover; } private set { this.SetProperty(ref ancillaryCover, value); } }

        /// <summary>
        /// BluaMenuTitle has no backing field, so a change here must raise its notification
        /// explicitly. Setting the same value raises neither notification.
        /// </summary>
        public bool IsInDomesticGpCohort { get { return inDomesticGpCohort; } private set { if (this.SetProperty(ref inDomesticGpCohort, value)) RaisePropertyChanged(nameof(BluaMenuTitle)); } }

        public string BluaMenuTitle
        {
            get
            {
                // The title is recomputed on every read from the connected-care item. With no
                // item, or with a type other than DomesticGp or InternationalGp, the result is an
                // empty string. For example, an InternationalGp item yields the overseas menu
                // title.
                var connectedCareItem = CoverStartLazy.Value.GetDomesticGpConnectedCareItem();
                var title = string.Empty;
                if (connectedCareItem != null)
                {
                    title = connectedCareItem.ConnectedCareType switch
                    {
                        ConnectedCareType.DomesticGp => AppResources.DomesticGpMenuItemTitleForDomestic,
                        ConnectedCareType.InternationalGp => AppResources.DomesticGpMenuItemTitleForOverseas,
                        _ => string.Empty,
                    };
                }
                return title;
            }
        }

        /// <summary>
        /// Undoes the activation wiring. UnregisterAll drops every handler added in
        /// RegisterMessages, and each item in ItemsLazy loses OnItemPropertyChanged so the items
        /// stop calling back into this view model.
        /// </summary>
        protected override void OnDeactivated()
        {
            Messenger.Value.UnregisterAll(this);
            // Reading ItemsLazy.Value here creates the item list if it was not already created. An
            // empty list skips the loop.
            if (ItemsLazy != null && ItemsLazy.Value.Any())
            {
                foreach (var item in ItemsLazy.Value)
                {
                    item.PropertyChanged -= OnItemPropertyChanged;
                }
            }
            base.OnDeactivated();
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // The base call runs first, so the normal notification goes out before
            // settingChangedSource relays the same event args to its own listeners.
            base.OnPropertyChanged(e);
            settingChangedSource.Raise(this, e);
        }

        public void LogScreenView()
        {
            // Sends the screen-view event with no parameters, passing an empty array rather than
            // null through LogAnalyticsEvent.
            LogAnalyticsEvent(StringTable.Text065, Array.Empty<KeyValuePair<string, string>>());
        }

        public void LogSectionOpened()
        {
            // The section-opened and section-closed events differ only in their key. Both pass
            // true as the third flag, unlike the other events here, which pass false.
            analyticsService.Value.LogEvent(StringTable2.Text023, null, true, false, null);
        }

        public void LogSectionClosed()
        {
            analyticsService.Value.LogEvent(StringTable2.Text024, null, true, false, null);
        }

        public void LogExtrasTapped()
        {
            // Both branches log the same event key with the same parameter name. Only the
            // parameter value differs, and it records whether the member is in arrears. The early
            // return keeps each tap to exactly one event.
            if (IsInArrears)
            {
                analyticsService.Value.LogEvent(StringTable.Text060, new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(StringTable.Text062, StringTable.Text063) }, false, false, null);
                return;
            }
            analyticsService.Value.LogEvent(StringTable.Text060, new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(StringTable.Text062, StringTable.Text064) }, false, false, null);
        }

        public void LogProviderSelected(string bannerUsed)
        {
            // A null or empty banner name logs nothing, so no event is sent with a blank parameter
            // value.
            if (string.IsNullOrEmpty(bannerUsed))
            {
                return;
            }
            analyticsService.Value.LogEvent(StringTable.Text070, new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(StringTable.Text014, bannerUsed) }, false, false, null);
        }

        /// <summary>
        /// Each registration routes one message type to its handler for as long as this view model
        /// stays registered. OnDeactivated removes all eleven together through UnregisterAll. The
        /// method always returns true.
        /// </summary>
        private bool RegisterMessages()
        {
            Messenger.Value.Register<MembershipState>(this, OnProfileUpdated);
            Messenger.Value.Register<HandleHolder>(this, OnSessionUpdated);
            Messenger.Value.Register<TextWrapper>(this, OnRecentProviderChanged);
            Messenger.Value.Register<CentreHolder>(this, OnNearestCentreChanged);
            Messenger.Value.Register<PlainWrapper>(this, OnClaimUpdated);
            Messenger.Value.Register<DestinationHolder>(this, OnContextChanged);
            Messenger.Value.Register<NoticeWrapper>(this, OnDocumentChanged);
            Messenger.Value.Register<ObjectArgument>(this, OnAddressChanged);
            Messenger.Value.Register<AlertWrapper>(this, OnCoverUpdated);
            Messenger.Value.Register<SlotCollection>(this, OnBenefitsUpdated);
            Messenger.Value.Register<ReadingHolder>(this, OnHomeScreenItemRemoved);
            return true;
        }

        /// <summary>
        /// Shared helper for plain events. It forwards the key and parameters with both flags false
        /// and a null final argument.
        /// </summary>
        private void LogAnalyticsEvent(string key, params KeyValuePair<string, string>[] keys)
        {
            analyticsService.Value.LogEvent(key, keys, false, false, null);
        }

        /// <summary>
        /// Values are cleared through the properties rather than their fields, so each one raises a
        /// change notification and the bound view blanks out. domesticGpFlag is the only field
        /// written directly, so it raises no notification. The work is synchronous, and the
        /// returned task is already complete.
        /// </summary>
        private Task ClearMembershipData()
        {
            RecentProvider = null;
            MembershipNumber = null;
            ExtrasCover = null;
            NearestBravavelCentre = null;
            BannerMessage = null;
            IsPayByPayrollDeduction = false;
            HospitalCover = null;
            MemberSince = null;
            CoverExpires = null;
            IsInArrears = false;
            CoverPackage = null;
            GovernmentRebate = null;
            MembershipType = null;
            domesticGpFlag = false;
            LastExtrasClaimValue = null;
            AgeBasedDiscount = null;
            Premium = null;
            LifetimeHealthCover = null;
            LastPayment = null;
            PremiumFrequencyText = null;
            PendingClaimsCount = null;
            // Signals cancellation to any in-flight work holding these tokens, after the values
            // above are cleared. A null token is skipped.
            loadCancellation?.Cancel();
            loadCancellation2?.Cancel();
            return Task.CompletedTask;
        }
    }
}
