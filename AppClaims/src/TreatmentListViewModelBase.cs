/*
 * Runs the treatment-list step of a claim wizard. It keeps an observable list of treatment items
 * and hooks change handlers on the list and on every item, so the total, the arrears state and the
 * owning claim flow stay in step. Add, edit and duplicate work goes to an editor view model of
 * type T2. Relay commands feed async handlers that check, in order, that the list is not empty,
 * that no item falls after the membership's service cut-off date, that no items are
 * near-duplicates, and whether more items remain. Subclasses supply the cost calculation and the
 * syncing back to the flow.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Flows;
using CommunityToolkit.Mvvm.Input;

namespace App.Claims
{
    /// <summary>
    /// Abstract add/edit treatment item flow viewmodel.
    /// </summary>
    /// <typeparam name="T1">T1 View Model Type.</typeparam>
    /// <typeparam name="T2">T2 Add/Edit Treatment Details View Model Type.</typeparam>
    /// <typeparam name="T3">T3 TreatmentItem Type.</typeparam>
    public abstract class TreatmentListViewModelBase<T1, T2, T3> : WizardStepBase<T1>, ITreatmentStep<T3>, IClaimFlowStep
        where T1 : TreatmentListViewModelBase<T1, T2, T3>
        where T2 : TreatmentItemEditor2<T3>
        where T3 : TreatmentBase, new()
    {
        /// <summary>
        /// Serialises the treatment validation runs.
        /// </summary>
        private readonly SemaphoreSlim _addTreatmentItemFlowSemaphoreSlim = new SemaphoreSlim(1);
        /// <summary>
        /// The three services below are protected so subclasses can show dialogs, log handled
        /// exceptions and read configuration. All dependencies are Lazy, so nothing is resolved
        /// until a member first reads .Value.
        /// </summary>
        protected readonly Lazy<IUserFeedbackService> dialogService;
        protected readonly Lazy<IExceptionLogger> exceptionLogger;
        protected readonly Lazy<IConfigurationService> configurationService;
        private readonly Lazy<IMembershipSession> _membershipService;
        private readonly Lazy<IRedirectService> _redirectService;
        private readonly Lazy<IMainThreadDispatcher> _mainThread;
        private readonly Lazy<IAnalyticsService> _analyticsService;
        private readonly Lazy<IBackstackNavigationService> _navigationService;
        private readonly Lazy<IPaymentService> _paymentService;
        private readonly Lazy<IDateFormatter> _dateFormatter;
        private readonly Lazy<IMessagingService> _messagingService;
        /// <summary>
        /// The positive context-menu entries in display order: edit first, then duplicate.
        /// HandleContextMenuAction compares the chosen string against these same resources, so the
        /// strings shown and the strings matched cannot drift apart.
        /// </summary>
        private readonly string[] _contextMenuActions = {AppResources.TreatmentEditAction, AppResources.TreatmentDuplicateAction};
        private string _bannerMessageBody;
        private string _bannerMessageTitle;
        private string _bannerActionButtonTitle;
        private bool _canAccessPayments;
        private bool _showArrearsMessage;
        private bool _suppressAnalytics;
        private decimal _totalCost;
        /// <summary>
        /// Pre-selected member and date seed a new item when the list has no last item to copy them
        /// from (see AddItemAsync).
        /// </summary>
        private long? _preSelectedMemberId;
        /// <summary>
        /// Cache of the configured item limit. It stays null until a configuration read returns a
        /// value.
        /// </summary>
        private int? _maxNumberOfTreatments;
        private DateTime? _preSelectedTreatmentDate;
        private ObservableCollection<T3> _treatmentList;

        /// <summary>
        /// Invoked when the user asks to proceed to the next step.
        /// </summary>
        public Action ProceedRequested;

        /// <summary>
        /// The analytics and claim flow services are passed to WizardStepBase. The analytics
        /// service is also kept locally for events that bypass LogAnalyticsEvent.
        /// </summary>
        protected TreatmentListViewModelBase(
            Lazy<IMembershipSession> membershipService,
            Lazy<IUserFeedbackService> dialogService,
            Lazy<IRedirectService> redirectService,
            Lazy<IAnalyticsService> analyticsService,
            Lazy<IClaimFlowService> claimFlowService,
            Lazy<IMainThreadDispatcher> mainThread,
            Lazy<IBackstackNavigationService> navigationService,
            Lazy<IPaymentService> paymentService,
            Lazy<IDateFormatter> dateFormatter,
            Lazy<IExceptionLogger> exceptionLogger,
            Lazy<IConfigurationService> configurationService,
            Lazy<IMessagingService> messagingService)
            : base(analyticsService, claimFlowService)
        {
            this.dialogService = dialogService;
            this.exceptionLogger = exceptionLogger;
            this.configurationService = configurationService;
            _membershipService = membershipService;
            _redirectService = redirectService;
            _mainThread = mainThread;
            _analyticsService = analyticsService;
            _navigationService = navigationService;
            _paymentService = paymentService;
            _dateFormatter = dateFormatter;
            _messagingService = messagingService;

            // Assigned through the property setter rather than the field, so the
            // collection-changed handler is attached from the start. Items added later get their
            // PropertyChanged handler through OnTreatmentsListChanged.
            TreatmentList = new ObservableCollection<T3>();
            // RelayCommand wants synchronous actions, so each command points at an async void
            // wrapper near the end of the class that starts the matching Task-returning method.
            AddItemCommand = new RelayCommand<Action<bool>>(OnAddItem);
            RemoveItemCommand = new RelayCommand<T3>(RemoveItem);
            ContextMenuActionSelectedCommand = new RelayCommand<TreatmentSelection>(OnContextMenuActionSelected);
            ProceedToNextStepCommand = new RelayCommand<NavigationStep>(OnProceedToNextStep);
            MakePaymentCommand = new RelayCommand<bool>(OnMakePayment);
            InvalidMedicareAlertCommand = new RelayCommand<bool>(OnInvalidMedicareAlert);
        }

        protected DateTime? ServiceCutOffDate
        {
            get
            {
                // The membership value is read lazily on first access and kept in the field. While
                // the membership reports null, every read asks the membership again.
                // ValidateTreatmentsAsync overwrites the cached value after refreshing the
                // membership.
                return _serviceCutOffDateTime ??= _membershipService.Value.ServiceCutOffDate;
            }

            private set
            {
                // The setter is private and raises PropertyChanged through SetProperty. The only
                // writer is the main-thread block at the end of ValidateTreatmentsAsync.
                SetProperty(ref _serviceCutOffDateTime, value);
            }
        }

        private DateTime? _serviceCutOffDateTime;

        public abstract T2 AddEditTreatmentDetailsViewModel { get; }

        /// <summary>
        /// Gets or sets a value indicating whether analytics reporting is suppressed.
        /// </summary>
        protected bool SuppressAnalytics
        {
            get
            {
                return _suppressAnalytics;
            }

            set
            {
                // The flag is pushed down to the editor as well, so that in-flight add or edit
                // work is suppressed or resumed together with this step.
                _suppressAnalytics = value;
                if (AddEditTreatmentDetailsViewModel != null)
                {
                    AddEditTreatmentDetailsViewModel.ShouldSuppressAnalytics = value;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is a domestic medical.
        /// </summary>
        public bool IsDomesticMedical
        {
            get
            {
                // Compares against the flow type enum. When no claim flow has been set yet, the
                // null-conditional yields null and the result is false.
                return ClaimFlow?.FlowType == Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Flows.ClaimFlowType.DomesticMedical;
            }
        }

        /// <inheritdoc />
        public string[] ContextMenuPositiveActions
        {
            get
            {
                return _contextMenuActions;
            }
        }

        /// <inheritdoc />
        public string ContextMenuNegativeAction
        {
            get
            {
                return AppResources.TreatmentDeleteAction;
            }
        }

        /// <inheritdoc />
        public string ContextMenuCancelAction
        {
            get
            {
                return AppResources.TreatmentCancelAction;
            }
        }

        /// <summary>
        /// The abstract members are the subclass hooks. The base class calls CalculateTotalCost
        /// after every add, remove and item cost change, and stores its result in TotalCost. It
        /// calls UpdateFlowTotalCost whenever TotalCost changes and on every item cost change. It
        /// calls UpdateFlowList after adds, removes and any item property change. It calls
        /// UpdateTreatmentsList after validation and before the payment prompt.
        /// </summary>
        public abstract void LoadSavedItems();

        protected abstract void UpdateTreatmentsList();

        protected abstract void UpdateFlowTotalCost();

        protected abstract decimal CalculateTotalCost(IEnumerable<T3> treatments);

        protected abstract void UpdateFlowList();

        /// <summary>
        /// Gets or sets add item command.
        /// </summary>
        public RelayCommand<Action<bool>> AddItemCommand { get; private set; }

        /// <summary>
        /// Gets or sets remove item command.
        /// </summary>
        public RelayCommand<T3> RemoveItemCommand { get; private set; }

        /// <summary>
        /// Gets or sets the context menu action selected command.
        /// </summary>
        public RelayCommand<TreatmentSelection> ContextMenuActionSelectedCommand { get; private set; }

        /// <summary>
        /// Gets or sets command to proceed to next step.
        /// </summary>
        public RelayCommand<NavigationStep> ProceedToNextStepCommand { get; private set; }

        /// <summary>
        /// Gets or sets make payment command.
        /// </summary>
        public RelayCommand<bool> MakePaymentCommand { get; private set; }

        /// <summary>
        /// Gets or sets invalid medicare benefit alert command.
        /// </summary>
        public RelayCommand<bool> InvalidMedicareAlertCommand { get; private set; }

        /// <summary>
        /// Gets or sets treatment item list.
        /// </summary>
        public ObservableCollection<T3> TreatmentList
        {
            get
            {
                return _treatmentList;
            }

            set
            {
                // The same-reference guard stops a repeated assignment of the current list from
                // detaching and then re-attaching handlers. It also stops the collection handler
                // from being added twice.
                if (ReferenceEquals(_treatmentList, value))
                {
                    return;
                }

                // The order matters. Item PropertyChanged handlers and the collection handler are
                // first removed from the outgoing list, then added to the incoming one. Without
                // this, the old list's items would keep changing this view model's total and
                // arrears state.
                DetachTreatmentListChangeHandler(_treatmentList);

                if (_treatmentList is INotifyCollectionChanged notifyingList)
                {
                    notifyingList.CollectionChanged -= OnTreatmentsListChanged;
                }

                _treatmentList = value;
                AttachTreatmentListChangeHandler(_treatmentList);

                if (_treatmentList != null)
                {
                    _treatmentList.CollectionChanged += OnTreatmentsListChanged;
                }
            }
        }

        /// <summary>
        /// Gets or sets TotalCost.
        /// </summary>
        public decimal TotalCost
        {
            get
            {
                return _totalCost;
            }

            set
            {
                // UpdateFlowTotalCost runs only when the value actually changes. SetProperty
                // returns false for an equal decimal, so recomputing an unchanged total does not
                // push it to the flow again.
                if (SetProperty(ref _totalCost, value))
                {
                    UpdateFlowTotalCost();
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the list is empty.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                // True both when the list is null and when it has no items. The null-conditional
                // gives null, and null != true.
                return _treatmentList?.Any() != true;
            }
        }

        /// <summary>
        /// Gets a value for arrears banner body.
        /// </summary>
        public string BannerMessageBody
        {
            get
            {
                return _bannerMessageBody;
            }

            private set
            {
                SetProperty(ref _bannerMessageBody, value);
            }
        }

        /// <summary>
        /// Gets a value for arrears banner title.
        /// </summary>
        public string BannerMessageTitle
        {
            get
            {
                return _bannerMessageTitle;
            }

            private set
            {
                SetProperty(ref _bannerMessageTitle, value);
            }
        }

        /// <summary>
        /// Gets a value for arrears banner action button title.
        /// </summary>
        public string BannerActionButtonTitle
        {
            get
            {
                return _bannerActionButtonTitle;
            }

            private set
            {
                SetProperty(ref _bannerActionButtonTitle, value);
            }
        }

        /// <summary>
        /// Gets or sets a value for the pre selected member id.
        /// </summary>
        public long? PreSelectedMemberId
        {
            get => _preSelectedMemberId;

            set
            {
                // The new value is forwarded to the claim flow only when it differs from the old
                // one and the flow is also an ITreatmentStep<T3>. This keeps both sides equal, so
                // the assignment in OnClaimFlowSet, which copies the flow's own value back,
                // changes nothing on the flow.
                if (SetProperty(ref _preSelectedMemberId, value) && ClaimFlow is ITreatmentStep<T3> claimFlow)
                {
                    claimFlow.PreSelectedMemberId = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value for the pre selected treatment date.
        /// </summary>
        public DateTime? PreSelectedTreatmentDate
        {
            get => _preSelectedTreatmentDate;

            set
            {
                if (SetProperty(ref _preSelectedTreatmentDate, value) && ClaimFlow is ITreatmentStep<T3> claimFlow)
                {
                    claimFlow.PreSelectedTreatmentDate = value;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether arrears messege should be shown.
        /// </summary>
        public bool ShowArrearsMessage
        {
            get
            {
                return _showArrearsMessage;
            }

            private set
            {
                // Leaving early when the value is unchanged means the analytics event below fires
                // only on a false-to-true transition, not on every re-evaluation that still finds
                // arrears.
                if (!SetProperty(ref _showArrearsMessage, value))
                {
                    return;
                }

                if (ShowArrearsMessage)
                {
                    // This event is logged straight through the analytics service, not through
                    // LogAnalyticsEvent, so the SuppressAnalytics check in that method is not
                    // applied here.
                    _analyticsService.Value.LogEvent(StringTable.Text108, new List<KeyValuePair<string, string>>
                    {
                        new (StringTable.Text062, StringTable.Text063),
                    });
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether is user can access payments.
        /// </summary>
        public bool CanAccessPayments
        {
            get
            {
                return _canAccessPayments;
            }

            private set
            {
                SetProperty(ref _canAccessPayments, value);
            }
        }

        /// <summary>
        /// Sets the arrears message state without reporting it to analytics.
        /// </summary>
        /// <param name="showArrearsMessage">Whether the arrears message is shown.</param>
        public void ApplyArrearsState(bool showArrearsMessage)
        {
            // Sets SuppressAnalytics around the assignment. Through that property's setter, this
            // also flips the editor's ShouldSuppressAnalytics to true and then back to false.
            // Afterwards the flag is always false, whatever it was before the call.
            SuppressAnalytics = true;
            ShowArrearsMessage = showArrearsMessage;
            SuppressAnalytics = false;
        }

        /// <summary>
        /// Gets a value indicating whether a service cut-off date applies to the membership.
        /// </summary>
        protected bool HasCutOffDate
        {
            get
            {
                // Corporate payroll deduction memberships never have a cut-off applied, even when
                // the membership reports a cut-off date. IsEntryInArrears and UpdateArrearsFlag
                // therefore treat every item as not in arrears for them.
                if (_membershipService.Value.Membership.IsCorporatePayrollDeduction == true)
                {
                    return false;
                }

                return ServiceCutOffDate.HasValue;
            }
        }

        /// <summary>
        /// Gets the provider.
        /// </summary>
        /// <value>The provider.</value>
        protected HealthProvider CurrentProvider
        {
            get
            {
                // Null when the flow has no provider-search step or nothing has been selected. Add
                // and edit then pass a null provider to the editor.
                return (ClaimFlow as IProviderSearchStep)?.SelectedProvider;
            }
        }

        /// <summary>
        /// Releases the treatment list handlers.
        /// </summary>
        /// <param name="disposing">Whether managed resources are released.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unhooks from the list currently held, which after OnClaimFlowSet may be the
                // instance owned by the claim flow. The flow keeps its items without callbacks
                // into this disposed view model.
                TreatmentList.CollectionChanged -= OnTreatmentsListChanged;
                DetachTreatmentListChangeHandler(TreatmentList);
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Handles claim flow being set.
        /// </summary>
        protected override void OnClaimFlowSet()
        {
            base.OnClaimFlowSet();

            // The editor learns the flow's modality before any add or edit can happen, because
            // both rely on the flow being set.
            if (AddEditTreatmentDetailsViewModel is T2 addEditTreatmentDetailsViewModel)
            {
                addEditTreatmentDetailsViewModel.LoadModality(ClaimFlow);
            }

            if (ClaimFlow is not ITreatmentStep<T3> claimFlow)
            {
                return;
            }

            // The pre-selected values are copied from the flow. Because the setters forward only
            // changes, the flow's values are not written back to it.
            PreSelectedMemberId = claimFlow.PreSelectedMemberId;
            PreSelectedTreatmentDate = claimFlow.PreSelectedTreatmentDate;

            if (claimFlow.TreatmentList != null)
            {
                // The flow's list instance is adopted, not copied, so items added or removed here
                // are visible to the flow directly. The setter moves all handlers onto this
                // instance. A null list on the flow leaves the current list in place.
                TreatmentList = claimFlow.TreatmentList;
            }
        }

        /// <summary>
        /// Called to trigger an analytic event.
        /// </summary>
        /// <param name="eventName">Event name to track.</param>
        /// <param name="extraParameters">List for extra parameters.</param>
        protected void LogAnalyticsEvent(string eventName, List<KeyValuePair<string, string>> extraParameters = null)
        {
            if (SuppressAnalytics)
            {
                return;
            }

            // The membership category pairs form the base of the parameter list. If the service
            // returns null, the extra pairs and the modality are silently dropped, and null is
            // passed on to LogValidationEvent.
            List<KeyValuePair<string, string>> parameters = _analyticsService.Value.MembershipCategoryData();

            if (extraParameters != null)
            {
                parameters?.AddRange(extraParameters.Select(x =>
                    new KeyValuePair<string, string>(x.Key, x.Value)));
            }

            // Reads ClaimFlow.CurrentModality.Name unguarded, so this method needs the claim flow
            // to be set.
            parameters?.Add(new (StringTable.Text021, ClaimFlow.CurrentModality.Name));

            LogValidationEvent(eventName, parameters);
        }

        /// <summary>
        /// Gets maximum number of treatments.
        /// </summary>
        /// <returns>Maximum number of treatments for transaction.</returns>
        protected virtual async Task<int> GetMaxNumberOfTreatmentsAsync()
        {
            const int defaultNumber = 20;
            if (!_maxNumberOfTreatments.HasValue)
            {
                // Fetched once per instance when configuration returns a value. If configuration
                // returns null, the field stays null, the next call asks again, and the default of
                // 20 is used meanwhile. With a configured 30 every call returns 30. With nothing
                // configured, 20 is returned.
                _maxNumberOfTreatments = await configurationService.Value.GetIntAsync(ConfigurationKeys.MaxTreatmentItemsCount);
            }

            return _maxNumberOfTreatments.GetValueOrDefault(defaultNumber);
        }

        private async Task<bool> HasNearDuplicateTreatmentItemsAsync()
        {
            // A single item cannot duplicate anything. An empty list also ends up returning false,
            // because the loop below does not run.
            if (TreatmentList.Count == 1)
            {
                return false;
            }

            // Each item except the last is compared through AreEqual with every other item,
            // skipping itself by reference. Any matching pair includes an item that is not last,
            // so stopping one short still finds it. For A, B, C where C equals A, i = 0 finds the
            // match. Only the first match raises a dialog.
            for (int i = 0; i < TreatmentList.Count - 1; i++)
            {
                var currentItem = TreatmentList.ElementAt(i);
                if (TreatmentList.Where(x => !ReferenceEquals(x, currentItem)).Any(x => x.AreEqual(currentItem)))
                {
                    LogValidationEvent(StringTable.Text122, null);
                    // Returns true, meaning stop, when the user picks the go-back button, which
                    // makes the confirm result false. Picking proceed returns false, and the
                    // caller goes on despite the duplicates.
                    return !await dialogService.Value.ShowConfirmDialogAsync(AppResources.DuplicateItemsMessage, AppResources.DuplicateItemsTitle, AppResources.YesProceed, AppResources.NoGoBack, false).ConfigureAwait(true);
                }
            }

            return false;
        }

        /// <summary>
        /// Asynchronously adds a new row.
        /// </summary>
        /// <param name="addItemComplete">Action invoked when complete.</param>
        /// <returns>Task to await completion.</returns>
        protected virtual async Task AddItemAsync(Action<bool> addItemComplete)
        {
            if (await CanAddItemAsync())
            {
                // The new item inherits the member and date of the last item in the list, falling
                // back to the pre-selected values field by field. For example, a last item with a
                // member but no date gives that member plus PreSelectedTreatmentDate.
                T3 lastTreatment = TreatmentList.LastOrDefault();
                long? memberId = lastTreatment?.Member?.PersonId ?? PreSelectedMemberId;
                DateTime? treatmentDate = lastTreatment?.DateOfTreatment ?? PreSelectedTreatmentDate;

                AddEditTreatmentDetailsViewModel.AddItem(CurrentProvider, memberId, treatmentDate);
                // The callback receives true once the editor has been primed, so the view can open
                // it. It receives false when the item limit blocks the add.
                addItemComplete.Invoke(true);
                return;
            }

            addItemComplete.Invoke(false);
        }

        private async Task<bool> CanAddItemAsync()
        {
            int maxNumberOfTreatments = await GetMaxNumberOfTreatmentsAsync();
            // The limit is strict. With the default of 20, a list of 19 can take one more item,
            // and a list of 20 is refused with the error dialog below.
            if (TreatmentList.Count < maxNumberOfTreatments)
            {
                return true;
            }

            LogValidationEvent(StringTable.Text121, null);
            await dialogService.Value.ShowError(AppResources.ClaimTreatmentItemsMaxReachedMessage, AppResources.ClaimTreatmentItemsMaxReachedTitle, AppResources.Close, null);
            return false;
        }

        private async Task<bool> ValidateTreatmentsAsync()
        {
            bool canProceed = false;
            try
            {
                // The semaphore lets only one validation run at a time, so overlapping proceed
                // requests cannot interleave refreshes and banner loads. The wait dialog covers
                // the membership refresh, which can be slow.
                await _addTreatmentItemFlowSemaphoreSlim.WaitAsync();
                await dialogService.Value.ShowWaitAsync();
                await _membershipService.Value.RefreshCurrentMembershipAsync();

                // Any exception before or during this check leaves canProceed false. A failed
                // refresh is therefore treated as still being in arrears.
                canProceed = HasNoEntriesInArrears(TreatmentList);
                if (!canProceed)
                {
                    // The banner is loaded only when validation fails, because it is shown only
                    // together with the arrears message.
                    await LoadArrearsBannerAsync();
                }
            }
            catch (Exception ex)
            {
                await exceptionLogger.Value.LogHandledExceptionAsync(ex);
            }
            finally
            {
                _addTreatmentItemFlowSemaphoreSlim.Release();
                // The state updates are marshalled to the main thread because they raise
                // PropertyChanged on bound properties. The refreshed cut-off date, the payment
                // permission and the arrears message all come from the membership as it stands
                // after the refresh attempt. The list is then re-synced through the subclass hook.
                await _mainThread.Value.InvokeOnMainThreadAsync(() =>
                {
                    ServiceCutOffDate = _membershipService.Value.ServiceCutOffDate;
                    CanAccessPayments = _membershipService.Value.Permissions.HasFlag(SecurityPermissions.AccessPayment);
                    ShowArrearsMessage = !canProceed;
                    UpdateTreatmentsList();
                });

                await dialogService.Value.DismissWaitAsync();
            }

            return canProceed;
        }

        private async Task HandleContextMenuAction(TreatmentSelection selection)
        {
            string action = selection.SelectedAction;
            TreatmentBase treatment = selection.Treatment;
            Action showAddEdit = selection.ShowAddEdit;

            // The chosen action is logged before any checks, so cancel and unrecognised selections
            // are recorded too.
            LogValidationEvent(StringTable.Text119, new List<KeyValuePair<string, string>>
            {
                new (StringTable.Text019, action),
            });

            T3 item = treatment as T3;

            // A selection whose treatment is not a T3, or a cancel choice, ends here without any
            // dialog.
            if (item == null || action == ContextMenuCancelAction)
            {
                return;
            }

            if (action == ContextMenuNegativeAction)
            {
                // Both lists are taken before the delete. They feed the two refusal rules below,
                // which apply only while more than one item remains in the list.
                List<T3> withMedicareBenefit = _treatmentList?.Where(x => x.MedicareBenefit > decimal.Zero).ToList();
                List<T3> withCost = _treatmentList?.Where(x => x.Cost > decimal.Zero).ToList();

                // Deleting the only item with a Medicare benefit, while other items remain, is
                // refused with an alert instead of a delete. The alert text depends on whether any
                // other item has a cost.
                if (_treatmentList is {Count: > 1} && withMedicareBenefit is {Count: 1} && ReferenceEquals(withMedicareBenefit[0], treatment))
                {
                    // Example: for items A, B and C where only B has a Medicare benefit, deleting
                    // B is refused. The alert uses the valid-cost text when A or C has a cost
                    // above zero, and the invalid-cost text otherwise.
                    await ShowInvalidMedicareAlertAsync(_treatmentList.Any(x => !ReferenceEquals(x, treatment) && x.Cost > decimal.Zero));
                    return;
                }

                // Likewise, deleting the only item with a cost above zero, while other items
                // remain, is refused with the invalid-cost alert. A one-item list skips both rules
                // and goes straight to the confirm dialog.
                if (_treatmentList is {Count: > 1} && withCost is {Count: 1} && ReferenceEquals(withCost[0], treatment))
                {
                    await ShowInvalidMedicareAlertAsync(false);
                    return;
                }

                bool confirmation =
                    await dialogService.Value.ShowConfirmDialogAsync(
                        treatment.DisplayText,
                        AppResources.TreatmentDeleteDialogTitle,
                        AppResources.TreatmentDeleteConfirmButtonTitle,
                        AppResources.CancelButton,
                        true).ConfigureAwait(true);

                if (confirmation)
                {
                    LogValidationEvent(StringTable.Text120, null);

                    if (item is not null)
                    {
                        // RemoveItem updates the arrears state, and the resulting Remove
                        // notification recalculates the total, syncs the flow and shows the
                        // deleted snackbar.
                        RemoveItem(item);
                    }
                }
            }
            else if (action == AppResources.TreatmentEditAction)
            {
                await EditItemAsync(item, showAddEdit);
            }
            else if (action == AppResources.TreatmentDuplicateAction)
            {
                // Duplicating counts against the item limit like an add, and a full list gets the
                // same error dialog.
                if (!await CanAddItemAsync())
                {
                    return;
                }

                var duplicatedItem = AddEditTreatmentDetailsViewModel.CreateCopy(item);

                // The copy is added first so the collection handler attaches its PropertyChanged
                // handler, logs the add and updates the total. Only then is the editor opened on
                // the copy.
                TreatmentList.Add(duplicatedItem);
                AddEditTreatmentDetailsViewModel.EditItem(CurrentProvider, duplicatedItem);

                showAddEdit?.Invoke();
            }
        }

        private async Task ShowInvalidMedicareAlertAsync(bool isCostValid = false)
        {
            // The flag selects one of two resource pairs. True gives the Medicare benefit message,
            // and false, also the default, gives the cost-of-service message.
            string body = isCostValid ? AppResources.InvalidMedicareBenefitBody : AppResources.InvalidCostOfServicedMedicareBenefitBody;
            string title = isCostValid ? AppResources.InvalidMedicareBenefitHeader : AppResources.InvalidCostOfServiceMedicareBenefitHeader;
            await dialogService.Value.ShowMessage(body, title);
        }

        /// <summary>
        /// Asynchronously edits item.
        /// </summary>
        /// <param name="treatmentItem">Description of service.</param>
        /// <param name="editItemComplete">Action invoked when complete.</param>
        /// <returns>Task to await completion.</returns>
        protected virtual async Task EditItemAsync(T3 treatmentItem, Action editItemComplete)
        {
            // The editor is primed with the provider and item, then the callback lets the view
            // show it. A null callback is skipped.
            AddEditTreatmentDetailsViewModel.EditItem(CurrentProvider, treatmentItem);
            editItemComplete?.Invoke();
        }

        private void AttachTreatmentListChangeHandler(IEnumerable<T3> list)
        {
            // Null is allowed here because the collection-change arguments and an unset list can
            // both supply null.
            if (list == null)
            {
                return;
            }

            foreach (var item in list)
            {
                item.PropertyChanged += TreatmentItemChanged;
            }
        }

        private void DetachTreatmentListChangeHandler(IEnumerable<T3> list)
        {
            if (list == null)
            {
                return;
            }

            foreach (var item in list)
            {
                item.PropertyChanged -= TreatmentItemChanged;
            }
        }

        private void OnTreatmentsListChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Handlers follow item membership: removed items stop reporting to this view model and
            // added items start. For a Replace, both happen for the swapped items.
            DetachTreatmentListChangeHandler(e.OldItems?.Cast<T3>());

            IEnumerable<T3> updatedTreatmentList = e.NewItems?.Cast<T3>();
            AttachTreatmentListChangeHandler(updatedTreatmentList);

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Takes the last item's text because Add appends, so the last item is the one
                    // just added. Items with empty text are added without an analytics event.
                    string addedItemName = TreatmentList.LastOrDefault()?.DisplayText;
                    if (!string.IsNullOrEmpty(addedItemName))
                    {
                        LogAnalyticsEvent(StringTable.Text098, new ()
                        {
                            new (StringTable.Text099, addedItemName),
                        });
                    }

                    break;
                case NotifyCollectionChangedAction.Remove:
                    LogValidationEvent(StringTable.Text097, null);
                    // The arrears message is re-evaluated against the list as it is after the
                    // removal.
                    ShowArrearsMessage = !HasNoEntriesInArrears(TreatmentList);

                    dialogService.Value.ShowSnackBar(AppResources.ClaimScreenTreatmentItemDeleted, SnackBarStyle.Default, null, null, false);
                    break;
                default:
                    // Replace, Move and Reset return here, so the total and flow list are not
                    // recomputed for them. Only the handler wiring above applies.
                    return;
            }

            // Add and Remove both end by recomputing the total, which also syncs it to the flow
            // when it changed, and by syncing the list.
            TotalCost = CalculateTotalCost(TreatmentList);
            UpdateFlowList();
        }

        private void TreatmentItemChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(TreatmentBase.Cost))
            {
                TotalCost = CalculateTotalCost(TreatmentList);
                // This call runs even when the recalculated total equals the old one, whereas the
                // TotalCost setter syncs the total only on a change.
                UpdateFlowTotalCost();
            }

            if (e.PropertyName == nameof(TreatmentBase.InArrears))
            {
                // Arrears flags are re-evaluated only while the arrears message is showing.
                // Otherwise an InArrears change passes through to the flow list sync alone.
                if (sender is T3 selectedTreatmentItem && ShowArrearsMessage)
                {
                    ShowArrearsMessage = !HasNoEntriesInArrears(TreatmentList);
                    UpdateArrearsFlag(selectedTreatmentItem);
                }
            }

            // Every item property change, not only cost and arrears, re-syncs the list to the
            // flow.
            UpdateFlowList();
        }

        private void UpdateArrearsFlag(T3 treatmentItem)
        {
            if (treatmentItem == null)
            {
                return;
            }

            // A missing treatment date becomes DateTime.MinValue, which falls before any cut-off,
            // so an undated item is never in arrears.
            DateTime treatmentDate = treatmentItem.DateOfTreatment.GetValueOrDefault();
            // The update is posted to the main thread without awaiting, so InArrears changes after
            // this method returns. The flag is left as it is when no cut-off date is known.
            _mainThread.Value.InvokeOnMainThreadAsync(() =>
            {
                if (ServiceCutOffDate.HasValue)
                {
                    treatmentItem.InArrears = HasCutOffDate && treatmentDate >= ServiceCutOffDate.Value;
                }
            });
        }

        /// <summary>
        /// Gets a value indicating whether none of the given treatments falls into arrears.
        /// </summary>
        private bool HasNoEntriesInArrears(IEnumerable<T3> treatments)
        {
            // True for an empty sequence. A null sequence throws from Any, so callers pass the
            // live list.
            return !treatments.Any(IsEntryInArrears);
        }

        private void RemoveItem(T3 item)
        {
            if (item is null)
            {
                return;
            }

            // Items that are not in the list are ignored, so a stale command parameter cannot
            // raise a Remove notification or change the arrears state.
            if (!TreatmentList.Contains(item))
            {
                return;
            }

            // The arrears state is computed on the list without the item, before removing it. This
            // way the banner reflects the remaining items when the Remove handler runs and
            // re-checks the same condition.
            ShowArrearsMessage = !HasNoEntriesInArrears(TreatmentList.Except(new[] {item}));
            TreatmentList.Remove(item);
        }

        /// <summary>
        /// Proceeds to the next step of the flow asynchronously.
        /// </summary>
        /// <param name="request">Navigation request.</param>
        /// <returns>Task to await completion.</returns>
        private async Task ProceedToNextStepAsync(NavigationStep request)
        {
            Action<bool> navigationComplete = request.ProceedToNext;
            bool hasBackStack = request.HasBackStack;

            // Subscribers are told about the request before any validation, even when the checks
            // below then refuse it.
            ProceedRequested?.Invoke();

            if (!TreatmentList.Any())
            {
                dialogService.Value.ShowSnackBar(AppResources.ClaimScreenTreatmentListEmptyError, SnackBarStyle.Default, null, null, false);
                navigationComplete?.Invoke(false);
                return;
            }

            // The arrears check applies only when the membership itself is in arrears. Items dated
            // on or after the cut-off then block progress unless a refresh through
            // ValidateTreatmentsAsync clears them.
            if (_membershipService.Value.IsInArrears == true)
            {
                bool canProceed = HasNoEntriesInArrears(TreatmentList);
                if (!canProceed)
                {
                    canProceed = await ValidateTreatmentsAsync();
                }

                if (!canProceed)
                {
                    // Navigation is refused before any follow-up dialog. A user without payment
                    // access is offered a message option, and accepting it leads to the payment
                    // pages. Users with payment access get no dialog here and see the arrears
                    // banner instead.
                    navigationComplete?.Invoke(false);

                    if (!CanAccessPayments)
                    {
                        if (await dialogService.Value.ShowMessage(
                            AppResources.OshcOverduePaymentAlertBody,
                            AppResources.OshcOverduePaymentAlertMessage,
                            AppResources.MessageUsLabel,
                            AppResources.CancelButton,
                            null).ConfigureAwait(true))
                        {
                            await ShouldMakePaymentWithBackstackAsync(hasBackStack).ConfigureAwait(true);
                            LogValidationEvent(StringTable.Text112, null);
                        }
                    }

                    return;
                }
            }

            // The duplicate check runs only after arrears have passed. A true result means the
            // user chose to go back.
            if (await HasNearDuplicateTreatmentItemsAsync())
            {
                navigationComplete?.Invoke(false);
                return;
            }

            int treatmentCount = TreatmentList.Count;
            // The "more items?" prompt appears only while the limit has not been reached. At the
            // limit, for example 20 of 20, the user proceeds without it.
            if (treatmentCount < await GetMaxNumberOfTreatmentsAsync())
            {
                // goBack is true when the user picks the cancel-style button, which makes the
                // confirm result false. The button the user picked is logged either way.
                bool goBack = !await dialogService.Value.ShowConfirmDialogAsync(AppResources.AreThereMoreItemsMessageBody, AppResources.AreThereMoreItemsMessageTitle, AppResources.AreThereMoreItemsMessagePositiveButtonText, AppResources.AreThereMoreItemsMessageCancelButtonText, false).ConfigureAwait(true);

                LogValidationEvent(StringTable.Text124, new List<KeyValuePair<string, string>>
                {
                    new (StringTable.Text019, goBack ? AppResources.AreThereMoreItemsMessageCancelButtonText : AppResources.AreThereMoreItemsMessagePositiveButtonText),
                });

                if (goBack)
                {
                    navigationComplete?.Invoke(false);
                    return;
                }
            }

            navigationComplete?.Invoke(true);
        }

        private async Task ShouldMakePaymentWithBackstackAsync(bool backStack)
        {
            // Payment navigation is gated on the messaging feature. When it is off, a technical
            // issues dialog is shown, nothing is navigated, and nothing is logged.
            if (!await _messagingService.Value.IsFeatureOnAsync().ConfigureAwait(true))
            {
                await dialogService.Value.ShowTechnicalIssuesDialogAsync(null).ConfigureAwait(true);
                return;
            }

            if (backStack)
            {
                // With a back stack, the payment check page is pushed with the payment details
                // section key. Without one, the stack is dismissed to root first and the page is
                // opened fresh.
                await _navigationService.Value.NavigateToWithBackstackAsync(ClaimsPageKeys.CheckAddDirectDebitWithBackstackPage, new[] {ClaimsPageKeys.ClaimPaymentDetailsSectionKey}, null, null).ConfigureAwait(true);
            }
            else
            {
                await _navigationService.Value.DismissToRootAsync().ConfigureAwait(true);

                // Wait for the dismiss to finish
                await Task.Delay(2000).ConfigureAwait(true);

                // NavigateTo is not awaited. The fixed two-second delay above is what separates it
                // from the dismissal.
                _navigationService.Value.NavigateTo(ClaimsPageKeys.CheckAddDirectDebitWithBackstackPage);
            }

            LogValidationEvent(StringTable.Text111, null);
        }

        /// <summary>
        /// Same branching as ShouldMakePaymentWithBackstackAsync, but it targets the add direct
        /// debit page, has no delay and logs nothing.
        /// </summary>
        private async Task ShowDirectDebitPromptAsync(bool backStack)
        {
            if (backStack)
            {
                await _navigationService.Value.NavigateToWithBackstackAsync(ClaimsPageKeys.AddDirectDebitPage, new[] {ClaimsPageKeys.AddDirectDebitSectionKey}, null, null).ConfigureAwait(true);
            }
            else
            {
                await _navigationService.Value.DismissToRootAsync().ConfigureAwait(true);

                _navigationService.Value.NavigateTo(ClaimsPageKeys.AddDirectDebitPage);
            }
        }

        private async Task ShowOverdueAlertAsync(bool hasBackStack)
        {
            // The direct debit page opens only when the user accepts the proceed button.
            if (await dialogService.Value.ShowMessage(AppResources.ClaimSaveArrearsNavigationMessage, AppResources.ClaimSaveArrearsNavigationTitle, AppResources.YesProceed, AppResources.No, null).ConfigureAwait(true))
            {
                await ShowDirectDebitPromptAsync(hasBackStack).ConfigureAwait(true);
            }
        }

        private async Task ShowArrearsPreventionPopup(bool hasBackStack)
        {
            // Users without payment access get nothing here, and no event is logged.
            if (!CanAccessPayments)
            {
                return;
            }

            UpdateTreatmentsList();

            // A missing direct debit setup and a direct debit date in the future both lead to the
            // same overdue alert and direct debit prompt. Only otherwise is the payment path
            // offered, and it requires the user to accept two dialogs in sequence.
            if (!await _paymentService.Value.CheckUserDirectDebitDetailsAsync().ConfigureAwait(true))
            {
                await ShowOverdueAlertAsync(hasBackStack).ConfigureAwait(true);
            }
            else if (await _paymentService.Value.CheckUserDirectDebitDateIsInFutureAsync(false).ConfigureAwait(true))
            {
                await ShowOverdueAlertAsync(hasBackStack).ConfigureAwait(true);
            }
            else
            {
                LogValidationEvent(StringTable.Text113, null);

                if (await dialogService.Value.ShowMessage(AppResources.OverduePaymentAlertBody, AppResources.OverduePaymentAlertMessage, AppResources.MessageUsLabel, AppResources.CancelButton, null).ConfigureAwait(true)
                    && await dialogService.Value.ShowMessage(AppResources.ClaimSaveArrearsNavigationMessage, AppResources.ClaimSaveArrearsNavigationTitle, AppResources.YesProceed, AppResources.No, null).ConfigureAwait(true))
                {
                    LogValidationEvent(StringTable.Text112, null);

                    await ShouldMakePaymentWithBackstackAsync(hasBackStack).ConfigureAwait(true);
                }
            }

            // Logged once per prompt whichever branch ran, including when the user declined.
            _analyticsService.Value.LogEvent(StringTable.Text109, null);
        }

        private async Task LoadArrearsBannerAsync()
        {
            // The banner is filled only for users with payment access. For others the banner
            // properties keep their earlier values.
            if (!_membershipService.Value.Permissions.HasFlag(SecurityPermissions.AccessPayment))
            {
                return;
            }

            AccountBalance treatmentOutstanding = null;
            try
            {
                // A cancellation is swallowed without logging. A failure is logged and also
                // reported to analytics. Either way the arrears details stay null, and the default
                // banner is shown.
                treatmentOutstanding = await _paymentService.Value.GetArrearsDetailsAsync(null);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                await exceptionLogger.Value.LogHandledExceptionAsync(ex);
                OnDatesRequestCompleted(ex.Message);
            }

            if (treatmentOutstanding == null)
            {
                ShowDefaultArrearsBanner();
                return;
            }

            PaymentDetails3 outstandingPaymentDetails = null;
            try
            {
                outstandingPaymentDetails = await _paymentService.Value.GetCurrentPaymentDetailsAsync();
            }
            catch (Exception ex)
            {
                await exceptionLogger.Value.LogHandledExceptionAsync(ex);
                OnDatesRequestCompleted(ex.Message);
            }

            // Both the arrears details and the current payment details are needed for the detailed
            // banner. A failure or null in either call falls back to the default text.
            if (outstandingPaymentDetails == null)
            {
                ShowDefaultArrearsBanner();
                return;
            }

            var earliestDate = outstandingPaymentDetails.DatePaidTo;
            // The message is filled with the outstanding amount as dollar text and the paid-to
            // date in ISO format. An unknown paid-to date becomes an empty string in the message.
            BannerMessageBody = string.Format(
                AppResources.ArrearsCoveredMessage,
                DecimalExtensions.ToClaimUnitText(treatmentOutstanding.OutstandingAmountToday, UnitType.Dollar),
                earliestDate.HasValue ? _dateFormatter.Value.FormatDate(earliestDate.Value.Date, DateFormat2.Iso) : string.Empty);
            BannerActionButtonTitle = AppResources.ArrearsCoveredPayNowLabel;
            BannerMessageTitle = AppResources.OutstandingBalanceLabel;
        }

        private void ShowDefaultArrearsBanner()
        {
            BannerMessageTitle = AppResources.ClaimArrearsTitle;
            BannerActionButtonTitle = AppResources.ClaimArrearsMakePayment;
            BannerMessageBody = AppResources.HomeScreenArrearsMessage;
        }

        private void OnDatesRequestCompleted(string exceptionMessage)
        {
            // Empty messages are not reported, so only failures that carry text produce an
            // analytics event.
            if (string.IsNullOrEmpty(exceptionMessage))
            {
                return;
            }

            _analyticsService.Value.LogEvent(StringTable.Text110, new List<KeyValuePair<string, string>>
            {
                new (StringTable.Text014, exceptionMessage),
            });
        }

        /// <summary>
        /// RelayCommand can only call a synchronous action, so each of these wrappers starts the
        /// awaited method and returns at its first await.
        /// </summary>
        private async void OnAddItem(Action<bool> addItemComplete)
        {
            await AddItemAsync(addItemComplete);
        }

        private async void OnContextMenuActionSelected(TreatmentSelection selection)
        {
            await HandleContextMenuAction(selection);
        }

        private async void OnProceedToNextStep(NavigationStep request)
        {
            await ProceedToNextStepAsync(request);
        }

        private async void OnMakePayment(bool hasBackStack)
        {
            await ShowArrearsPreventionPopup(hasBackStack);
        }

        private async void OnInvalidMedicareAlert(bool isCostValid)
        {
            await ShowInvalidMedicareAlertAsync(isCostValid);
        }

        private bool IsEntryInArrears(T3 treatmentItem)
        {
            // Inclusive comparison: with a cut-off on day 10, an item dated day 10 or later is in
            // arrears and one dated day 9 is not. An undated item becomes DateTime.MinValue and is
            // never in arrears. Without a cut-off date, or for a payroll-deduction membership, the
            // result is always false.
            DateTime treatmentDate = treatmentItem.DateOfTreatment.GetValueOrDefault();
            if (ServiceCutOffDate.HasValue && HasCutOffDate)
            {
                return treatmentDate >= ServiceCutOffDate.Value;
            }

            return false;
        }
    }
}
