/*
 * Turns one claim service record into a bindable view model that is abstract and has subclasses.
 * It can also hold child entries of the same type. The constructor stores the record and, when it
 * is non-null, runs LoadDetails once. LoadDetails derives the cover, waiting, grouping and limit
 * flags from the record and ends by calling the SetValues hook, where subclasses fill in amounts.
 * The amount setters raise two extra change notifications so the percentage values refresh.
 * GetEntitlementMessage and GetServiceMessage each choose one message from the record or its
 * single child service and map its type to display text. Both also set EntitlementMessageDate and
 * may set IsTransitionLimit as a side effect.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using ClaimLimitType = Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.ServiceLimitType;

namespace App.Claims
{
    /// <summary>
    /// Every settable property except ShouldSuppressLimit and Id goes through SetProperty, with the
    /// notified name taken from ResourceStrings. Those two are written only during construction and
    /// raise no notification.
    /// </summary>
    public abstract class ServiceBenefit : MessengerViewModel
    {
        private bool benefitsApply;

        private bool isInWaitingPeriod;

        private bool hasSubLimit;

        private bool isUnlimited;

        /// <summary>
        /// Stays null until GetServiceMessage or GetEntitlementLimitMessage reaches a transition
        /// check, so null means "not yet determined" rather than false.
        /// </summary>
        private bool? isTransitionLimit = null;

        private string extrasTitle;

        private string serviceDescription;

        private string icon;

        private string loyaltyBonus;

        private System.DateTime? entitlementMessageDate = null;

        /// <summary>
        /// Every instance starts with the single Claim menu entry, and the list is handed out as is
        /// through ServiceMenu.
        /// </summary>
        private readonly List<ServiceMenuItem> serviceMenu = new List<ServiceMenuItem>()
        {
            ServiceMenuItem.Claim
        };

        private readonly ObservableCollection<ServiceBenefit> items = new ObservableCollection<ServiceBenefit>();

        private bool hasChildren;

        private long id;

        private Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.UnitType benefitUnit;

        private decimal totalBenefits;

        private decimal waitingBenefits;

        private decimal totalBenefitRemaining;

        private bool shouldSuppressLimit;

        /// <summary>
        /// Readonly and fixed at construction; every derived flag below is computed from it once
        /// and is not recomputed if the record changes later.
        /// </summary>
        private readonly ClaimDetails serviceData;

        protected ServiceBenefit(ClaimDetails data,
                                 ServiceBenefit parent)
        {
            // The record must be stored before anything else, because Data reads this field and
            // LoadDetails depends on it.
            serviceData = data;

            // With a null record nothing is loaded: ExtrasTitle stays null, Id stays 0 and
            // SetValues is never called.
            if (Data != null)
            {
                ExtrasTitle = Data.Name;

                // The parent is used only to decide HasSubLimit; pass null for a top-level entry.
                LoadDetails(parent);
            }
        }

        public bool IsInWaitingPeriod
        {
            get => isInWaitingPeriod;

            private set => base.SetProperty(ref isInWaitingPeriod,
                                            value,
                                            ResourceStrings.GetString(50188));
        }

        public bool IsUnlimited
        {
            get => isUnlimited;

            protected set => base.SetProperty(ref isUnlimited,
                                              value,
                                              ResourceStrings.GetString(50309));
        }

        public string Icon
        {
            get => icon;

            private set => base.SetProperty(ref icon,
                                            value,
                                            ResourceStrings.GetString(50460));
        }

        public bool HasSubLimit
        {
            get => hasSubLimit;

            private set => base.SetProperty(ref hasSubLimit,
                                            value,
                                            ResourceStrings.GetString(50471));
        }

        public string LoyaltyBonus
        {
            get => loyaltyBonus;

            protected set => base.SetProperty(ref loyaltyBonus,
                                              value,
                                              ResourceStrings.GetString(50483));
        }

        public System.DateTime? EntitlementMessageDate
        {
            get => entitlementMessageDate;

            private set => base.SetProperty(ref entitlementMessageDate,
                                            value,
                                            ResourceStrings.GetString(50677));
        }

        public bool HasChildren
        {
            get => hasChildren;

            private set => base.SetProperty(ref hasChildren,
                                            value,
                                            ResourceStrings.GetString(50776));
        }

        public string ExtrasTitle
        {
            get => extrasTitle;

            private set => base.SetProperty(ref extrasTitle,
                                            value,
                                            ResourceStrings.GetString(50809));
        }

        public bool ShouldSuppressLimit
        {
            get => shouldSuppressLimit;

            private set => shouldSuppressLimit = value;
        }

        public virtual decimal TotalBenefits
        {
            get => totalBenefits;

            protected set
            {
                // SetProperty returns true only when the value actually changed, so the extra
                // notifications fire only on real changes.
                if (base.SetProperty(ref totalBenefits,
                                     value,
                                     ResourceStrings.GetString(50821)))
                {
                    NotifyBenefitsChanged();
                }
            }
        }

        public virtual decimal TotalBenefitRemaining
        {
            get => totalBenefitRemaining;

            protected set
            {
                if (base.SetProperty(ref totalBenefitRemaining,
                                     value,
                                     ResourceStrings.GetString(50897)))
                {
                    NotifyBenefitsChanged();
                }
            }
        }

        /// <summary>
        /// Fraction of the total still available, in the range 0–1 for normal data. For example, a
        /// total of 500 with 125 remaining gives 0.25. A zero or negative total returns 0 instead
        /// of dividing, since decimal division by zero throws.
        /// </summary>
        public float RemainingPercent
        {
            get
            {
                if (TotalBenefits > decimal.Zero)
                {
                    return (float)(TotalBenefitRemaining / TotalBenefits);
                }

                return 0f;
            }
        }

        /// <summary>
        /// Same calculation as RemainingPercent but using WaitingBenefits; a total of 400 with 100
        /// waiting gives 0.25.
        /// </summary>
        public float WaitingPercent
        {
            get
            {
                if (TotalBenefits > decimal.Zero)
                {
                    return (float)(WaitingBenefits / TotalBenefits);
                }

                return 0f;
            }
        }

        public List<ServiceMenuItem> ServiceMenu
        {
            get
            {
                return serviceMenu;
            }
        }

        public ObservableCollection<ServiceBenefit> Items
        {
            get
            {
                return items;
            }
        }

        public ClaimDetails Data
        {
            get
            {
                return serviceData;
            }
        }

        public long Id
        {
            get => id;

            private set => id = value;
        }

        /// <summary>
        /// Subclasses override this to report a different limit kind; the base always reports
        /// Standard.
        /// </summary>
        public virtual ServiceLimitKind ServiceLimitType
        {
            get
            {
                return ServiceLimitKind.Standard;
            }
        }

        protected UnitType BenefitUnit
        {
            get => benefitUnit;

            set => base.SetProperty(ref benefitUnit,
                                    value,
                                    ResourceStrings.GetString(50928));
        }

        protected decimal WaitingBenefits
        {
            get => waitingBenefits;

            set
            {
                if (base.SetProperty(ref waitingBenefits,
                                     value,
                                     ResourceStrings.GetString(50956)))
                {
                    NotifyBenefitsChanged();
                }
            }
        }

        private bool? IsTransitionLimit
        {
            get => isTransitionLimit;

            set => base.SetProperty(ref isTransitionLimit,
                                    value,
                                    ResourceStrings.GetString(50979));
        }

        private string ServiceDescription
        {
            get => serviceDescription;

            set => base.SetProperty(ref serviceDescription,
                                    value,
                                    ResourceStrings.GetString(51101));
        }

        private bool BenefitsApply
        {
            get => benefitsApply;

            set => base.SetProperty(ref benefitsApply,
                                    value,
                                    ResourceStrings.GetString(51118));
        }

        /// <summary>
        /// Hook run at the very end of LoadDetails, which executes inside the base constructor.
        /// Because of that, fields initialised in a derived constructor body are not yet set when
        /// an override runs.
        /// </summary>
        protected virtual void SetValues()
        {
        }

        /// <summary>
        /// Called whenever TotalBenefits, TotalBenefitRemaining or WaitingBenefits changes. It
        /// raises notifications for two further names looked up from ResourceStrings, so bindings
        /// that depend on the amounts can refresh.
        /// </summary>
        protected void NotifyBenefitsChanged()
        {
            base.OnPropertyChanged(ResourceStrings.GetString(49170));

            base.OnPropertyChanged(ResourceStrings.GetString(49181));
        }

        /// <summary>
        /// Only reached when Data is non-null, so the unguarded Data.CurrentPeriod read cannot fail
        /// on a missing record.
        /// </summary>
        private void LoadDetails(ServiceBenefit parent)
        {
            var period = Data.CurrentPeriod;

            if (period != null)
            {
                // Three cover levels count as benefits applying, including one that is also in a
                // waiting period. A record can therefore have BenefitsApply true while
                // IsInWaitingPeriod is false, because only the no-benefits waiting level sets the
                // latter.
                BenefitsApply = period.LevelOfCover == LevelOfCoverType.BenefitsApply
                                || period.LevelOfCover == LevelOfCoverType.InWaitingPeriodBenefitsApply
                                || period.LevelOfCover == LevelOfCoverType.BenefitsApplyAccidentOnly;

                IsInWaitingPeriod = period.LevelOfCover == LevelOfCoverType.InWaitingPeriodNoBenefitsApply;
            }
            else
            {
                BenefitsApply = false;
                // With no current period, the waiting state falls back to whether any record
                // message reports a waiting period. A null message list counts as not waiting.
                IsInWaitingPeriod = Data.Messages?.Any(message => message.MessageType == ServiceMessageType.WaitingPeriodApplies) ?? false;
            }

            if (Data != null)
            {
                Icon = Data.Icon;
                ServiceDescription = Data.ServiceDescription;

                // A sub-limit exists only when this record and its parent's record are both
                // service groups. A null parent, or a parent without data, gives false.
                HasSubLimit = Data.ServiceType == ServiceType.Servicegroup
                              && parent?.Data?.ServiceType == ServiceType.Servicegroup;

                // A group with exactly one child service is not treated as having children. The
                // lifted comparison on a null Services array is false, so a missing array also
                // gives false.
                HasChildren = Data.ServiceType == ServiceType.Servicegroup
                              && Data.Services?.Length > 1;

                // Only the first period's limits are examined. A null SuppressLimit counts as
                // false, and a null anywhere in the chain leaves the flag false.
                ShouldSuppressLimit = Data?.Periods?.FirstOrDefault()?.Limits?.Any(limit => limit.SuppressLimit == true) ?? default;
            }

            Id = Data?.Id ?? default;

            // Runs last so overrides can rely on Id, Icon and the cover flags already being set.
            SetValues();
        }

        /// <summary>
        /// Prefers the message of the only child service when there is exactly one child. Otherwise
        /// it uses the record's own first message and never falls back between the two. Returns an
        /// empty string when no message exists.
        /// </summary>
        public string GetEntitlementMessage(IDateFormatter dateFormatter)
        {
            var message = Data?.Services?.Length == 1 ? (Data?.Services?.FirstOrDefault()?.Messages?.FirstOrDefault()) : Data?.Messages?.FirstOrDefault();

            if (message == null)
            {
                return string.Empty;
            }

            // The displayed date is one day after the message's effective date, so an effective
            // date of day N shows as day N+1. This also updates the notifying
            // EntitlementMessageDate property.
            EntitlementMessageDate = message.EffectiveDate?.AddDays(1);

            // dateFormatter is only used when a date exists. The next line turns a null result
            // from the formatter into an empty string.
            var date = EntitlementMessageDate != null ? dateFormatter.FormatDate(EntitlementMessageDate.Value, DateFormat2.Default) : string.Empty;

            var formattedDate = string.IsNullOrEmpty(date) ? string.Empty : date;

            switch (message.MessageType)
            {
                case ServiceMessageType.WaitingPeriodApplies:
                    return string.Format(AppResources.ExtrasWaitingPeriodMessage, formattedDate);

                case ServiceMessageType.LimitReached:
                    // For lifetime limits the date is blanked. GetEntitlementLimitMessage then,
                    // for a Person-type non-sub lifetime limit, reaches the no-date branch and
                    // returns the limit-reached text without a date.
                    return GetEntitlementLimitMessage(message, message.IsLifetimeLimit ? string.Empty : formattedDate);

                case ServiceMessageType.LimitReduced:
                    return GetEntitlementLimitMessage(message, formattedDate);

                case ServiceMessageType.NaturalTherapiesRemovedGroup:
                    return AppResources.NaturalTherapiesMessage;

                case ServiceMessageType.AccidentOnly:
                    return AppResources.AccidentOnlyMessage;

                case ServiceMessageType.MembersFirstLimitApplies:
                    return AppResources.MembersFirstOpticalMessage;

                case ServiceMessageType.DentalPlatinumApplies:
                    return AppResources.DentalPlatinumMessage;

                case ServiceMessageType.DentalNonPlatinum:
                    return AppResources.DentalNonPlatinumMessage;

                case ServiceMessageType.MembersFirstUltimateExcludedLimit:
                    // The excluded amount is inserted as is, with no formatting applied here.
                    return string.Format(AppResources.MembersFirstUltimateExcludedLimitMessage, message.ExcludedAmount);

                case ServiceMessageType.YearlyLimitExceeded:
                    return AppResources.ExtrasOrthodonticsMessage;

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Unlike GetEntitlementMessage, this method tries the record's own first message first. It
        /// falls back to the single child service's first message only when the record has none and
        /// exactly one child exists.
        /// </summary>
        public string GetServiceMessage(IDateFormatter dateFormatter)
        {
            var message = Data?.Messages?.FirstOrDefault();

            message = message ?? (Data?.Services?.Length == 1 ? Data?.Services?.FirstOrDefault()?.Messages?.FirstOrDefault() : null);

            if (message == null)
            {
                return string.Empty;
            }

            EntitlementMessageDate = message.EffectiveDate?.AddDays(1);

            var date = EntitlementMessageDate != null ? dateFormatter.FormatDate(EntitlementMessageDate.Value, DateFormat2.Default) : string.Empty;

            var formattedDate = string.IsNullOrEmpty(date) ? string.Empty : date;

            // Recomputed for every message found, so a non-transition message resets a previous
            // true to false.
            IsTransitionLimit = message.LimitType == ClaimLimitType.Transition;

            // A null message type, or any type not listed, falls through to the empty string. The
            // limit-exceeded and excluded-limit types handled by GetEntitlementMessage are not
            // handled here.
            if (message.MessageType != null)
            {
                switch (message.MessageType)
                {
                    case ServiceMessageType.WaitingPeriodApplies:
                        return string.Format(AppResources.ExtrasWaitingPeriodMessage,
                                             formattedDate);

                    case ServiceMessageType.LimitReached:
                        return GetLimitReachedMessage(message,
                                                      formattedDate);

                    case ServiceMessageType.LimitReduced:
                        return GetLimitReducedMessage(message,
                                                      formattedDate);

                    case ServiceMessageType.NaturalTherapiesRemovedGroup:
                        return AppResources.NaturalTherapiesMessage;

                    case ServiceMessageType.AccidentOnly:
                        return AppResources.AccidentOnlyMessage;

                    case ServiceMessageType.MembersFirstLimitApplies:
                        return AppResources.MembersFirstOpticalMessage;

                    case ServiceMessageType.DentalPlatinumApplies:
                        return AppResources.DentalPlatinumMessage;

                    case ServiceMessageType.DentalNonPlatinum:
                        return AppResources.DentalNonPlatinumMessage;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// The checks run in priority order, and the first match wins. A sub-limit message returns
        /// the sub-limit text even if it is also a transition limit or a lifetime limit.
        /// </summary>
        private static string GetLimitReachedMessage(ClaimMessage message,
                                                     string formattedDate)
        {
            if (message == null)
            {
                return string.Empty;
            }

            if (message.InnerLimitType == ServiceInnerLimitType.Sub)
            {
                return AppResources.SubLimitMessage;
            }

            if (message.LimitType == ClaimLimitType.Transition)
            {
                // A transition message without a usable date produces no text rather than a
                // sentence with a blank date.
                if (string.IsNullOrEmpty(formattedDate))
                {
                    return string.Empty;
                }

                return string.Format(
                    AppResources.LimitTransitionMessage,
                    formattedDate);
            }

            // A lifetime Person limit of the combined kind reuses the reduced-limit text, filled
            // with the combined-lifetime wording instead of a message title.
            if (message.IsLifetimeLimit &&
                message.LimitType == ClaimLimitType.Person &&
                message.InnerLimitType == ServiceInnerLimitType.Combined)
            {
                return string.Format(
                    AppResources.LimitReducedMessage,
                    AppResources.EnECombinedLifetime);
            }

            // A non-lifetime limit always uses the dated text, even when formattedDate is empty.
            // Only lifetime limits use the undated text below.
            if (!message.IsLifetimeLimit)
            {
                return string.Format(
                    AppResources.LimitReachedMessageWithdate,
                    LimitFormatter.GetMessageTitle(message),
                    formattedDate);
            }

            return string.Format(
                AppResources.LimitReachedMessage,
                LimitFormatter.GetMessageTitle(message));
        }

        /// <summary>
        /// Called from GetServiceMessage only for limit-reduced messages. The service-unit check
        /// runs before the message-type check, so a service-unit message needs a date regardless of
        /// its type.
        /// </summary>
        private static string GetLimitReducedMessage(ClaimMessage message,
                                                     string formattedDate)
        {
            if (message == null)
            {
                return string.Empty;
            }

            if (message.UnitType == UnitType.Service)
            {
                if (string.IsNullOrEmpty(formattedDate))
                {
                    return string.Empty;
                }

                return string.Format(
                    AppResources.ServiceLimitMessage,
                    formattedDate);
            }

            if (message.MessageType != ServiceMessageType.LimitReduced)
            {
                return null;
            }

            // Transition limits need a date in the same way as in GetLimitReachedMessage; any
            // other limit type gets the reduced text with the message title and no date.
            if (message.LimitType == ClaimLimitType.Transition)
            {
                if (string.IsNullOrEmpty(formattedDate))
                {
                    return string.Empty;
                }

                return string.Format(
                    AppResources.LimitTransitionMessage,
                    formattedDate);
            }

            return string.Format(
                AppResources.LimitReducedMessage,
                LimitFormatter.GetMessageTitle(message));
        }

        /// <summary>
        /// Shares its first checks with the static helpers but builds text from
        /// LimitFormatter.GetReducedLimitString rather than the message title. Unlike the static
        /// helpers, it can only set IsTransitionLimit to true, never back to false.
        /// </summary>
        private string GetEntitlementLimitMessage(ClaimMessage message,
                                                  string formattedDate)
        {
            if (message == null)
            {
                return string.Empty;
            }

            // Service-unit limits are checked first and return nothing without a date, whatever
            // their limit or message type.
            if (message.UnitType == UnitType.Service)
            {
                if (string.IsNullOrEmpty(formattedDate))
                {
                    return string.Empty;
                }

                return string.Format(
                    AppResources.ServiceLimitMessage,
                    formattedDate);
            }

            if (message.LimitType == ClaimLimitType.Transition)
            {
                IsTransitionLimit = new bool?(true);

                if (string.IsNullOrEmpty(formattedDate))
                {
                    return string.Empty;
                }

                return string.Format(
                    AppResources.LimitTransitionMessage,
                    formattedDate);
            }

            // Reduced Person or Membership limits need a date; without one they produce no text
            // instead of falling through to the reached wording below.
            if ((message.LimitType == ClaimLimitType.Person ||
                 message.LimitType == ClaimLimitType.Membership) &&
                message.MessageType == ServiceMessageType.LimitReduced)
            {
                if (string.IsNullOrEmpty(formattedDate))
                {
                    return string.Empty;
                }

                return string.Format(
                    AppResources.LimitReducedMessage,
                    LimitFormatter.GetReducedLimitString(message));
            }

            // Sub-limits that are reached never show a date, even when one is available.
            if (message.InnerLimitType == ServiceInnerLimitType.Sub &&
                message.MessageType == ServiceMessageType.LimitReached)
            {
                return string.Format(
                    AppResources.LimitReachedMessage,
                    LimitFormatter.GetReducedLimitString(message));
            }

            // Any remaining message, including a lifetime limit whose date was blanked by the
            // caller, gets the undated reached text. It gets the dated form only when a date
            // string exists.
            if (string.IsNullOrEmpty(formattedDate))
            {
                return string.Format(
                    AppResources.LimitReachedMessage,
                    LimitFormatter.GetReducedLimitString(message));
            }

            return string.Format(
                AppResources.LimitReachedMessageWithdate,
                LimitFormatter.GetReducedLimitString(message),
                formattedDate);
        }
    }
}
