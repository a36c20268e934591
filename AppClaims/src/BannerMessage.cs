/*
 * Builds banner records of two kinds: an arrears banner whose text comes from app resources, and a
 * service-alert banner copied from a MembershipNotice. Every property has a private setter that
 * goes through the base class's SetProperty, so values are set only inside the two factory
 * methods' object initializers. DismissKey derives a per-banner string from the identifier.
 */
namespace App.Claims
{
    using System;
    using Bravavel.Mobile.MyBravavel.Core.Resources;

    internal sealed class BannerMessage : DeactivatableBase
    {
        private bool canSeeActionButton;
        private string bannerMessageTitle;
        private string actionUrl;
        private string actionButtonTitle;
        private string bannerMessageBody;
        private Guid bannerMessageId;
        private BannerMessageKind bannerMessageType;

        public bool CanSeeActionButton
        {
            get { return this.canSeeActionButton; }
            private set { this.SetProperty(ref this.canSeeActionButton, value); }
        }

        public string BannerMessageTitle
        {
            get { return this.bannerMessageTitle; }
            private set { this.SetProperty(ref this.bannerMessageTitle, value); }
        }

        public string ActionUrl
        {
            get { return this.actionUrl; }
            private set { this.SetProperty(ref this.actionUrl, value); }
        }

        public string ActionButtonTitle
        {
            get { return this.actionButtonTitle; }
            private set { this.SetProperty(ref this.actionButtonTitle, value); }
        }

        public string BannerMessageBody
        {
            get { return this.bannerMessageBody; }
            private set { this.SetProperty(ref this.bannerMessageBody, value); }
        }

        public Guid BannerMessageId
        {
            get { return this.bannerMessageId; }
            private set { this.SetProperty(ref this.bannerMessageId, value); }
        }

        public BannerMessageKind BannerMessageType
        {
            get { return this.bannerMessageType; }
            private set { this.SetProperty(ref this.bannerMessageType, value); }
        }

        /// <summary>
        /// Builds the key from the identifier in the Guid's default hyphenated form, e.g.
        /// "Banner_ac2268fe-1e08-4882-92e8-38cb0cebc8c6" for the arrears banner.
        /// </summary>
        public string DismissKey
        {
            get
            {
                // An empty identifier means there is no key, so callers get null rather than
                // "Banner_" followed by zeros.
                if (this.BannerMessageId == Guid.Empty)
                {
                    return null;
                }

                return $"Banner_{this.BannerMessageId}";
            }
        }

        /// <summary>
        /// A non-null title switches all three texts: the heading becomes OutstandingBalanceLabel,
        /// the button becomes ArrearsCoveredPayNowLabel, and the passed title becomes the body, not
        /// the heading. A null title gives ClaimArrearsTitle, ClaimArrearsMakePayment and
        /// HomeScreenArrearsMessage. ActionUrl is always empty, and the identifier is fixed, so
        /// every arrears banner shares one DismissKey.
        /// </summary>
        public static BannerMessage CreateArrearsBanner(bool showActionButton, string title = null)
        {
            var arrearsMessageViewModel = new BannerMessage()
            {
                BannerMessageType = BannerMessageKind.Arrears,
                BannerMessageTitle = title == null ? AppResources.ClaimArrearsTitle : AppResources.OutstandingBalanceLabel,
                ActionButtonTitle = title == null ? AppResources.ClaimArrearsMakePayment : AppResources.ArrearsCoveredPayNowLabel,
                ActionUrl = string.Empty,
                BannerMessageBody = title ?? AppResources.HomeScreenArrearsMessage,
                BannerMessageId = new Guid("ac2268fe-1e08-4882-92e8-38cb0cebc8c6"),
                CanSeeActionButton = showActionButton,
            };

            return arrearsMessageViewModel;
        }

        /// <summary>
        /// Copies the notice field by field, so membershipNotice must not be null. The button is
        /// shown only when Action is non-null and non-empty; ActionText alone does not make it
        /// visible.
        /// </summary>
        public static BannerMessage CreateFromBannerData(MembershipNotice membershipNotice)
        {
            var serviceAlertViewModel = new BannerMessage()
            {
                BannerMessageType = BannerMessageKind.ServiceAlert,
                BannerMessageTitle = membershipNotice.Title,
                ActionButtonTitle = membershipNotice.ActionText,
                ActionUrl = membershipNotice.Action,
                BannerMessageBody = membershipNotice.Message,
                BannerMessageId = membershipNotice.Id,
                CanSeeActionButton = !string.IsNullOrEmpty(membershipNotice.Action),
            };

            return serviceAlertViewModel;
        }
    }
}
