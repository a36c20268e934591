/*
 * Wraps one Service2 record as a bindable benefit item for a claims screen, and subclasses fill in
 * the amounts. The constructor stores the record, copies its name and, when the record is present,
 * derives the waiting-period, sub-limit, children and suppress-limit flags and the Id in
 * SetBaseProperties. It then calls the virtual SetValues hook. Changes to the total, remaining or
 * waiting amounts raise notifications for the two percentage properties, which are computed on
 * demand. GetEntitlementMessage and GetLimitMessage take one message from the record, store its
 * date shifted by a day in EntitlementMessageDate, and map its type to a resource string.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using ServiceLimitKind = Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.ServiceLimitType;

namespace App.Claims
{
    /// <summary>
    /// Model representation of a service item
    /// </summary>
    public abstract class BenefitViewModel : MessengerViewModelBase
    {
        private bool isInWaitingPeriod;
        private bool hasSubLimit;
        private bool isUnlimited;
        private string icon;
        private string description;
        private DateTime? entitlementMessageDate;
        private bool hasChildren;
        private string title;
        private UnitType measuredValue;
        private decimal totalBenefits;
        private decimal totalBenefitRemaining;
        private decimal waitingPeriodAmount;
        private bool isCompletedNotPaid;
        private bool? isLifetimeLimit;
        private bool shouldSuppressLimit;
        /// <summary>
        /// Starts with the single entry Tier.Third; the list is readonly but handed out by
        /// ServiceMenu, so callers can change its contents.
        /// </summary>
        private readonly List<Tier> serviceMenu = new List<Tier>() { Tier.Third };
        /// <summary>
        /// Child view models exposed through Items; this class never adds to it, so whatever builds
        /// the hierarchy must fill it.
        /// </summary>
        private readonly ObservableCollection<BenefitViewModel> items = new ObservableCollection<BenefitViewModel>();
        private long id;
        private string loyaltyBonus;

        /// <summary>
        /// Takes the property name from a lambda such as () =&gt; this.Title. The body must be a
        /// plain member access, or the cast throws InvalidCastException. It returns the result of
        /// the name-based overload, and the setters below treat true as a change.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, System.Linq.Expressions.Expression<Func<T>> property) =>
            this.SetProperty(ref field, value, ((System.Linq.Expressions.MemberExpression)property.Body).Member.Name);

        /// <summary>
        /// Uses the same lambda-to-name conversion as SetProperty, so it also needs a plain
        /// member-access lambda.
        /// </summary>
        protected void OnPropertyChanged<T>(System.Linq.Expressions.Expression<Func<T>> property) =>
            this.OnPropertyChanged(((System.Linq.Expressions.MemberExpression)property.Body).Member.Name);

        /// <summary>
        /// Initializes a new instance of the <see cref="BenefitViewModel" /> class.
        /// </summary>
        /// <param name="serviceSummaryOutput">result object to build service item</param>
        /// <param name="parent">The parent.</param>
        protected BenefitViewModel(Service2 serviceSummaryOutput, BenefitViewModel parent)
        {
            // Data is stored even when null; in that case nothing else is derived, Id stays 0 and
            // SetValues is never called.
            this.Data = serviceSummaryOutput;

            if(this.Data != null)
            {
                this.ExtrasTitle = this.Data.Name;
                // Runs only after the null check above, which is why SetBaseProperties can read
                // Data.CurrentPeriod without a guard.
                this.SetBaseProperties(parent);
            }
        }

        /// <summary>
        /// Gets  a value indicating whether IsInWaitingPeriod
        /// </summary>
        public bool IsInWaitingPeriod
        {
            get
            {
                return this.isInWaitingPeriod;
            }

            private set
            {
                this.SetProperty(ref this.isInWaitingPeriod, value, () => this.IsInWaitingPeriod);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether IsUnlimited
        /// </summary>
        public bool IsUnlimited
        {
            get
            {
                return this.isUnlimited;
            }

            protected set
            {
                this.SetProperty(ref this.isUnlimited, value, () => this.IsUnlimited);
            }
        }

        /// <summary>
        /// Gets the icon
        /// </summary>
        public string Icon
        {
            get
            {
                return this.icon;
            }

            private set
            {
                this.SetProperty(ref this.icon, value, () => this.Icon);
            }
        }

        /// <summary>
        /// Gets a value indicating whether HasSubLimit
        /// </summary>
        public bool HasSubLimit
        {
            get
            {
                return this.hasSubLimit;
            }

            private set
            {
                this.SetProperty(ref this.hasSubLimit, value, () => this.HasSubLimit);
            }
        }

        /// <summary>
        /// Gets LoyaltyBonus
        /// </summary>
        public string LoyaltyBonus
        {
            get
            {
                return this.loyaltyBonus;
            }

            protected set
            {
                this.SetProperty(ref this.loyaltyBonus, value, () => this.LoyaltyBonus);
            }
        }

        /// <summary>
        /// Gets EntitlementMessageDate
        /// </summary>
        public DateTime? EntitlementMessageDate
        {
            get
            {
                return this.entitlementMessageDate;
            }

            private set
            {
                this.SetProperty(ref this.entitlementMessageDate, value, () => this.EntitlementMessageDate);
            }
        }

        /// <summary>
        /// Gets a value indicating whether Service has children to show in level 3
        /// </summary>
        public bool HasChildren
        {
            get
            {
                return this.hasChildren;
            }

            private set
            {
                this.SetProperty(ref this.hasChildren, value, () => this.HasChildren);
            }
        }

        /// <summary>
        /// Gets the Title
        /// </summary>
        public string ExtrasTitle
        {
            get
            {
                return this.title;
            }

            private set
            {
                this.SetProperty(ref this.title, value, () => this.ExtrasTitle);
            }
        }

        /// <summary>
        /// Gets a value indicating whether should suppress any limit display.
        /// </summary>
        public bool ShouldSuppressLimit
        {
            get
            {
                return this.shouldSuppressLimit;
            }

            private set
            {
                // Writes the field directly with no change notification, so bindings only see the
                // value set during construction.
                this.shouldSuppressLimit = value;
            }
        }

        /// <summary>
        /// Gets the total benefits.
        /// </summary>
        /// <value>
        /// The total.
        /// </value>
        public virtual decimal TotalBenefits
        {
            get
            {
                return this.totalBenefits;
            }

            protected set
            {
                // The percentages are re-announced only when SetProperty reports a change, so
                // assigning the same total twice raises nothing extra.
                if (this.SetProperty(ref totalBenefits, value, () => this.TotalBenefits))
                {
                    this.NotifyBenefitsChanged();
                }
            }
        }

        /// <summary>
        /// Gets the benefits remaining.
        /// </summary>
        /// <value>
        /// The remaining.
        /// </value>
        public virtual decimal TotalBenefitRemaining
        {
            get
            {
                return this.totalBenefitRemaining;
            }

            protected set
            {
                // Remaining amount feeds RemainingPercent, so a change here must refresh both
                // percentages just like a total change.
                if (this.SetProperty(ref totalBenefitRemaining, value, () => this.TotalBenefitRemaining))
                {
                    this.NotifyBenefitsChanged();
                }
            }
        }

        /// <summary>
        /// Gets the progress remaining percent.
        /// </summary>
        /// <value>
        /// The progress percent.
        /// </value>
        public float RemainingPercent
        {
            get
            {
                // A zero or negative total returns 0 instead of dividing, which for decimal would
                // throw DivideByZeroException.
                if (TotalBenefits <= decimal.Zero)
                {
                    return 0;
                }

                // The result is a fraction, not a percentage: a total of 500 with 125 remaining
                // gives 0.25. There is no clamping, so a remaining amount above the total gives a
                // value over 1.
                return (float)(this.TotalBenefitRemaining / this.TotalBenefits);
            }
        }

        /// <summary>
        /// Gets WaitingPercent
        /// </summary>
        public float WaitingPercent
        {
            get
            {
                if (TotalBenefits <= decimal.Zero)
                {
                    return 0;
                }

                // Same scale as RemainingPercent: 200 in waiting out of a total of 800 gives 0.25.
                return (float)(this.WaitingBenefits / this.TotalBenefits);
            }
        }

        /// <summary>
        /// Gets the item service menu.
        /// </summary>
        public List<Tier> ServiceMenu
        {
            get
            {
                return this.serviceMenu;
            }
        }

        /// <summary>
        /// Gets the child items to display in the UI
        /// </summary>
        public ObservableCollection<BenefitViewModel> Items
        {
            get
            {
                return this.items;
            }
        }

        /// <summary>
        /// Gets the original service data.
        /// </summary>
        public Service2 Data { get; private set; }

        /// <summary>
        /// Gets a value indicating the ID.
        /// </summary>
        public long Id
        {
            get { return id; }

            // Set once in SetBaseProperties from Data.Id, or 0 when there is no data.
            private set { id = value; }
        }

        /// <summary>
        /// Gets the limit type
        /// </summary>
        public virtual GenderChoice ServiceLimitType { get => GenderChoice.Third; }

        /// <summary>
        /// Gets or sets the unit type of the claim
        /// </summary>
        protected UnitType ClaimUnitType
        {
            get
            {
                return measuredValue;
            }

            set
            {
                this.SetProperty(ref this.measuredValue, value, () => this.ClaimUnitType);
            }
        }

        /// <summary>
        /// Gets or sets the benefit amount in waiting period
        /// </summary>
        protected decimal WaitingBenefits
        {
            get
            {
                return this.waitingPeriodAmount;
            }

            set
            {
                // Waiting amount drives WaitingPercent, so a real change also triggers
                // NotifyBenefitsChanged.
                if (this.SetProperty(ref this.waitingPeriodAmount, value, () => this.WaitingBenefits))
                {
                    this.NotifyBenefitsChanged();
                }
            }
        }

        /// <summary>
        /// Null until a message method runs. GetLimitMessage sets it on every call, and
        /// GetLimitReachedMessageV2 sets it to true for transition limits.
        /// </summary>
        private bool? IsLifetimeLimit
        {
            get
            {
                return this.isLifetimeLimit;
            }

            set
            {
                this.SetProperty(ref this.isLifetimeLimit, value, () => this.IsLifetimeLimit);
            }
        }

        private string Description
        {
            get
            {
                return this.description;
            }

            set
            {
                this.SetProperty(ref this.description, value, () => this.Description);
            }
        }

        private bool IsCompletedNotPaid
        {
            get
            {
                return this.isCompletedNotPaid;
            }

            set
            {
                this.SetProperty(ref this.isCompletedNotPaid, value, () => this.IsCompletedNotPaid);
            }
        }

        /// <summary>
        /// A virtual method to be overriden by subclasses to set the subtext
        /// </summary>
        protected virtual void SetValues()
        {
        }

        /// <summary>
        /// Called on measured values changed.
        /// </summary>
        protected void NotifyBenefitsChanged()
        {
            // Both percentages have no backing field, so they are announced by name whenever any
            // of the three amounts they depend on changes.
            this.OnPropertyChanged(() => this.RemainingPercent);
            this.OnPropertyChanged(() => this.WaitingPercent);
        }

        private void SetBaseProperties(BenefitViewModel parent)
        {
            // When a current period exists, its level of cover decides both flags.
            // InWaitingPeriodBenefitsApply sets both flags to true, because it counts as waiting
            // and as benefits applying.
            var period = this.Data.CurrentPeriod;
            if (period != null)
            {
                this.IsInWaitingPeriod = period.LevelOfCover == LevelOfCoverType.InWaitingPeriodBenefitsApply ||
                                         period.LevelOfCover == LevelOfCoverType.InWaitingPeriodNoBenefitsApply;
                this.IsCompletedNotPaid = period.LevelOfCover == LevelOfCoverType.BenefitsApply ||
                                          period.LevelOfCover == LevelOfCoverType.InWaitingPeriodBenefitsApply ||
                                          period.LevelOfCover == LevelOfCoverType.BenefitsApplyAccidentOnly;
            }
            else
            {
                this.IsCompletedNotPaid = false;
                // Without a period, waiting is inferred from any message of type
                // WaitingPeriodApplies; comparing with true turns a null Messages list into false.
                this.IsInWaitingPeriod = this.Data.Messages?.Any(m => m.MessageType == ServiceMessageType.WaitingPeriodApplies) == true;
            }

            if (this.Data != null)
            {
                this.Icon = this.Data.Icon;
                this.Description = this.Data.ServiceDescription;

                // Only a group nested under a group has a sub-limit; a null parent makes the
                // comparison false.
                this.HasSubLimit = this.Data.ServiceType == ServiceType.Servicegroup &&
                                   parent?.Data?.ServiceType == ServiceType.Servicegroup;
                // Needs at least two child services: a group with one child, or a null Services
                // array, gives false, since null > 1 is false.
                this.HasChildren = this.Data.ServiceType == ServiceType.Servicegroup &&
                                   this.Data.Services?.Length > 1;
                // Looks only at the limits of the first period; any limit flagged SuppressLimit ==
                // true suppresses the display, and a missing period or limit list gives false.
                this.ShouldSuppressLimit = this.Data?.Periods?.FirstOrDefault()?.Limits?.Any(l => l.SuppressLimit == true) ?? false;
            }

            this.Id = this.Data?.Id ?? 0;

            // Called last so overrides can read every base flag set above. It runs from the base
            // constructor, before any derived constructor body has executed.
            this.SetValues();
        }

        /// <summary>
        /// Gets the entitlement message.
        /// </summary>
        /// <param name="formatService">formating service for time</param>
        /// <returns>formatted string for the message.</returns>
        public string GetEntitlementMessage(IDateFormatter formatService)
        {
            // Reads only the record's own first message, with no fallback to child services as
            // GetLimitMessage has; no message means an empty string.
            var firstMessage = this.Data?.Messages?.FirstOrDefault();

            if (firstMessage == null)
            {
                return string.Empty;
            }

            // The displayed date is one day after the message's effective date. Writing it to
            // EntitlementMessageDate raises a change notification, and a null effective date
            // clears it.
            DateTime? date = firstMessage.EffectiveDate?.AddDays(1);
            this.EntitlementMessageDate = date;

            // The formatter is only called when a date exists, so a message without an effective
            // date never touches formatService.
            var formattedStringDate = this.EntitlementMessageDate != null ? formatService.FormatDate(this.EntitlementMessageDate.Value, DateFormat2.Short) : string.Empty;

            // Turns a null result from the formatter into an empty string, so string.Format below
            // never receives null.
            string newDate = string.IsNullOrEmpty(formattedStringDate) ? string.Empty : formattedStringDate;

            // A null message type, or one not listed in the switch, falls through to an empty
            // string.
            if (firstMessage.MessageType != null)
            {
                switch (firstMessage.MessageType)
                {
                    case ServiceMessageType.WaitingPeriodApplies:
                        return string.Format(AppResources.ExtrasWaitingPeriodMessage, newDate);
                    case ServiceMessageType.NaturalTherapiesRemovedGroup:
                        return AppResources.NaturalTherapiesMessage;
                    case ServiceMessageType.LimitReached:
                        // Lifetime limits pass an empty date. A limit measured in services or a
                        // transition limit then yields an empty string, while other limits use the
                        // undated LimitReachedMessage.
                        return this.GetLimitReachedMessageV2(firstMessage, firstMessage.IsLifetimeLimit ? string.Empty : newDate);
                    case ServiceMessageType.LimitReduced:
                        return this.GetLimitReachedMessageV2(firstMessage, newDate);
                    case ServiceMessageType.AccidentOnly:
                        return AppResources.AccidentOnlyMessage;
                    case ServiceMessageType.MembersFirstLimitApplies:
                        return AppResources.MembersFirstOpticalMessage;
                    case ServiceMessageType.DentalPlatinumApplies:
                        return AppResources.DentalPlatinumMessage;
                    case ServiceMessageType.DentalNonPlatinum:
                        return AppResources.DentalNonPlatinumMessage;
                    default:
                        break;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets the limit message.
        /// </summary>
        /// <param name="formatService">formating service for time</param>
        /// <returns>formatted string for limit message.</returns>
        public string GetLimitMessage(IDateFormatter formatService)
        {
            // Falls back to the first message of the first child service when the record itself
            // has none; this lets group items show a message taken from a child.
            var firstMessage = this.Data?.Messages?.FirstOrDefault() ?? this.Data?.Services?.FirstOrDefault()?.Messages?.FirstOrDefault();

            if (firstMessage == null)
            {
                return string.Empty;
            }

            DateTime? date = firstMessage.EffectiveDate?.AddDays(1);
            this.EntitlementMessageDate = date;

            var formattedStringDate = this.EntitlementMessageDate != null ? formatService.FormatDate(this.EntitlementMessageDate.Value, DateFormat2.Short) : string.Empty;

            string newDate = string.IsNullOrEmpty(formattedStringDate) ? string.Empty : formattedStringDate;

            // Overwritten on every call: true only for a transition limit and false for any other
            // limit type, including when no limit type is set.
            this.IsLifetimeLimit = firstMessage.LimitType == ServiceLimitKind.Transition;

            if (firstMessage.MessageType != null)
            {
                switch (firstMessage.MessageType)
                {
                    case ServiceMessageType.WaitingPeriodApplies:
                        return string.Format(AppResources.ExtrasWaitingPeriodMessage, newDate);
                    case ServiceMessageType.LimitReached:
                        // Uses the static helpers, which word limits with GetLimitDescription,
                        // while GetEntitlementMessage goes through GetLimitReachedMessageV2 and
                        // GetServiceLimitLabel.
                        return GetLimitReachedMessage(firstMessage, newDate);
                    case ServiceMessageType.LimitReduced:
                        return GetLimitReducedMessage(firstMessage, newDate);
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
                    default:
                        break;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// The checks run in a fixed order, and the first match wins. A sub inner limit always
        /// gives SubLimitMessage. A transition limit needs a date or returns empty. A lifetime,
        /// per-person, combined limit reuses the reduced wording with the combined-lifetime label.
        /// Anything else is dated unless it is a lifetime limit.
        /// </summary>
        private static string GetLimitReachedMessage(ServiceMessage2 message, string expiryDate)
        {
            if (message == null)
            {
                return string.Empty;
            }

            if (message.InnerLimitType == ServiceInnerLimitType.Sub)
            {
                return AppResources.SubLimitMessage;
            }

            if (message.LimitType == ServiceLimitKind.Transition)
            {
                if (!string.IsNullOrEmpty(expiryDate))
                {
                    return string.Format(AppResources.LimitTransitionMessage, expiryDate);
                }
                else
                {
                    return string.Empty;
                }
            }

            if (message.IsLifetimeLimit && message.LimitType == ServiceLimitKind.Person && message.InnerLimitType == ServiceInnerLimitType.Combined)
            {
                return string.Format(AppResources.LimitReducedMessage, AppResources.EnECombinedLifetime);
            }
            else
            {
                // A non-lifetime limit always uses the dated template, even when expiryDate is
                // empty, so the date slot can render blank.
                if (!message.IsLifetimeLimit)
                {
                    // limit reached message
                    return string.Format(AppResources.LimitReachedMessageWithdate, ClaimExtensions.GetLimitDescription(message), expiryDate);
                }
                else
                {
                    return string.Format(AppResources.LimitReachedMessage, ClaimExtensions.GetLimitDescription(message));
                }
            }
        }

        /// <summary>
        /// The check for limits counted in services comes first, whatever the message type. It
        /// shows ServiceLimitMessage only when a date exists and otherwise returns empty.
        /// </summary>
        private static string GetLimitReducedMessage(ServiceMessage2 message, string expiryDate)
        {
            if (message == null)
            {
                return string.Empty;
            }

            if (message.UnitType == UnitType.Service)
            {
                if (!string.IsNullOrEmpty(expiryDate))
                {
                    return $"{string.Format(AppResources.ServiceLimitMessage, expiryDate)}";
                }
                else
                {
                    return string.Empty;
                }
            }

            // Returns null rather than an empty string for other message types. The only caller
            // here passes LimitReduced messages, so it is not reached from GetLimitMessage.
            if (message.MessageType != ServiceMessageType.LimitReduced)
            {
                return null;
            }

            // Transition limits are handled the same way as in GetLimitReachedMessage: dated text,
            // or empty without a date.
            if (message.LimitType == ServiceLimitKind.Transition)
            {
                if (!string.IsNullOrEmpty(expiryDate))
                {
                    return string.Format(AppResources.LimitTransitionMessage, expiryDate);
                }
                else
                {
                    return string.Empty;
                }
            }

            return string.Format(AppResources.LimitReducedMessage, ClaimExtensions.GetLimitDescription(message));
        }

        /// <summary>
        /// An instance method rather than static, because a transition limit also sets
        /// IsLifetimeLimit to true. It serves both LimitReached and LimitReduced messages from
        /// GetEntitlementMessage.
        /// </summary>
        private string GetLimitReachedMessageV2(ServiceMessage2 message, string expiryDate)
        {
            if (message == null)
            {
                return string.Empty;
            }

            if (message.UnitType == UnitType.Service)
            {
                if (!string.IsNullOrEmpty(expiryDate))
                {
                    return $"{string.Format(AppResources.ServiceLimitMessage, expiryDate)}";
                }
                else
                {
                    return string.Empty;
                }
            }

            if (message.LimitType == ServiceLimitKind.Transition)
            {
                this.IsLifetimeLimit = true;

                if (!string.IsNullOrEmpty(expiryDate))
                {
                    return string.Format(AppResources.LimitTransitionMessage, expiryDate);
                }
                else
                {
                    return string.Empty;
                }
            }

            // For per-person or membership limits, a reduced message needs a date to be shown at
            // all, yet the date is not placed in the text; without a date the result is empty.
            if (message.LimitType == ServiceLimitKind.Person || message.LimitType == ServiceLimitKind.Membership)
            {
                if (message.MessageType == ServiceMessageType.LimitReduced)
                {
                    if (!string.IsNullOrEmpty(expiryDate))
                    {
                        return string.Format(AppResources.LimitReducedMessage, ClaimExtensions.GetServiceLimitLabel(message));
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
            }

            // A reached sub-limit gets the undated wording even when a date is available.
            if (message.InnerLimitType == ServiceInnerLimitType.Sub && message.MessageType == ServiceMessageType.LimitReached)
            {
                return string.Format(AppResources.LimitReachedMessage, ClaimExtensions.GetServiceLimitLabel(message));
            }

            // Anything left uses the reached wording, dated when possible. This includes reduced
            // messages whose limit type is neither transition, person nor membership.
            if (!string.IsNullOrEmpty(expiryDate))
            {
                return string.Format(AppResources.LimitReachedMessageWithdate, ClaimExtensions.GetServiceLimitLabel(message), expiryDate);
            }
            else
            {
                return string.Format(AppResources.LimitReachedMessage, ClaimExtensions.GetServiceLimitLabel(message));
            }
        }
    }
}
