/*
 * Runs the shared Android screen for a claim's treatment list. It binds the list, total cost,
 * empty state and an arrears banner to the view model, and slides an add/edit overlay up over the
 * list. OnCreateView finds the views and wires the overlay buttons, and OnActivityCreated builds
 * the RecyclerView adapter, the member spinner and the payment command. OnResume subscribes
 * handlers that OnPause removes, and ReleaseAndroidReferences detaches and disposes the Java views
 * the fragment holds. ToggleOverlay owns the isShowingOverlay and isEditingTreatment state, and
 * subclasses supply the screen layout and the row binding.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Android.Animation;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Views.Accessibility;
using Android.Views.InputMethods;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.CoordinatorLayout.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Autofac;
using Google.Android.Material.TextField;
using Java.Lang;

namespace App.Claims
{
    /// <summary>
    /// Base fragment for the add/edit treatment screens. TViewModel supplies the treatment list,
    /// totals, arrears flags and commands. Its AddEditTreatmentDetailsViewModel, of type
    /// TAddEditDetailsViewModel, holds the date, cost, member and Medicare values edited in the
    /// overlay. TTreatment is the row item; it needs a parameterless constructor to satisfy the
    /// constraint.
    /// </summary>
    public abstract class AddEditTreatmentFragmentBase<TViewModel, TAddEditDetailsViewModel, TTreatment>
        : ViewModelFragment3<TViewModel>, IToolbarTitleProvider, IOverlayController
        where TViewModel : TreatmentsViewModel<TViewModel, TAddEditDetailsViewModel, TTreatment>
        where TAddEditDetailsViewModel : AddEditTreatmentViewModel2<TTreatment>
        where TTreatment : TreatmentItem3, new()
    {
        private const string ArrearsKey = "claim.arrears";
        private const string CurrencyPrefix = "$ ";
        /// <summary>
        /// Holds only the arrears banner bindings created in OnArrearsStubInflated. OnResume forces
        /// each one to push its source value to its target again, and DetachBannerBindings detaches
        /// and empties the list.
        /// </summary>
        private readonly List<BindingBridge> bindings = new List<BindingBridge>();
        /// <summary>
        /// The culture read from a resource string in both constructors. It supplies the currency
        /// symbol and is used to format cost, Medicare and total values, and to strip the symbol
        /// from typed text.
        /// </summary>
        private readonly CultureInfo currencyCulture;
        /// <summary>
        /// Lazy, so the container resolve runs on the first date format or parse rather than when
        /// the fragment is constructed.
        /// </summary>
        private readonly Lazy<IDateFormatter> dateFormatter;
        private readonly int treatmentItemLayoutId;
        /// <summary>
        /// Screen height in pixels, written by MoveOverlayOffscreen. It is the Y translation the
        /// overlay animates back to when ToggleOverlay hides it.
        /// </summary>
        private int overlayHiddenOffset;

        private View paymentAccessView;
        private View arrearsBanner;
        private TextView bannerTitleText;
        private TextView bannerBodyText;
        private ImageView bannerCloseImage;
        private ViewStub arrearsStub;
        private Button bannerActionButton;

        private LayoutTransitionListener layoutTransitionListener;
        private Button updateButton;
        private Button cancelButton;
        private Button addButton;
        private Spinner memberSpinner;
        private View buttonSpacer;
        private TextInputEditText dateEditText;
        private TextInputLayout dateInputLayout;
        private TextInputLayout costInputLayout;
        private TextInputEditText costEditText;
        private TextInputLayout medicareInputLayout;
        private TextInputEditText medicareEditText;
        private ForegroundColorSpan currencySpan;
        private CoordinatorLayout overlayContainer;
        private MembersSpinnerAdapter<CoveredPerson> membersAdapter;
        private Button addTreatmentButton;
        private Button scanButton;

        private View swipeItemWrapper;
        private ViewStub scannerButtonStub;
        private View emptyStateView;
        private ColorfulDividerDecoration dividerDecoration;
        private RecyclerView treatmentRecyclerView;
        private View emptyMessageView;
        private TextView totalCostText;
        private View contentView;
        private LinearLayout titleBarLayout;
        private ViewGroup addEditLayout;

        /// <summary>
        /// The row and divider colours are read in SetupTreatmentList, so they are only set when
        /// Activity was non-null at that point.
        /// </summary>
        private Android.Graphics.Color validDividerColor;
        private Android.Graphics.Color defaultDividerColor;
        private Android.Graphics.Color rowBackgroundColor;
        private Android.Graphics.Color arrearsRowBackgroundColor;

        /// <summary>
        /// True while the overlay edits an existing treatment. CloseOverlay uses it to choose
        /// between running the cancel-update command and simply hiding.
        /// </summary>
        private bool isEditingTreatment;
        private bool isShowingOverlay;
        /// <summary>
        /// Re-entrancy guard shared by the cost and Medicare text handlers. Assigning TextFormatted
        /// inside AfterTextChanged raises the event again, and this flag makes that nested call
        /// return at once.
        /// </summary>
        private bool isFormattingText;
        /// <summary>
        /// Set once SetupBannerTransition has installed the layout transition, so later banner
        /// layouts do not build a second one.
        /// </summary>
        private bool isTransitionConfigured;

        private string toolbarTitle;
        private string currencySymbol;
        private BindableAdapter<TTreatment, ItemViewHolder> treatmentAdapter;

        /// <summary>
        /// Both constructors set the same three fields. The default row layout stored here is what
        /// TreatmentItemLayoutId returns unless a subclass overrides it.
        /// </summary>
        protected AddEditTreatmentFragmentBase()
        {
            this.currencyCulture = CultureInfo.GetCultureInfo(ResourceStrings.GetString(28112));
            this.dateFormatter = new Lazy<IDateFormatter>(() => ContainerSetup.Container.Resolve<IDateFormatter>());
            this.treatmentItemLayoutId = 2131558548;
        }

        /// <summary>
        /// The JNI-handle constructor used when a managed peer is created for an existing Java
        /// object. It repeats the field setup because the other constructor does not run in that
        /// case.
        /// </summary>
        protected AddEditTreatmentFragmentBase(nint javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            this.currencyCulture = CultureInfo.GetCultureInfo(ResourceStrings.GetString(28571));
            this.dateFormatter = new Lazy<IDateFormatter>(() => ContainerSetup.Container.Resolve<IDateFormatter>());
            this.treatmentItemLayoutId = 2131558548;
        }

        /// <summary>
        /// CreateTreatmentViewHolder inflates this layout for every row, so a subclass that
        /// overrides it changes all rows at once.
        /// </summary>
        protected virtual int TreatmentItemLayoutId => this.treatmentItemLayoutId;

        protected abstract int LayoutId { get; }

        /// <summary>
        /// The title the activity shows. The setter returns early on an unchanged value, so only a
        /// real change triggers UpdateToolbar.
        /// </summary>
        public string ToolbarTitle
        {
            get => toolbarTitle;
            set
            {
                if (toolbarTitle == value)
                {
                    return;
                }

                toolbarTitle = value;
                UpdateToolbar();
            }
        }

        #region LifeCycle events
        /// <summary>
        /// Inflates LayoutId without attaching it to the container, as fragments require. It then
        /// caches the views the rest of the class reads and prepares the arrears stub and the
        /// overlay. The overlay starts in its hidden state.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var b = inflater.Inflate(LayoutId, container, false);

            treatmentRecyclerView = b.FindViewById<RecyclerView>(2131362298);
            addTreatmentButton = b.FindViewById<Button>(2131362229);
            totalCostText = b.FindViewById<TextView>(2131362296);
            contentView = b.FindViewById<View>(Android.Resource.Id.Content);
            emptyStateView = b.FindViewById<View>(2131362511);
            swipeItemWrapper = b.FindViewById<View>(2131361800);
            addEditLayout = b.FindViewById<ViewGroup>(2131363644);
            paymentAccessView = b.FindViewById<View>(2131363708);
            emptyMessageView = b.FindViewById<View>(2131362618);
            // Cached here so CreateCurrencyText has a symbol even before OnActivityCreated sets it
            // again.
            currencySymbol = currencyCulture.NumberFormat.CurrencySymbol;
            overlayContainer = b.FindViewById<CoordinatorLayout>(2131361940);
            scannerButtonStub = b.FindViewById<ViewStub>(2131363176);
            arrearsStub = b.FindViewById<ViewStub>(2131362021);

            // The stub can be missing from a subclass layout. When present, its layout and inflate
            // handler are set before anything inflates it, so OnArrearsStubInflated sees the
            // banner.
            if (arrearsStub != null)
            {
                arrearsStub.LayoutResource = 2131558838;
                arrearsStub.InflateEvent += OnArrearsStubInflated;
            }

            // The overlay fields must be found before ToggleOverlay and MoveOverlayOffscreen use
            // overlayContainer.
            SetupAddEditTreatmentLayout(overlayContainer);

            // Runs the hide path: both overlay flags are cleared, the hidden title is set, and the
            // overlay slides to the offscreen offset before OnOverlayHidden runs.
            ToggleOverlay(false);

            return b;
        }

        /// <summary>
        /// Called when the hosting activity has been created.
        /// </summary>
        /// <param name="savedInstanceState">Bundle.</param>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            // The steps below depend on the Activity. The title bar and currency span must exist
            // before the overlay is hidden or currency text is built, and SetupTreatmentList must
            // create treatmentAdapter before the adapter binding and RemovePendingItems use it.
            base.OnActivityCreated(savedInstanceState);

            if (Activity != null)
            {
                titleBarLayout = Activity.FindViewById<LinearLayout>(2131362108);
                currencySpan = new ForegroundColorSpan(new Android.Graphics.Color(ContextCompat.GetColor(Activity, 2131099741)));
                currencySymbol = currencyCulture.NumberFormat.CurrencySymbol;
            }

            SetupTreatmentList();

            // bannerActionButton is only set once the arrears stub has inflated, so this binding
            // runs only when the banner already exists at this point.
            var showPaymentsButton = bannerActionButton;
            if (showPaymentsButton != null)
            {
                BindingFactory2.BindCommand(showPaymentsButton, ResourceStrings.GetString(28590), ViewModel.MakePaymentCommand, true);
            }

            // Repeated here because the screen size comes from the Activity, which is attached by
            // now.
            MoveOverlayOffscreen();

            ViewModel.LoadSavedItems();

            // The spinner adapter reads the details view model's MembersList and builds its closed
            // and drop-down rows with GetMemberView and GetMemberDropDownView.
            this.membersAdapter = BindingFactory.CreateSpinnerAdapter<CoveredPerson>(this.ViewModel.AddEditTreatmentDetailsViewModel.MembersList,
                this.GetMemberView, this.GetMemberDropDownView);

            this.memberSpinner.Adapter = this.membersAdapter;
            // Chooses between the add/edit layout and the scanner button for the list as loaded.
            this.UpdateListVisibility();

            // On a fresh start there is no saved state, and the view model keeps its own arrears
            // flag.
            if (savedInstanceState == null)
                return;

            // restore arrears message visibility state
            this.ViewModel.SetShowArrearsMessage(savedInstanceState.GetBoolean(ResourceStrings.GetString(28592)));
        }

        /// <summary>
        /// Synchronously save the fragment instance state.
        /// </summary>
        /// <param name="outState">Bundle.</param>
        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // Stores the arrears banner flag so OnActivityCreated can pass it back to the view
            // model after recreation.
            outState.PutBoolean(ResourceStrings.GetString(28658), this.ViewModel.ShowArrearsMessage);
        }

        /// <summary>
        /// Hooks into the lifecycle event, called when the Activity is resuming.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();

            // Banner bindings may have missed source changes while paused, so each target is
            // refreshed from the current view model values.
            foreach (var bindingHandle in bindings)
            {
                bindingHandle.ForceUpdateValueFromSourceToTarget();
            }

            // Sets the view model's empty-cost flag once for the current text, then keeps it
            // current on every change. OnPause removes this handler.
            if (costInputLayout != null)
            {
                this.UpdateCostFieldIsEmpty(costEditText, EventArgs.Empty);
                costEditText.TextChanged += this.UpdateCostFieldIsEmpty;
            }

            SubscribeEvents();
        }

        /// <summary>
        /// Called when the Fragment is no longer resumed.
        /// </summary>
        public override void OnPause()
        {
            // Handlers are removed before base.OnPause so none fire on a paused fragment. This
            // mirrors the subscriptions made in OnResume.
            UnsubscribeEvents();

            costEditText.TextChanged -= UpdateCostFieldIsEmpty;

            base.OnPause();
        }
        #endregion

        public override void OnNextPressed()
        {
            // Navigation is handed to the view model. It calls OnProceedToNext with its verdict,
            // and only a true verdict reaches base.OnNextPressed.
            this.ViewModel.ProceedToNextStepCommand.Execute(new BackStackState { HasBackStack = true, ProceedToNext = this.OnProceedToNext });
        }

        /// <summary>
        /// Hides the add/edit treatment overlay.
        /// </summary>
        public virtual void HideOverlay()
        {
            // Goes through CloseOverlay, so an edit in progress runs the cancel-update command
            // rather than just sliding the overlay away.
            CloseOverlay();
        }

        public bool IsShowingOverlay()
        {
            return this.isShowingOverlay;
        }

        /// <summary>
        /// Called when the ViewModel has validated a field.
        /// </summary>
        /// <param name="fieldPath">The field path.</param>
        /// <param name="errorMessage">The error message.</param>
        /// <param name="focusOnError">The value indicating whether to focus on the field if it is invalid.</param>
        /// <param name="isValid">The value indicating whether the field is valid.</param>
        protected override void OnFieldValidated(string fieldPath, string errorMessage, bool focusOnError, ref bool isValid)
        {
            // Each known field path maps to one input. A valid result clears that input's error,
            // and an invalid one shows the message. The input takes focus only when the result is
            // invalid and focusOnError is set. A path that matches none of the three strings is
            // ignored, and isValid is passed on unchanged.
            if (fieldPath == ResourceStrings.GetString(26646))
            {
                this.dateInputLayout.Error = isValid ? null : errorMessage;
                UpdateFieldValidationState(isValid, focusOnError, this.dateEditText);

                if (!isValid && focusOnError)
                {
                    this.dateEditText.RequestFocus();
                }

                return;
            }

            if (fieldPath == ResourceStrings.GetString(26744))
            {
                this.costInputLayout.Error = isValid ? null : errorMessage;
                UpdateFieldValidationState(isValid, focusOnError, this.costEditText);

                if (!isValid && focusOnError)
                {
                    this.costEditText.RequestFocus();
                }

                return;
            }

            if (fieldPath == ResourceStrings.GetString(26762))
            {
                this.medicareInputLayout.Error = isValid ? null : errorMessage;
                UpdateFieldValidationState(isValid, focusOnError, this.medicareEditText);

                if (!isValid && focusOnError)
                {
                    this.medicareEditText.RequestFocus();
                }
            }
        }

        #region EVENTOS

        /// <summary>
        /// Setups the add/edit treatment layout.
        /// </summary>
        /// <param name="overlay">View containing the layout.</param>
        protected virtual void SetupAddEditTreatmentLayout(View overlay)
        {
            // These fields are looked up inside the overlay view passed in, not the fragment root,
            // so an override must find them in its own overlay layout.
            this.memberSpinner = overlay.FindViewById<Spinner>(2131361953);
            this.dateEditText = overlay.FindViewById<TextInputEditText>(2131361949);
            this.costEditText = overlay.FindViewById<TextInputEditText>(2131361947);
            this.dateInputLayout = overlay.FindViewById<TextInputLayout>(2131361950);
            this.costInputLayout = overlay.FindViewById<TextInputLayout>(2131361948);
            this.medicareEditText = overlay.FindViewById<TextInputEditText>(2131363069);
            this.medicareInputLayout = overlay.FindViewById<TextInputLayout>(2131363070);

            this.addButton = overlay.FindViewById<Button>(2131361945);
            this.buttonSpacer = overlay.FindViewById<View>(2131362479);
            this.updateButton = overlay.FindViewById<Button>(2131362483);
            this.cancelButton = overlay.FindViewById<Button>(2131362482);

            // Each button runs its command with OnOverlayActionCompleted as the parameter. This
            // lets the command hide the keyboard and close the overlay once it has finished.
            BindingFactory2.BindCommandWithParameter<Action>(this.addButton, this.ViewModel.AddEditTreatmentDetailsViewModel.AddItemCommand, this.OnOverlayActionCompleted);
            BindingFactory2.BindCommandWithParameter<Action>(this.updateButton, this.ViewModel.AddEditTreatmentDetailsViewModel.UpdateItemCommand, this.OnOverlayActionCompleted);
            BindingFactory2.BindCommandWithParameter<Action>(this.cancelButton, this.ViewModel.AddEditTreatmentDetailsViewModel.CancelUpdateCommand, this.OnOverlayActionCompleted);

            MoveOverlayOffscreen();
        }

        #endregion

        #region METODOS LOCALES

        /// <summary>
        /// Lets subclasses move focus to the cost input.
        /// </summary>
        protected void FocusCostField()
        {
            this.costEditText.RequestFocus();
        }

        /// <summary>
        /// A row-binding helper for subclasses' BindTreatmentItem. Each view argument is optional,
        /// and a null one is skipped. Arrears rows get their own background colour.
        /// </summary>
        protected void BindRow(View rowView, TextView displayTextView, TextView memberTextView, TextView costTextView, ImageButton deleteButton, View dateWarningView, TTreatment treatment, TextView medicareTextView = null)
        {
            if (rowView != null)
            {
                rowView.SetBackgroundColor(treatment.InArrears ? this.arrearsRowBackgroundColor : this.rowBackgroundColor);
            }

            if (displayTextView != null)
            {
                displayTextView.Text = treatment.DisplayText;
            }

            if (memberTextView != null)
            {
                // A null or empty member name becomes an empty string. A missing treatment date
                // also becomes an empty string. Both fill the resource format string, so a member
                // with no date still renders with an empty date part.
                var d = treatment.Member.DisplayName;

                if (string.IsNullOrEmpty(d))
                {
                    d = string.Empty;
                }

                string treatmentDate;
                if (!treatment.DateOfTreatment.HasValue)
                {
                    treatmentDate = string.Empty;
                }
                else
                {
                    var currentCulture = this.dateFormatter.Value;
                    treatmentDate = currentCulture.FormatDate(treatment.DateOfTreatment.Value, DateFormat2.Default);
                }

                memberTextView.Text = string.Format(this.GetString(2131951964), d, treatmentDate);
            }

            if (medicareTextView != null)
            {
                // A label and a separator are followed by the benefit as currency. With no benefit
                // the conditional yields null, and concatenation appends nothing, leaving only the
                // label and separator.
                medicareTextView.Text = this.GetString(2131951885) + ResourceStrings.GetString(26787) + (treatment.MedicareBenefit.HasValue ? CurrencyExtensions.ToCurrencyWithCents(treatment.MedicareBenefit.GetValueOrDefault()) : null);
            }

            if (costTextView != null)
            {
                costTextView.Text = CurrencyExtensions.ToCurrencyWithCents(treatment.Cost);
            }

            if (deleteButton != null)
            {
                // The tag carries the treatment to OnDeleteButtonClick. OnTreatmentViewRecycled
                // clears it when the row is recycled.
                deleteButton.Tag = new TreatmentTag(treatment);
            }

            if (dateWarningView != null)
            {
                // The warning appears only for treatments whose date is not valid.
                dateWarningView.Visibility = treatment.IsDateValid ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        /// <summary>
        /// Attaches bindings to the fragment.
        /// </summary>
        protected override void AttachBindings()
        {
            // Binds the overlay inputs, totals, spinner, empty state, arrears flag and adapter
            // source to the view model. Two-way bindings use a converter and a back converter to
            // move between model values and the text in the inputs.
            base.AttachBindings();

            this.RegisterBinding(BindingFactory2.CreateBinding<DateTime?, string>(
                this,
                () => this.ViewModel.AddEditTreatmentDetailsViewModel.TreatmentDate,
                () => this.dateEditText.Text,
                BindingMode.TwoWay,
                null,
                null)
                .WithConverter(this.FormatTreatmentDate)
                .WithBackConverter(this.ParseTreatmentDate));

            // In the back converter, a null text sequence becomes an empty string before
            // ParseCurrencyDecimal. The text passed in still holds the currency prefix that
            // CreateCurrencyText added.
            this.RegisterBinding(BindingFactory2.CreateBinding<decimal, ICharSequence>(
                    this,
                    () => this.ViewModel.AddEditTreatmentDetailsViewModel.TreatmentCost,
                    () => this.costEditText.TextFormatted, BindingMode.TwoWay, decimal.Zero, decimal.Zero)
                .WithConverter(this.FormatCost)
                .WithBackConverter(s =>
                {
                    var s1 = s == null ? "" : s.ToString();
                    s1 = string.IsNullOrEmpty(s1) ? string.Empty : s1;
                    return TextParsingExtensions.ParseCurrencyDecimal(s1);
                }));

            // The Medicare input is shown or hidden from IsDomesticMedical through this one-way
            // converter.
            var isDomesticBindHandle = BindingFactory2.CreateBinding<bool, ViewStates>(
                    this,
                    () => this.ViewModel.AddEditTreatmentDetailsViewModel.IsDomesticMedical,
                    () => this.medicareEditText.Visibility, BindingMode.OneWay, false, false)
                .WithConverter(x =>
                {
                    return x ? ViewStates.Visible : ViewStates.Gone;
                });
            this.RegisterBinding(isDomesticBindHandle);

            // Whether the Medicare value is bound is decided once, from the IsDomesticMedical
            // value at the moment bindings attach.
            if (this.ViewModel.AddEditTreatmentDetailsViewModel.IsDomesticMedical)
            {
                this.RegisterBinding(BindingFactory2.CreateBinding<decimal?, ICharSequence>(
                        this,
                        () => this.ViewModel.AddEditTreatmentDetailsViewModel.TreatmentMedicareBenefit,
                        () => this.medicareEditText.TextFormatted, BindingMode.TwoWay, null, null)
                    .WithConverter(this.FormatMedicareBenefit)
                    .WithBackConverter(s =>
                    {
                        var s1 = s == null ? "" : s.ToString();
                        s1 = string.IsNullOrEmpty(s1) ? string.Empty : s1;
                        return (decimal?)TextParsingExtensions.ParseCurrencyDecimal(s1);
                    }));
            }

            // The total is formatted with a format string from resources, in currencyCulture.
            this.RegisterBinding(BindingFactory2.CreateBinding<decimal, string>(
                this,
                () => this.ViewModel.TotalCost,
                () => this.totalCostText.Text, BindingMode.OneWay, decimal.Zero, decimal.Zero)
                .WithConverter(this.FormatTotalCost));

            // When the view model's member changes, OnTreatmentMemberChanged moves the spinner.
            // The spinner binding below carries the user's choice back. OnTreatmentMemberChanged
            // stops when the positions already match, which keeps the two directions from looping.
            this.RegisterBinding(BindingFactory2.CreateSourceBinding<CoveredPerson>(
                    this,
                    () => this.ViewModel.AddEditTreatmentDetailsViewModel.TreatmentMember,
                    BindingMode.Default, null, null)
                .WhenSourceChanged(this.OnTreatmentMemberChanged));

            // Observes the spinner's item-selected event, named by a resource string, and writes
            // the selection to the view model through OnMemberSelected.
            this.RegisterBinding(BindingFactory2.CreateSourceBinding<int>(
                    this,
                    () => this.memberSpinner.SelectedItemPosition,
                    BindingMode.Default, 0, 0)
                .ObserveEvent<AdapterView.ItemSelectedEventArgs>(ResourceStrings.GetString(26785))
                .WhenSourceChanged(this.OnMemberSelected));

            this.RegisterBinding(BindingFactory2.CreateBinding<decimal, string>(
                this,
                () => this.ViewModel.TotalCost,
                () => this.totalCostText.Text, BindingMode.OneWay, decimal.Zero, decimal.Zero)
                .WithConverter(this.FormatDomesticTotalCost));

            // A count of zero is passed as true to ToVisibilityGoneWhenFalse. The empty-state view
            // and the empty message below follow whether the list has no items.
            this.RegisterBinding(BindingFactory2.CreateBinding<int, ViewStates>(
                    this,
                    () => this.ViewModel.TreatmentList.Count,
                    () => this.emptyStateView.Visibility,
                    BindingMode.OneWay, 0, 0)
                .WithConverter(x =>
                {
                    return ViewStateExtensions.ToVisibilityGoneWhenFalse(x == 0);
                }));

            this.RegisterBinding(BindingFactory2.CreateBinding<int, ViewStates>(
                    this,
                    () => this.ViewModel.TreatmentList.Count,
                    () => this.emptyMessageView.Visibility,
                    BindingMode.OneWay, 0, 0)
                .WithConverter(x =>
                {
                    return ViewStateExtensions.ToVisibilityGoneWhenFalse(x == 0);
                }));

            // Shows or hides the arrears stub whenever ShowArrearsMessage changes. The stub is
            // only shown when CanAccessPayments is also true.
            this.RegisterBinding(BindingFactory2.CreateSourceBinding<bool>(
                this,
                () => this.ViewModel.ShowArrearsMessage,
                BindingMode.Default, false, false)
                .WhenSourceChanged(this.UpdateArrearsStubVisibility));

            // Keeps the adapter's DataSource pointed at the view model's current TreatmentList.
            this.RegisterBinding(BindingFactory2.CreateBinding<ObservableCollection<TTreatment>, IList<TTreatment>>(
                    this,
                    () => this.ViewModel.TreatmentList,
                    () => this.treatmentAdapter.DataSource,
                    BindingMode.OneWay, null, null));
        }

        /// <summary>
        /// Releases the android references.
        /// </summary>
        protected override void ReleaseAndroidReferences()
        {
            // The inflate handler is removed first so a late inflation cannot fill banner fields
            // that are being released. The banner bindings are detached before the banner views
            // they target are disposed.
            if (this.arrearsStub != null)
            {
                this.arrearsStub.InflateEvent -= this.OnArrearsStubInflated;
            }

            this.DetachBannerBindings();

            // Adapters are emptied and unhooked from their views before disposal, so the views
            // stop reaching into disposed objects.
            if (this.membersAdapter != null)
            {
                this.membersAdapter.Items = null;
                this.membersAdapter.Dispose();
                this.membersAdapter = null;
            }

            if (this.memberSpinner != null)
            {
                this.memberSpinner.Adapter = null;
                this.memberSpinner.Dispose();
                this.memberSpinner = null;
            }

            if (this.treatmentRecyclerView != null)
            {
                // The decoration is removed from the RecyclerView before both are disposed.
                this.treatmentRecyclerView?.RemoveItemDecoration(this.dividerDecoration);
                this.treatmentRecyclerView?.Dispose();
                this.treatmentRecyclerView = null;
            }

            this.dividerDecoration?.Dispose();
            this.dividerDecoration = null;

            if (this.treatmentAdapter != null)
            {
                this.treatmentAdapter.DataSource = null;
                this.treatmentAdapter.Dispose();
                this.treatmentAdapter = null;
            }

            this.addTreatmentButton?.Dispose();
            this.addTreatmentButton = null;
            this.totalCostText?.Dispose();
            this.totalCostText = null;
            this.contentView?.Dispose();
            this.contentView = null;
            this.emptyStateView?.Dispose();
            this.emptyStateView = null;
            this.swipeItemWrapper?.Dispose();
            this.swipeItemWrapper = null;
            this.currencySpan?.Dispose();
            this.currencySpan = null;
            this.arrearsBanner?.Dispose();
            this.arrearsBanner = null;
            this.arrearsStub?.Dispose();
            this.arrearsStub = null;

            if (this.addEditLayout != null)
            {
                // The transition listener is removed from the layout transition before the layout
                // and listener are disposed, so the transition stops calling the listener.
                if (this.layoutTransitionListener != null)
                {
                    this.addEditLayout.LayoutTransition?.RemoveTransitionListener(this.layoutTransitionListener);
                }

                this.addEditLayout.Dispose();
                this.addEditLayout = null;
            }

            this.layoutTransitionListener?.Dispose();
            this.layoutTransitionListener = null;

            this.paymentAccessView?.Dispose();
            this.paymentAccessView = null;
            this.titleBarLayout?.Dispose();
            this.titleBarLayout = null;
            this.bannerBodyText?.Dispose();
            this.bannerBodyText = null;
            this.bannerCloseImage?.Dispose();
            this.bannerCloseImage = null;
            this.bannerTitleText?.Dispose();
            this.bannerTitleText = null;
            this.bannerActionButton?.Dispose();
            this.bannerActionButton = null;
            this.emptyMessageView?.Dispose();
            this.emptyMessageView = null;
            this.overlayContainer?.Dispose();
            this.overlayContainer = null;
            this.scanButton?.Dispose();
            this.scanButton = null;
            this.scannerButtonStub?.Dispose();
            this.scannerButtonStub = null;
            this.dateInputLayout?.Dispose();
            this.dateInputLayout = null;

            // The date picker is detached before the input is disposed.
            if (this.dateEditText != null)
            {
                DatePickerExtensions.DetachDatePicker(this.dateEditText);
                this.dateEditText.Dispose();
                this.dateEditText = null;
            }

            this.costInputLayout?.Dispose();
            this.costInputLayout = null;
            this.costEditText?.Dispose();
            this.costEditText = null;
            this.addButton?.Dispose();
            this.addButton = null;
            this.updateButton?.Dispose();
            this.updateButton = null;
            this.cancelButton?.Dispose();
            this.cancelButton = null;
            this.buttonSpacer?.Dispose();
            this.buttonSpacer = null;
            this.medicareEditText?.Dispose();
            this.medicareEditText = null;
            this.medicareInputLayout?.Dispose();
            this.medicareInputLayout = null;

            // The base release runs last, after this class has released its own references.
            base.ReleaseAndroidReferences();
        }

        /// <summary>
        /// Clears any errors left from the last time the overlay was open. The Medicare input can
        /// be absent from a subclass layout, hence its null check. Descendants are hidden from
        /// accessibility while the overlay animates in.
        /// </summary>
        protected virtual void BeforeShowingAddEditOverlay()
        {
            // remove any errors that were showing from the last time the fragment was used
            this.costInputLayout.Error = null;
            this.dateInputLayout.Error = null;
            if (this.medicareInputLayout != null)
            {
                this.medicareInputLayout.Error = null;
            }

            this.addEditLayout.ImportantForAccessibility = ImportantForAccessibility.NoHideDescendants;
        }

        /// <summary>
        /// Runs as the end action of the slide-in animation. The focus event on the spinner gives
        /// accessibility services a starting point inside the overlay.
        /// </summary>
        protected virtual void AfterShowingAddEditOverlay()
        {
            this.addEditLayout.ImportantForAccessibility = ImportantForAccessibility.NoHideDescendants;
            this.memberSpinner.SendAccessibilityEvent(EventTypes.ViewFocused);
        }

        /// <summary>
        /// Called by the recycler adapter for every row, with the item at that position.
        /// Implementations can delegate to BindRow.
        /// </summary>
        protected abstract void BindTreatmentItem(ItemViewHolder2 holder, TTreatment treatment, int position);

        /// <summary>
        /// Handles the arrears banner once the stub inflates. It caches the banner views, binds the
        /// payment button, and replaces any earlier banner bindings with a fresh set. It then waits
        /// for one layout pass to build the show and hide animation.
        /// </summary>
        private void OnArrearsStubInflated(object sender, ViewStub.InflateEventArgs e)
        {
            this.arrearsBanner = e.Inflated;

            // With no inflated view there is nothing to bind.
            if (this.arrearsBanner == null)
            {
                return;
            }

            bannerBodyText = arrearsBanner.FindViewById<TextView>(2131361990);
            bannerTitleText = arrearsBanner.FindViewById<TextView>(2131361991);
            bannerActionButton = arrearsBanner.FindViewById<Button>(2131362983);
            bannerCloseImage = arrearsBanner.FindViewById<ImageView>(2131361989);

            if (this.bannerActionButton != null)
            {
                BindingFactory2.BindCommand(
                    this.bannerActionButton,
                    ResourceStrings.GetString(26814),
                    this.ViewModel.MakePaymentCommand,
                    true);
            }

            // Clears bindings from any previous inflation so the list does not build up
            // duplicates.
            DetachBannerBindings();

            // Text bindings are one-way from the view model. CanAccessPayments drives both the
            // action button and the payment access view. ShowArrearsMessage toggles the banner
            // through UpdateArrearsBannerVisibility.
            this.bindings.AddRange(new BindingBridge[]
            {
                BindingFactory.CreateBinding<string, string>(
                    this,
                    () => this.ViewModel.BannerMessageBody,
                    () => this.bannerBodyText.Text, BindingMode.OneWay, null, null),
                BindingFactory.CreateBinding<string, string>(
                    this,
                    () => this.ViewModel.BannerMessageTitle,
                    () => this.bannerTitleText.Text, BindingMode.OneWay, null, null),
                BindingFactory.CreateBinding<string, string>(
                    this,
                    () => this.ViewModel.BannerActionButtonTitle,
                    () => this.bannerActionButton.Text, BindingMode.OneWay, null, null),
                BindingFactory.CreateBinding<bool, ViewStates>(
                    this,
                    () => this.ViewModel.CanAccessPayments,
                    () => this.bannerActionButton.Visibility,
                    BindingMode.Default, false, false)
                .WithConverter(x =>
                {
                    return ViewStateExtensions.ToVisibilityGoneWhenFalse(x);
                }),
                BindingFactory.CreateBinding<bool, ViewStates>(
                    this,
                    () => this.ViewModel.CanAccessPayments,
                    () => this.paymentAccessView.Visibility,
                    BindingMode.Default, false, false)
                .WithConverter(x =>
                {
                    return ViewStateExtensions.ToVisibilityGoneWhenFalse(x);
                }),
                BindingFactory.CreateSourceBinding<bool>(
                    this,
                    () => this.ViewModel.ShowArrearsMessage,
                    BindingMode.Default, false, false)
                .WhenSourceChanged(this.UpdateArrearsBannerVisibility),
            });

            // The banner has no measured size yet. OnBannerGlobalLayout waits for the first layout
            // pass and then builds the transition from real dimensions.
            if (this.arrearsBanner?.ViewTreeObserver != null)
            {
                this.arrearsBanner.ViewTreeObserver.GlobalLayout += this.OnBannerGlobalLayout;
            }
        }

        /// <summary>
        /// Detaches all existing bindings in the collection.
        /// </summary>
        private void DetachBannerBindings()
        {
            // Detaches every handle and then empties the list. Calling it on an empty list does
            // nothing.
            foreach (var bindingHandle in this.bindings)
            {
                bindingHandle.Detach();
            }

            this.bindings.Clear();
        }

        private void OnProceedToNext(bool canProceed)
        {
            // A false verdict from the view model leaves the user on this screen.
            if (!canProceed)
            {
                return;
            }

            base.OnNextPressed();
        }

        private void MoveOverlayOffscreen()
        {
            // Sets the overlay's Y to the screen height, so its top edge sits at the bottom of the
            // screen. On a 1920-pixel-tall screen the overlay goes to Y 1920. This needs Activity
            // and overlayContainer to be non-null.
            var size = ActivityExtensions.GetScreenSize(Activity);

            overlayHiddenOffset = size.Y;
            overlayContainer.SetY(overlayHiddenOffset);
        }

        private void SubscribeEvents()
        {
            // Every subscription here has a matching removal in UnsubscribeEvents. Together they
            // keep each handler attached once per resume cycle.
            addTreatmentButton.Click += this.OnAddTreatmentClick;

            ViewModel.TreatmentList.CollectionChanged += OnTreatmentListChanged;
            ViewModel.ArrearsMessageUpdated += this.OnArrearsMessageUpdated;

            // The picker reads the current value through GetTreatmentDate. Today's date, with the
            // time stripped, is passed as one of its arguments.
            DatePickerExtensions.AttachDatePicker(
                this.dateEditText,
                this.GetTreatmentDate,
                false,
                DateTime.Now.Date,
                null);

            // Cost and Medicare text is reformatted after each change so the currency prefix stays
            // in front.
            costEditText.AfterTextChanged += OnCostTextChanged;

            if (medicareEditText != null)
            {
                medicareEditText.AfterTextChanged += OnMedicareTextChanged;
            }

            // A view model without details simply gets no validation callbacks.
            var addEditTreatmentDetailsViewModel = this.ViewModel.AddEditTreatmentDetailsViewModel;
            if (addEditTreatmentDetailsViewModel != null)
            {
                addEditTreatmentDetailsViewModel.FieldValidated += this.OnAddEditFieldValidated;
            }

            if (this.costEditText != null)
            {
                DatePickerExtensions.AddDecimalFilter(this.costEditText);
            }

            if (this.medicareEditText != null)
            {
                DatePickerExtensions.AddDecimalFilter(this.medicareEditText);
            }
        }

        private void UnsubscribeEvents()
        {
            // Detached here to mirror the attach in SubscribeEvents, so the next resume attaches
            // it again.
            if (this.dateEditText != null)
            {
                DatePickerExtensions.DetachDatePicker(this.dateEditText);
            }

            this.addTreatmentButton.Click -= this.OnAddTreatmentClick;
            this.ViewModel.TreatmentList.CollectionChanged -= this.OnTreatmentListChanged;
            this.ViewModel.ArrearsMessageUpdated -= this.OnArrearsMessageUpdated;

            this.costEditText.AfterTextChanged -= this.OnCostTextChanged;

            if (this.medicareEditText != null)
            {
                this.medicareEditText.AfterTextChanged -= this.OnMedicareTextChanged;
            }

            var addEditTreatmentDetailsViewModel = this.ViewModel.AddEditTreatmentDetailsViewModel;
            if (addEditTreatmentDetailsViewModel != null)
            {
                addEditTreatmentDetailsViewModel.FieldValidated -= this.OnAddEditFieldValidated;
            }

            if (this.costEditText != null)
            {
                DatePickerExtensions.RemoveDecimalFilter(this.costEditText);
            }

            if (this.medicareEditText != null)
            {
                DatePickerExtensions.RemoveDecimalFilter(this.medicareEditText);
            }
        }

        /// <summary>
        /// Called when the view of an item has been recycled.
        /// </summary>
        /// <param name="viewHolder">View holder.</param>
        private void OnTreatmentViewRecycled(RecyclerView.ViewHolder viewHolder)
        {
            // Only the item holder type carries a trash button. Clearing its tag means a recycled
            // row no longer points at its old treatment. The click handler stays, since
            // CreateTreatmentViewHolder added it for the holder's whole life.
            if (!(viewHolder is ItemViewHolder2 treatmentViewHolder))
            {
                return;
            }

            var trashButton = treatmentViewHolder.FindCachedView<ImageButton>(2131362792);
            trashButton.Tag = null;
        }

        private void OnAddEditFieldValidated(object sender, EmailValidationEventArgs e)
        {
            // A property cannot be passed by ref, so IsValid is copied to a local, handed to
            // OnFieldValidated, and written back. Any change an override makes then reaches the
            // event args.
            var flag = e.IsValid;

            this.OnFieldValidated(
                e.FieldPath,
                e.ErrorMessage,
                e.FocusOnError,
                ref flag);

            e.IsValid = flag;
        }

        private void SetupTreatmentList()
        {
            // Every step below needs the Activity for colours, the layout manager and the swipe
            // helper.
            if (Activity == null)
            {
                return;
            }

            this.validDividerColor = new Android.Graphics.Color(ContextCompat.GetColor(Activity, 2131100727));
            this.rowBackgroundColor = new Android.Graphics.Color(ContextCompat.GetColor(Activity, 2131100799));
            this.arrearsRowBackgroundColor = new Android.Graphics.Color(ContextCompat.GetColor(Activity, 2131099742));

            // A 2 dp divider inset by the wrapper's left and right padding. GetDividerColor picks
            // its colour per adapter position.
            this.dividerDecoration = new ColorfulDividerDecoration(Activity, DisplayExtensions.DpToPixels(2.0f), this.swipeItemWrapper.PaddingLeft, this.swipeItemWrapper.PaddingRight, PopDirection.Up);
            dividerDecoration.ColorSelector += this.GetDividerColor;
            this.treatmentRecyclerView.AddItemDecoration(this.dividerDecoration);

            // The adapter reads the view model's TreatmentList, creates holders with
            // CreateTreatmentViewHolder, and binds them through the abstract BindTreatmentItem.
            this.treatmentAdapter = BindingFactory.CreateRecyclerAdapter<TTreatment>(this.ViewModel.TreatmentList, this.CreateTreatmentViewHolder, this.BindTreatmentItem, null);
            this.treatmentAdapter.ViewRecycledHandler = this.OnTreatmentViewRecycled;
            this.defaultDividerColor = new Android.Graphics.Color(ContextCompat.GetColor(Activity, 2131099740));

            this.treatmentRecyclerView.SetLayoutManager(new LinearLayoutManager(this.Activity));
            this.treatmentRecyclerView.SetAdapter(this.treatmentAdapter);
            this.treatmentRecyclerView.AddItemDecoration(new ColorDividerDecoration(this.defaultDividerColor));

            // Attaches swipe-to-delete to the list through the same adapter, with Medicare swipes
            // allowed.
            new ItemTouchHelper(new SwipeDeleteCallback<TTreatment, ItemViewHolder>(this.Activity, this.treatmentAdapter, 2131099740) { AllowMedicareSwipe = true }).AttachToRecyclerView(this.treatmentRecyclerView);

            this.treatmentRecyclerView.HasFixedSize = false;
            this.treatmentAdapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// Each new holder wires the delete button once. The handler stays for the holder's life,
        /// since recycled holders are reused.
        /// </summary>
        private ItemViewHolder CreateTreatmentViewHolder(ViewGroup parent, int viewType)
        {
            var treatmentViewHolder = new ItemViewHolder(
                this.LayoutInflater.Inflate(this.TreatmentItemLayoutId, parent, false));

            treatmentViewHolder.FindCachedView<ImageButton>(2131362792).Click +=
                this.OnDeleteButtonClick;

            return treatmentViewHolder;
        }

        /// <summary>
        /// Called when the trash button on an item is pressed.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args.</param>
        private async void OnDeleteButtonClick(object sender, EventArgs e)
        {
            // Acts only when the tag is a TreatmentTag. A recycled holder with its tag cleared
            // ignores the click.
            if (sender is ImageButton imageButton && imageButton.Tag is TreatmentTag treatmentTag)
            {
                await this.ShowContextMenuAsync(treatmentTag.Treatment);
            }
        }

        /// <summary>
        /// Shows the row's action menu and waits for a choice. The options are the positive actions
        /// followed by the negative action, so two positive actions give three entries with the
        /// negative last. The cancel action is passed separately. The dialog completes the
        /// TaskCompletionSource with the chosen string.
        /// </summary>
        private async Task ShowContextMenuAsync(TTreatment treatment)
        {
            var taskCompletionSource = new TaskCompletionSource<string>();

            new ContextMenuDialog(
                new List<string>(this.ViewModel.ContextMenuPositiveActions)
                {
                    this.ViewModel.ContextMenuNegativeAction
                }.ToArray(),
                this.ViewModel.ContextMenuCancelAction,
                taskCompletionSource).ShowNow(this.ChildFragmentManager, ResourceStrings.GetString(25510));

            var selectedAction = await taskCompletionSource.Task;

            // The view model receives the choice, the treatment and ShowEditOverlay. This lets an
            // edit choice open the overlay in editing mode.
            this.ViewModel.ContextMenuActionSelectedCommand.Execute(new EditActionState
            {
                SelectedAction = selectedAction,
                Treatment = treatment,
                ShowAddEdit = this.ShowEditOverlay,
            });
        }

        private void AddTreatment()
        {
            // The view model decides whether a new treatment may be added. It reports back through
            // OnAddTreatmentAllowed, which opens the overlay.
            this.ViewModel.AddItemCommand.Execute(new Action<bool>(this.OnAddTreatmentAllowed));
        }

        private Android.Graphics.Color GetDividerColor(int position)
        {
            // A position of -1 has no list item behind it and gets white.
            if (position == -1)
            {
                return Android.Graphics.Color.White;
            }

            // Only a treatment that is both out of arrears and has a valid date gets the valid
            // colour. Every other row gets the default divider colour.
            var treatment = this.ViewModel.TreatmentList[position];
            if (!treatment.InArrears && treatment.IsDateValid)
            {
                return this.validDividerColor;
            }

            return this.defaultDividerColor;
        }

        /// <summary>
        /// Called from the GlobalLayout event of the banner's ViewTreeObserver.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Event args.</param>
        private void OnBannerGlobalLayout(object sender, EventArgs e)
        {
            // Runs once per subscription. It unsubscribes before anything else, then builds the
            // transition unless one already exists.
            var view = this.arrearsBanner;
            var observer = view?.ViewTreeObserver;

            if (observer == null)
            {
                return;
            }

            this.arrearsBanner.ViewTreeObserver.GlobalLayout -= this.OnBannerGlobalLayout;

            if (this.isTransitionConfigured)
            {
                return;
            }

            this.SetupBannerTransition();
        }

        /// <summary>
        /// Controls the animation of the arrears banner expand-collapse behaviour.
        /// </summary>
        private void SetupBannerTransition()
        {
            // Uses the banner's measured height and top from the finished layout. The first
            // property holder of each pair animates between the top and minus the height, and the
            // second between 1 and 0. With a height of 120 and a top of 0, hiding runs from 0 to
            // -120 and from 1 to 0 over 150 ms.
            var bannerHeight = arrearsBanner.MeasuredHeight;
            var bannerTop = arrearsBanner.Top;
            // A pivot at the top-left corner keeps the animations anchored to the banner's origin.
            arrearsBanner.PivotY = 0f;
            arrearsBanner.PivotX = 0f;
            var translateOut = Android.Animation.PropertyValuesHolder.OfFloat(ResourceStrings.GetString(26950), bannerTop, -bannerHeight);
            var fadeOut = Android.Animation.PropertyValuesHolder.OfFloat(ResourceStrings.GetString(26940), 1f, 0f);
            var translateIn = Android.Animation.PropertyValuesHolder.OfFloat(ResourceStrings.GetString(26950), -bannerHeight, bannerTop);
            var fadeIn = Android.Animation.PropertyValuesHolder.OfFloat(ResourceStrings.GetString(26940), 0f, 1f);

            // If any property holder could not be created, no transition is installed.
            if (fadeOut == null || translateOut == null || translateIn == null || fadeIn == null)
            {
                return;
            }

            var disappearAnimation = Android.Animation.ObjectAnimator.OfPropertyValuesHolder(this.arrearsBanner, translateOut, fadeOut);
            disappearAnimation.SetDuration(150);
            disappearAnimation.StartDelay = 0;
            disappearAnimation.SetInterpolator(new LinearInterpolator());

            var appearAnimation = Android.Animation.ObjectAnimator.OfPropertyValuesHolder(this.arrearsBanner, translateIn, fadeIn);
            appearAnimation.SetDuration(150);
            appearAnimation.StartDelay = 0;
            appearAnimation.SetInterpolator(new DecelerateInterpolator());

            // The transition goes on addEditLayout, so appearing and disappearing children use
            // these animators. Its listener scrolls ContentScrollView to the top when a view
            // appears.
            var layoutTransition = new LayoutTransition();
            layoutTransition.SetAnimator(LayoutTransitionType.Appearing, appearAnimation);
            layoutTransition.SetAnimator(LayoutTransitionType.Disappearing, disappearAnimation);

            this.layoutTransitionListener = new LayoutTransitionListener(this.ContentScrollView);
            layoutTransition.AddTransitionListener(this.layoutTransitionListener);
            layoutTransition.SetDuration(150);
            this.addEditLayout.LayoutTransition = layoutTransition;

            this.isTransitionConfigured = true;
        }

        private View GetMemberView(int position, CoveredPerson member, View convertView)
        {
            // Reuses convertView when the spinner provides one. Otherwise it inflates a new row
            // against the fragment root without attaching it. Its layout params are rebuilt as
            // AbsListView.LayoutParams, the type list-backed adapter views expect.
            if (convertView == null)
            {
                convertView = this.Activity?.LayoutInflater.Inflate(2131558464, (ViewGroup)this.View, false);

                if (convertView != null)
                {
                    convertView.LayoutParameters = new AbsListView.LayoutParams(convertView.LayoutParameters);
                }
            }

            // The name is set only when the row's root view is a TextView.
            if (convertView is TextView textView)
            {
                textView.Text = member.DisplayName;
            }

            return convertView;
        }

        private View GetMemberDropDownView(int position, CoveredPerson member, View convertView)
        {
            // Same pattern as GetMemberView, with the drop-down row layout.
            if (convertView == null)
            {
                convertView = this.Activity?.LayoutInflater.Inflate(2131558456, (ViewGroup)this.View, false);

                if (convertView != null)
                {
                    convertView.LayoutParameters = new AbsListView.LayoutParams(convertView.LayoutParameters);
                }
            }

            if (convertView is TextView textView)
            {
                textView.Text = member.DisplayName;
            }

            return convertView;
        }

        /// <summary>
        /// Called when the add treatment button is pressed.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args.</param>
        private void OnAddTreatmentClick(object sender, EventArgs e)
        {
            this.AddTreatment();
        }

        private void OnOverlayActionCompleted()
        {
            // Hides the soft keyboard using the focused view's window token, or the fragment
            // view's token when nothing has focus. It then hides the overlay. This runs after the
            // add, update and cancel commands.
            var inputMethodManager = this.Activity?.GetSystemService(ResourceStrings.GetString(26948))?.JavaCast<InputMethodManager>();

            if (inputMethodManager != null)
            {
                var windowToken = this.Activity.CurrentFocus?.WindowToken ?? this.View?.WindowToken;
                inputMethodManager.HideSoftInputFromWindow(windowToken, HideSoftInputFlags.None);
            }

            this.ToggleOverlay(false);
        }

        private void UpdateListVisibility()
        {
            // With items, the add/edit layout shows and the scanner stub hides. Any scan button is
            // unhooked and released.
            if (this.ViewModel.TreatmentList != null && this.ViewModel.TreatmentList.Any())
            {
                if (this.scanButton != null)
                {
                    this.scanButton.Click -= this.OnAddTreatmentClick;
                    this.scanButton.Dispose();
                    this.scanButton = null;
                }

                this.addEditLayout.Visibility = ViewStates.Visible;
                this.scannerButtonStub.Visibility = ViewStates.Gone;
            }
            else
            {
                // With no items, the layout hides and the stub shows. Making a ViewStub visible
                // inflates it, so the scan button can be found afterwards. The old button is
                // unhooked first so the click handler is never attached twice.
                this.addEditLayout.Visibility = ViewStates.Gone;
                this.scannerButtonStub.Visibility = ViewStates.Visible;

                if (this.scanButton != null)
                {
                    this.scanButton.Click -= this.OnAddTreatmentClick;
                    this.scanButton.Dispose();
                    this.scanButton = null;
                }

                this.scanButton = this.View?.FindViewById<Button>(2131363164);

                if (this.scanButton != null)
                {
                    this.scanButton.Click += this.OnAddTreatmentClick;
                }
            }
        }

        private void OnCostTextChanged(object sender, AfterTextChangedEventArgs e)
        {
            if (!(sender is TextInputEditText input))
            {
                return;
            }

            // Skips the nested event raised by the TextFormatted assignment below.
            if (this.isFormattingText)
            {
                return;
            }

            this.isFormattingText = true;

            // The text is rebuilt from scratch on each change. The currency symbol is removed and
            // the rest is trimmed, then the text is prefixed again by CreateCurrencyText. The
            // cursor moves to the end so typing continues after the digits.
            var inputString = e?.Editable?.ToString()?.Replace(this.currencyCulture.NumberFormat.CurrencySymbol, "");

            inputString = inputString?.Trim();
            input.TextFormatted = this.CreateCurrencyText(inputString);
            input.SetSelection(input.Text?.Length ?? 0);

            this.isFormattingText = false;
        }

        private void OnMedicareTextChanged(object sender, AfterTextChangedEventArgs e)
        {
            if (!(sender is TextInputEditText input))
            {
                return;
            }

            if (this.isFormattingText)
            {
                return;
            }

            this.isFormattingText = true;

            // Same formatting as the cost field. Both handlers share isFormattingText.
            var inputString = e?.Editable?.ToString()?.Replace(this.currencyCulture.NumberFormat.CurrencySymbol, "");

            inputString = inputString?.Trim();
            input.TextFormatted = this.CreateCurrencyText(inputString);
            input.SetSelection(input.Text?.Length ?? 0);

            this.isFormattingText = false;
        }

        /// <summary>
        /// Called when the text of the treatment cost field changes.
        /// </summary>
        /// <param name="sender">The editText.</param>
        /// <param name="e">The event args.</param>
        private void UpdateCostFieldIsEmpty(object sender, EventArgs e)
        {
            // The flag is true only when the cost text equals that resource string exactly.
            this.ViewModel.AddEditTreatmentDetailsViewModel.TreatmentCostFieldIsEmpty = this.costEditText.Text == ResourceStrings.GetString(26961);
        }

        /// <summary>
        /// Called when the treatment list changes.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args.</param>
        private void OnTreatmentListChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The handler can outlive the list view, so it stops once the RecyclerView has been
            // released.
            if (this.treatmentRecyclerView == null)
            {
                return;
            }

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // On an add, the scroll view moves to the list's bottom if the list is visible
                    // within it, bringing the new row into view.
                    var rect = new Rect();
                    ContentScrollView.GetHitRect(rect);

                    if (treatmentRecyclerView.GetLocalVisibleRect(rect))
                    {
                        ContentScrollView.ScrollTo(0, treatmentRecyclerView.Bottom);
                    }

                    break;
                // Removals need no scrolling, but like adds they still refresh list visibility
                // below.
                case NotifyCollectionChangedAction.Remove:
                    break;
                // Any other change, such as a replace, move or reset, returns without refreshing
                // visibility.
                default:
                    return;
            }

            this.UpdateListVisibility();
        }

        /// <summary>
        /// Builds the symbol, the resource separator and the text. The colour span covers only the
        /// symbol characters. ExclusiveExclusive keeps text typed after them uncoloured. This needs
        /// currencySpan from OnActivityCreated.
        /// </summary>
        private SpannableString CreateCurrencyText(string text)
        {
            var spannableString = new SpannableString(this.currencySymbol + ResourceStrings.GetString(26964) + text);
            spannableString.SetSpan(this.currencySpan, 0, currencySymbol.Length, SpanTypes.ExclusiveExclusive);
            return spannableString;
        }

        /// <summary>
        /// Called when arrears message has been updated.
        /// </summary>
        private void OnArrearsMessageUpdated()
        {
            // The event can fire off the UI thread, so adapter changes are posted to it. With no
            // Activity the event is ignored.
            if (this.Activity == null)
            {
                return;
            }

            this.Activity.RunOnUiThread(this.RemovePendingItems);
        }

        /// <summary>
        /// Slides the overlay in or out and updates the title and toolbar. Showing sets the flags
        /// before BeforeShowingAddEditOverlay. Edit mode hides the add button and shows the spacer
        /// that takes its place. Hiding slides the overlay back to overlayHiddenOffset and runs
        /// OnOverlayHidden when the fade ends.
        /// </summary>
        private void ToggleOverlay(bool show, bool isEditing = false)
        {
            if (this.overlayContainer == null)
            {
                return;
            }

            var decelerateInterpolator = new DecelerateInterpolator();
            var integer = this.Resources.GetInteger(Android.Resource.Integer.ConfigShortAnimTime);
            var integer1 = this.Resources.GetInteger(Android.Resource.Integer.ConfigShortAnimTime);
            // Brought to the front so the overlay draws above the list in both directions.
            this.overlayContainer.BringToFront();

            if (show)
            {
                this.isEditingTreatment = isEditing;
                this.isShowingOverlay = true;
                this.BeforeShowingAddEditOverlay();

                this.ToolbarTitle = this.GetString(isEditing ? 2131952275 : 2131951793);
                this.addButton.Visibility = isEditing ? ViewStates.Gone : ViewStates.Visible;
                this.buttonSpacer.Visibility = isEditing ? ViewStates.Visible : ViewStates.Gone;

                this.overlayContainer.Visibility = ViewStates.Visible;
                this.overlayContainer.Animate()?.SetDuration(integer)?.AlphaBy(1f)?.Start();
                this.overlayContainer.Animate()?.TranslationY(0f)?.SetDuration(integer1)?.SetInterpolator(decelerateInterpolator)?.WithEndAction(new Java.Lang.Runnable(this.AfterShowingAddEditOverlay));
                this.titleBarLayout.Visibility = ViewStates.Gone;
                this.UpdateToolbar();
                return;
            }

            this.isShowingOverlay = false;
            this.isEditingTreatment = false;
            this.ToolbarTitle = this.GetString(2131951958);

            this.overlayContainer.Animate()?.SetDuration(integer1)?.TranslationY(this.overlayHiddenOffset)?.Start();
            this.overlayContainer.Animate()?.SetDuration(integer)?.AlphaBy(-1)?.WithEndAction(new Java.Lang.Runnable(this.OnOverlayHidden));

            this.UpdateToolbar();
        }

        private void UpdateToolbar()
        {
            if (this.Activity is ClaimActivity claimActivity)
            {
                claimActivity.UpdateToolbarTitle(this);
            }
        }

        private void CloseOverlay()
        {
            // While editing, the cancel-update command runs and closes the overlay through
            // OnOverlayActionCompleted. When adding, the overlay is just hidden.
            if (this.isEditingTreatment)
            {
                this.ViewModel.AddEditTreatmentDetailsViewModel.CancelUpdateCommand.Execute(new Action(this.OnOverlayActionCompleted));
                return;
            }

            this.ToggleOverlay(false);
        }

        /// <summary>
        /// Formats the date for the treatment date.
        /// </summary>
        /// <param name="treatmentDate">The Treatment Date.</param>
        /// <returns>Formatted Date.</returns>
        private string FormatTreatmentDate(DateTime? treatmentDate)
        {
            // A null date shows as an empty field.
            return treatmentDate != null ? this.dateFormatter.Value.FormatDate(treatmentDate.Value, DateFormat2.Default) : string.Empty;
        }

        /// <summary>
        /// Parses the date to the fields format.
        /// </summary>
        /// <param name="text">The Treatment Date as a String.</param>
        /// <returns>The parsed date.</returns>
        private DateTime? ParseTreatmentDate(string text)
        {
            // Text the formatter cannot parse is handled by ToDateTime, and its result goes
            // straight back to the view model.
            return this.dateFormatter.Value.ToDateTime(text, DateFormat2.Default);
        }

        private ICharSequence FormatCost(decimal cost)
        {
            // Compares against zero written with scale one. Decimal equality ignores scale, so 0
            // and 0.00 both leave the field showing only the prefix. A value such as 12.5 is shown
            // as text in currencyCulture.
            return this.CreateCurrencyText(cost == new decimal(0, 0, 0, false, 1) ? "" : cost.ToString(this.currencyCulture));
        }

        private ICharSequence FormatMedicareBenefit(decimal? benefit)
        {
            // A null benefit leaves only the currency prefix.
            return this.CreateCurrencyText(benefit != null ? benefit.Value.ToString(this.currencyCulture) : "");
        }

        private string FormatTotalCost(decimal total)
        {
            return total.ToString(ResourceStrings.GetString(26970), this.currencyCulture);
        }

        private void OnTreatmentMemberChanged()
        {
            // IndexOf returns -1 when the member is null or not in the list. The guard stops the
            // spinner being set again to the position it already holds.
            var currentMember = this.ViewModel.AddEditTreatmentDetailsViewModel.MembersList.IndexOf(this.ViewModel.AddEditTreatmentDetailsViewModel.TreatmentMember);

            if (this.memberSpinner.SelectedItemPosition == currentMember)
            {
                return;
            }

            this.memberSpinner.SetSelection(currentMember, false);
        }

        private void OnMemberSelected()
        {
            // -1 means nothing is selected, and the view model keeps its member.
            if (this.memberSpinner.SelectedItemPosition == -1)
            {
                return;
            }

            this.ViewModel.AddEditTreatmentDetailsViewModel.TreatmentMember = this.ViewModel.AddEditTreatmentDetailsViewModel.MembersList[this.memberSpinner.SelectedItemPosition];
        }

        private string FormatDomesticTotalCost(decimal total)
        {
            return total.ToString(ResourceStrings.GetString(26968), this.currencyCulture);
        }

        private void UpdateArrearsStubVisibility()
        {
            // The stub is shown only when the arrears message is on and payments are accessible.
            // The banner below uses the same rule.
            this.arrearsStub.Visibility = ViewStateExtensions.ToVisibilityGoneWhenFalse(this.ViewModel.ShowArrearsMessage && this.ViewModel.CanAccessPayments);
        }

        private void UpdateArrearsBannerVisibility()
        {
            // arrearsBanner is non-null here because this binding is created only after the stub
            // has inflated.
            this.arrearsBanner.Visibility = ViewStateExtensions.ToVisibilityGoneWhenFalse(this.ViewModel.ShowArrearsMessage && this.ViewModel.CanAccessPayments);
        }

        private DateTime? GetTreatmentDate()
        {
            return this.ViewModel.AddEditTreatmentDetailsViewModel.TreatmentDate;
        }

        private void ShowEditOverlay()
        {
            // Passed to the context menu command as the callback that opens the overlay in editing
            // mode.
            this.ToggleOverlay(true, true);
        }

        private void OnAddTreatmentAllowed(bool canAdd)
        {
            if (!canAdd)
            {
                return;
            }

            this.ToggleOverlay(true, false);
            // Preselects the current member, or the first entry when there is no member or it is
            // missing from the list. A member missing from the list gives -1, which becomes 0.
            var isTreatmentMemberSelected = this.ViewModel.AddEditTreatmentDetailsViewModel.TreatmentMember != null;
            var index = isTreatmentMemberSelected ? this.ViewModel.AddEditTreatmentDetailsViewModel.MembersList.IndexOf(this.ViewModel.AddEditTreatmentDetailsViewModel.TreatmentMember) : 0;
            index = index == -1 ? 0 : index;
            this.memberSpinner?.SetSelection(index, false);
        }

        /// <summary>
        /// Removes the items still pending removal from the list.
        /// </summary>
        private void RemovePendingItems()
        {
            // Removes rows still marked as pending when the arrears message updates, and only when
            // some are pending.
            if (treatmentAdapter.PendingCount > 0)
                treatmentAdapter.RemoveAllPending();
        }

        /// <summary>
        /// End action of the hide animation. It resets alpha to 0 so the next show's AlphaBy(1)
        /// ends fully opaque, and returns the title bar. It also clears validation, restores normal
        /// accessibility and moves accessibility focus to the list.
        /// </summary>
        private void OnOverlayHidden()
        {
            if (this.overlayContainer == null)
            {
                return;
            }

            this.overlayContainer.Alpha = 0f;
            this.overlayContainer.Visibility = ViewStates.Gone;
            this.titleBarLayout.Visibility = ViewStates.Visible;

            this.ResetFieldValidationState();

            this.addEditLayout.ImportantForAccessibility = ImportantForAccessibility.Auto;

            var firstItem = this.treatmentRecyclerView;
            firstItem?.SendAccessibilityEvent(EventTypes.ViewFocused);
        }

        /// <summary>
        /// Scrolls the content to the top whenever the banner transition makes a view appear. It
        /// keeps a weak reference, so the listener held by the transition does not keep the scroll
        /// view alive.
        /// </summary>
        private class LayoutTransitionListener : Java.Lang.Object, LayoutTransition.ITransitionListener
        {
            private readonly WeakReference<Android.Widget.ScrollView> scrollViewReference;

            public LayoutTransitionListener(Android.Widget.ScrollView scrollView)
            {
                this.scrollViewReference = new WeakReference<Android.Widget.ScrollView>(scrollView);
            }

            public LayoutTransitionListener(nint javaReference, JniHandleOwnership transfer) :
                base(javaReference, transfer)
            {
            }

            public void EndTransition(LayoutTransition transition, ViewGroup container, View view, [Android.Runtime.GeneratedEnum] LayoutTransitionType transitionType)
            {
            }

            public void StartTransition(LayoutTransition transition, ViewGroup container, View view, [Android.Runtime.GeneratedEnum] LayoutTransitionType transitionType)
            {
                // Only appearing transitions scroll, and only while the scroll view still exists.
                if (transitionType == LayoutTransitionType.Appearing && this.scrollViewReference.TryGetTarget(out var scrollView))
                {
                    scrollView.ScrollTo(0, 0);
                }
            }
        }

        /// <summary>
        /// Wraps a treatment as a Java object, since View.Tag only accepts Java objects. The delete
        /// button uses it to carry its row's treatment.
        /// </summary>
        private class TreatmentTag : Java.Lang.Object
        {
            private readonly TTreatment treatment;

            public TreatmentTag(TTreatment treatment)
            {
                this.treatment = treatment;
            }

            public TreatmentTag(nint javaReference, JniHandleOwnership transfer) :
                base(javaReference, transfer)
            {
            }

            public TTreatment Treatment => this.treatment;
        }
        #endregion
    }
}
