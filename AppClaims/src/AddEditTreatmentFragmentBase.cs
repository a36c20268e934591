/*
 * Runs one step of a claim form on Android. A RecyclerView shows the treatments in the view
 * model's TreatmentList. A slide-up overlay, the coordinator layout, adds or edits a single
 * treatment, and an arrears banner is inflated from a ViewStub when needed. OnCreateView finds the
 * views and parks the overlay below the screen; OnActivityCreated builds the list, the member
 * spinner and the saved items; AttachBindings ties view-model properties to the fields; OnResume
 * and OnPause attach and detach the event handlers. The overlay flags showingOverlay and
 * isEditingTreatment are shared by ShowAddEditOverlay, DismissOverlay and the toolbar title.
 * Currency fields are rewritten on each edit with a coloured prefix, guarded against re-entry by
 * isProgrammaticTextChange.
 */
namespace App.Claims
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Globalization;
    using System.Linq;
    using System.Threading.Tasks;
    using Android.Animation;
    using Android.Content;
    using Android.Graphics;
    using Android.OS;
    using Android.Runtime;
    using Android.Text;
    using Android.Text.Style;
    using Android.Views;
    using Android.Views.Accessibility;
    using Android.Views.Animations;
    using Android.Views.InputMethods;
    using Android.Widget;
    using AndroidX.CoordinatorLayout.Widget;
    using AndroidX.Core.Content;
    using AndroidX.RecyclerView.Widget;
    using Autofac;
    using TextInputEditText = Google.Android.Material.TextField.TextInputEditText;
    using TextInputLayout = Google.Android.Material.TextField.TextInputLayout;

    /// <summary>
    /// Base class for Add Edit Treatment View.
    /// </summary>
    /// <typeparam name="TViewModel">The treatment list view model generic type.</typeparam>
    /// <typeparam name="TORTViewModel">The "Add Edit Treatment View Model" generic type.</typeparam>
    /// <typeparam name="T">The "Treatment" generic type.</typeparam>
    public abstract class AddEditTreatmentFragmentBase<TViewModel, TORTViewModel, T> : FormStepFragment<TViewModel>, IToolbarTitled, IOverlayController
        where TViewModel : TreatmentListViewModelBase<TViewModel, TORTViewModel, T>
        where TORTViewModel : TreatmentItemEditor2<T>
        where T : TreatmentBase, new()
    {
        private const string JourneyIdForArrears = "claim.arrears";
        /// <summary>
        /// Text the cost field holds when only the prefix is present. GetCostWithColor writes the
        /// en-AU symbol "$" plus a space, so an otherwise empty cost field matches this exactly.
        /// TreatmentCostField_AfterTextChanged compares against it.
        /// </summary>
        private const string PreciousCurrencySymbol = "$ ";
        /// <summary>
        /// Bundle key that carries ShowArrearsMessage across recreation. OnSaveInstanceState writes
        /// it and OnActivityCreated reads it back.
        /// </summary>
        private const string IsFirstStartKey = "IsFirstStart";
        /// <summary>
        /// Banner bindings created in OnStubInflated. OnResume pushes their values again, and
        /// ReleaseOverlayBindings detaches them and empties the list.
        /// </summary>
        private readonly List<Binding2> wrappers;
        /// <summary>
        /// Fixed Australian English culture, used for the currency symbol, cost text and the total,
        /// whatever the device locale.
        /// </summary>
        private readonly CultureInfo culture;
        /// <summary>
        /// Lazy, so the container lookup happens on the first date conversion rather than when the
        /// fragment is constructed.
        /// </summary>
        private readonly Lazy<IDateFormatter> dateFormatterLazy;
        /// <summary>
        /// Screen height stored by ModifyCoordinatorLayoutHeight. The hide animation moves the
        /// overlay back to this Y so it sits just below the visible area.
        /// </summary>
        private int coordinatorLayoutYPosition;
        private View paymentOptionsLayout;
        private View bannerView;
        private TextView bannerTitleTextview;
        private TextView bannerBodyTextview;
        private ImageView errorIcon;
        private ViewStub bannerStub;
        private Button payOnlineButton;
        /// <summary>
        /// Created in SetupLayoutTransition and removed from the container's transition in
        /// ReleaseAndroidReferences before both are disposed.
        /// </summary>
        private ScrollOnTransitionListener transitionListener;
        private Button updateTreatmentButton;
        private Button cancelUpdateButton;
        private Button addTreatmentsButton;
        private Spinner treatmentMemberField;
        private View editButtonsLayout;
        private TextInputEditText treatmentDateField;
        private TextInputLayout treatmentDateLayout;
        private TextInputLayout treatmentCostLayout;
        private TextInputEditText treatmentCostField;
        private TextInputLayout treatmentMedicareBenefitLayout;
        private TextInputEditText treatmentMedicareBenefitField;
        /// <summary>
        /// Colours only the currency symbol in GetCostWithColor. It is created in
        /// OnActivityCreated, and only when an Activity is attached.
        /// </summary>
        private ForegroundColorSpan foregroundColorSpan;
        private CoordinatorLayout coordinatorLayout;
        /// <summary>
        /// Spinner adapter over MembersList. It is built in OnActivityCreated, and its collection
        /// is cleared before disposal.
        /// </summary>
        private ManagedList<CoveredPerson> listAdapterWrapper;
        private Button newTreatmentButton;
        private Button bottomBarAddButton;
        private View layout;
        private ViewStub treatmentsBottomBarStub;
        private View treatmentButtonsContainer;
        private ColorfulDividerDecoration recyclerViewDividerItemDecoration;
        private RecyclerView treatmentsRecyclerView;
        private View emptyIndicator;
        private TextView treatmentsHeader;
        private View contentView;
        private LinearLayout paymentLayout;
        private ViewGroup treatmentsContainer;
        /// <summary>
        /// Divider colour for rows that need no attention. This and the other row colours are read
        /// in SetupTreatmentList.
        /// </summary>
        private Color validSectionColor;
        private Color attentionSectionColor;
        private Color treatmentRowColor;
        private Color arrearsRowColor;
        /// <summary>
        /// True while the overlay edits an existing treatment. DismissOverlay uses it to route
        /// closing through CancelUpdateCommand instead of just hiding.
        /// </summary>
        private bool isEditingTreatment;
        /// <summary>
        /// Reported by IsShowingOverlay. It is set in the show branch of ShowAddEditOverlay and
        /// cleared in the hide branch.
        /// </summary>
        private bool showingOverlay;
        /// <summary>
        /// Re-entry guard: FormatCurrencyField sets TextFormatted inside AfterTextChanged, which
        /// raises AfterTextChanged again. This flag makes that nested call return at once.
        /// </summary>
        private bool isProgrammaticTextChange;
        /// <summary>
        /// Keeps SetupLayoutTransition to a single run even if the banner's global layout handler
        /// fires again.
        /// </summary>
        private bool layoutTransitionSetupCompleted;
        private string overlayToolbarTitle;
        /// <summary>
        /// Currency symbol from the en-AU culture, used as the coloured prefix of every currency
        /// field.
        /// </summary>
        private string preciousCurrencySymbol;
        private CollectionAdapter<T, CartItemViewHolder> treatmentsAdapter;
        /// <summary>
        /// Row layout returned by TreatmentItemLayoutId unless a subclass overrides that property.
        /// </summary>
        private readonly int treatmentItemDefaultLayout;

        /// <summary>
        /// Initializes a new instance of the <see cref="AddEditTreatmentFragmentBase{TViewModel, TORTViewModel, T}"/> class.
        /// </summary>
        protected AddEditTreatmentFragmentBase()
        {
            // Both constructors set the same readonly state. The IntPtr overload is the one the
            // Xamarin.Android runtime uses to create a managed peer for an existing Java object.
            this.wrappers = new List<Binding2>();
            this.culture = CultureInfo.GetCultureInfo("en-AU");
            this.dateFormatterLazy = new Lazy<IDateFormatter>(() => ContainerBootstrap.Container.Resolve<IDateFormatter>());
            this.treatmentItemDefaultLayout = Resource.Layout.EditableClaimTreatmentItemLayout;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AddEditTreatmentFragmentBase{TViewModel, TORTViewModel, T}"/> class.
        /// </summary>
        /// <param name="javaReference">The java reference.</param>
        /// <param name="transfer">The handle ownership.</param>
        protected AddEditTreatmentFragmentBase(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            // Same initialisation as the parameterless constructor. Readonly fields can only be
            // assigned in a constructor, so each overload repeats it.
            this.wrappers = new List<Binding2>();
            this.culture = CultureInfo.GetCultureInfo("en-AU");
            this.dateFormatterLazy = new Lazy<IDateFormatter>(() => ContainerBootstrap.Container.Resolve<IDateFormatter>());
            this.treatmentItemDefaultLayout = Resource.Layout.EditableClaimTreatmentItemLayout;
        }

        /// <summary>
        /// Gets layout ID.
        /// </summary>
        protected abstract int LayoutId { get; }

        /// <summary>
        /// Gets the treatment item layout ID.
        /// </summary>
        protected virtual int TreatmentItemLayoutId => treatmentItemDefaultLayout;

        /// <summary>
        /// Gets or sets the toolbar title.
        /// </summary>
        public string ToolbarTitle
        {
            get => overlayToolbarTitle;

            set
            {
                // Skips an unchanged title so UpdateToolbar runs only when the text actually
                // differs.
                if (overlayToolbarTitle == value)
                {
                    return;
                }

                overlayToolbarTitle = value;
                UpdateToolbar();
            }
        }

        /// <inheritdoc/>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            ScreenName = StringTable2.Text034;

            // attachToRoot is false because the fragment manager adds the returned view to the
            // container itself.
            View view = inflater.Inflate(LayoutId, container, false);

            treatmentsRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.claim_treatments_list);
            newTreatmentButton = view.FindViewById<Button>(Resource.Id.claim_add_treatment);
            treatmentsHeader = view.FindViewById<TextView>(Resource.Id.claim_treatment_total_cost);
            contentView = view.FindViewById<View>(Android.Resource.Id.Content);
            treatmentButtonsContainer = view.FindViewById<View>(Resource.Id.emptyRecyclerPlaceholder);
            layout = view.FindViewById<View>(Resource.Id.ClaimTreatmentsHeader);
            treatmentsContainer = view.FindViewById<ViewGroup>(Resource.Id.scroll_content);
            paymentOptionsLayout = view.FindViewById<View>(Resource.Id.separator);
            emptyIndicator = view.FindViewById<View>(Resource.Id.footer_line);
            // Read here as well as in OnActivityCreated, so the prefix exists before the first
            // binding formats a value.
            preciousCurrencySymbol = culture.NumberFormat.CurrencySymbol;
            coordinatorLayout = view.FindViewById<CoordinatorLayout>(Resource.Id.add_item_container);
            treatmentsBottomBarStub = view.FindViewById<ViewStub>(Resource.Id.no_items_container);
            bannerStub = view.FindViewById<ViewStub>(Resource.Id.arrears_view_stub);

            // The stub may be absent from a subclass layout. The layout resource and inflate
            // handler are set up before the stub is first made visible, since setting a ViewStub
            // to Visible inflates it.
            if (bannerStub is not null)
            {
                bannerStub.LayoutResource = Resource.Layout.TreatmentsUpliftedArrearsHeader;
                bannerStub.InflateEvent += OnStubInflated;
            }

            // Overlay fields are looked up inside the coordinator layout, and its buttons are
            // bound to the edit view model's commands.
            SetupAddEditTreatmentLayout(coordinatorLayout);
            // Starts with the overlay hidden. The hide branch moves it to
            // coordinatorLayoutYPosition and fades it out, and HandleFadeOutEvent then marks it
            // Gone.
            ShowAddEditOverlay(false, false);

            return view;
        }

        /// <inheritdoc/>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            if (Activity != null)
            {
                // The bottom toolbar belongs to the activity layout rather than the fragment's, so
                // it is looked up on the Activity.
                paymentLayout = Activity.FindViewById<LinearLayout>(Resource.Id.bottom_toolbar);

                // Colour for the currency symbol span, read from a colour resource.
                foregroundColorSpan = new ForegroundColorSpan(new Color(ContextCompat.GetColor(Activity, 2131099741)));
                preciousCurrencySymbol = culture.NumberFormat.CurrencySymbol;
            }

            // SetupTreatmentList returns without building anything when no Activity is attached.
            SetupTreatmentList();

            // payOnlineButton is non-null here only if the banner stub has already been inflated.
            if (payOnlineButton != null)
            {
                BindingFactory.BindCommand(payOnlineButton, nameof(Button.Click), ViewModel.MakePaymentCommand, true);
            }

            // Recomputes the off-screen Y now that the Activity, and so its screen size, is
            // available.
            ModifyCoordinatorLayoutHeight();

            // The view model loads its items first, so LoadSavedTreatments below can choose
            // between the list and the empty-state bar from a filled TreatmentList.
            ViewModel.LoadSavedItems();

            // The two callbacks give the spinner its closed view and its drop-down rows from the
            // same MembersList.
            listAdapterWrapper = BindingExtensions.BindItemsList<CoveredPerson>(ViewModel.AddEditTreatmentDetailsViewModel.MembersList, this.MemberSpinnerViewGetView, this.MemberSpinnerDropDownViewGetView);

            treatmentMemberField.Adapter = listAdapterWrapper;

            LoadSavedTreatments();

            // Arrears state is restored only on recreation, from the value OnSaveInstanceState
            // wrote.
            if (savedInstanceState != null)
            {
                ViewModel.ApplyArrearsState(savedInstanceState.GetBoolean(IsFirstStartKey));
            }
        }

        /// <inheritdoc/>
        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            outState.PutBoolean(IsFirstStartKey, ViewModel.ShowArrearsMessage);
        }

        /// <inheritdoc/>
        public override void OnResume()
        {
            base.OnResume();

            // Pushes each banner binding's source value to its view again when the fragment
            // returns to the foreground.
            foreach (var wrapper in wrappers)
            {
                wrapper.ForceUpdateValueFromSourceToTarget();
            }

            if (treatmentCostField != null)
            {
                // Runs the handler once so TreatmentCostFieldIsEmpty matches the current text
                // before subscribing. OnPause removes the subscription, so it is never doubled.
                TreatmentCostField_AfterTextChanged(treatmentCostField, EventArgs.Empty);
                treatmentCostField.TextChanged += TreatmentCostField_AfterTextChanged;
            }

            // Paired with DetachTreatmentView in OnPause, so list, picker and text handlers are
            // live only while the fragment is resumed.
            this.AttachTreatmentView();
        }

        /// <inheritdoc/>
        public override void OnPause()
        {
            // Mirrors OnResume in reverse before the base pause runs.
            this.DetachTreatmentView();

            if (this.treatmentCostField != null)
            {
                this.treatmentCostField.TextChanged -= this.TreatmentCostField_AfterTextChanged;
            }

            base.OnPause();
        }

        /// <summary>
        /// Method to handle next button presses.
        /// </summary>
        public override void OnNextPressed()
        {
            // The step does not advance directly. The command decides and calls ProceedToNext with
            // a flag, and GoToNextStep moves on only when that flag is true.
            ViewModel.ProceedToNextStepCommand.Execute(new NavigationStep()
            {
                HasBackStack = true,
                ProceedToNext = (goNext) => this.GoToNextStep(goNext),
            });
        }

        /// <summary>
        /// Hides the add/edit overlay, cancelling a pending update first.
        /// </summary>
        public virtual void HideOverlay()
        {
            // Goes through DismissOverlay so an edit in progress is cancelled through the view
            // model instead of simply being hidden.
            DismissOverlay();
        }

        /// <summary>
        /// Method to validate if showing overlay.
        /// </summary>
        /// <returns>Returns the boolean value indicating whether overlay is showing or not.</returns>
        public bool IsShowingOverlay()
        {
            return showingOverlay;
        }

        /// <inheritdoc/>
        protected override void OnFieldValidated(string viewModelPropertyName, string validationMessage, bool isFieldModifiedByTheUser, ref bool isValid)
        {
            // The validated property name picks which field shows the error. Property names other
            // than these three are ignored.
            switch (viewModelPropertyName)
            {
                case nameof(TreatmentItemEditor2<T>.TreatmentDate):
                    // A valid result clears the layout's error text, and an invalid one shows the
                    // message under the date field.
                    treatmentDateLayout.Error = isValid ? null : validationMessage;
                    ScrollWhenLaidOut(isValid, isFieldModifiedByTheUser, treatmentDateField);

                    // Focus moves only for invalid fields the user changed, so validation run by
                    // code does not pull focus around the form.
                    if (!isValid && isFieldModifiedByTheUser)
                    {
                        treatmentDateField.RequestFocus();
                    }

                    break;
                case nameof(TreatmentItemEditor2<T>.TreatmentCost):
                    // Same handling as the date case, applied to the cost field.
                    treatmentCostLayout.Error = isValid ? null : validationMessage;
                    ScrollWhenLaidOut(isValid, isFieldModifiedByTheUser, treatmentCostField);

                    if (!isValid && isFieldModifiedByTheUser)
                    {
                        treatmentCostField.RequestFocus();
                    }

                    break;

                case nameof(TreatmentItemEditor2<T>.TreatmentMedicareBenefit):
                    // Same handling for the Medicare benefit field, which is only visible for
                    // domestic medical claims.
                    treatmentMedicareBenefitLayout.Error = isValid ? null : validationMessage;
                    ScrollWhenLaidOut(isValid, isFieldModifiedByTheUser, treatmentMedicareBenefitField);

                    if (!isValid && isFieldModifiedByTheUser)
                    {
                        treatmentMedicareBenefitField.RequestFocus();
                    }

                    break;
            }
        }

        /// <summary>
        /// Binds a treatment item to its view holder.
        /// </summary>
        /// <param name="holder">The view holder.</param>
        /// <param name="treatment">The treatment.</param>
        /// <param name="position">The position in the list.</param>
        protected abstract void BindTreatmentItem(ChoiceViewHolder holder, T treatment, int position);

        /// <summary>
        /// Finds the add/edit overlay views and binds its buttons.
        /// </summary>
        /// <param name="view">The overlay view.</param>
        protected virtual void SetupAddEditTreatmentLayout(View view)
        {
            // The view passed in is the coordinator layout overlay, so these lookups find the
            // add/edit form inside it.
            treatmentMemberField = view.FindViewById<Spinner>(Resource.Id.add_treatment_for_spinner);
            treatmentDateField = view.FindViewById<TextInputEditText>(Resource.Id.add_treatment_date_edittext);
            this.treatmentCostField = view.FindViewById<TextInputEditText>(Resource.Id.add_treatment_cost_edittext);
            this.treatmentDateLayout = view.FindViewById<TextInputLayout>(Resource.Id.add_treatment_date_layout);
            this.treatmentCostLayout = view.FindViewById<TextInputLayout>(Resource.Id.add_treatment_cost_layout);
            this.treatmentMedicareBenefitField = view.FindViewById<TextInputEditText>(Resource.Id.medicare_benefit_cost_edittext);
            this.treatmentMedicareBenefitLayout = view.FindViewById<TextInputLayout>(Resource.Id.medicare_benefit_cost_layout);
            this.addTreatmentsButton = view.FindViewById<Button>(Resource.Id.add_treatment_add_button);
            editButtonsLayout = view.FindViewById<View>(Resource.Id.edit_button_container);
            this.updateTreatmentButton = view.FindViewById<Button>(Resource.Id.edit_treatment_save_button);
            this.cancelUpdateButton = view.FindViewById<Button>(Resource.Id.edit_treatment_cancel_button);

            // Each of the three buttons executes its command with DismissOverlayAndHideKeyboard as
            // the callback.
            BindingFactory.BindCommand(this.addTreatmentsButton, this.ViewModel.AddEditTreatmentDetailsViewModel.AddItemCommand, new Action(this.DismissOverlayAndHideKeyboard));

            BindingFactory.BindCommand(this.updateTreatmentButton, this.ViewModel.AddEditTreatmentDetailsViewModel.UpdateItemCommand, new Action(this.DismissOverlayAndHideKeyboard));

            BindingFactory.BindCommand(this.cancelUpdateButton, this.ViewModel.AddEditTreatmentDetailsViewModel.CancelUpdateCommand, new Action(this.DismissOverlayAndHideKeyboard));

            // Sets the overlay's starting Y to the screen height so it begins off screen.
            this.ModifyCoordinatorLayoutHeight();
        }

        /// <summary>
        /// Focus the "Treatment Cost" editable text field.
        /// </summary>
        protected void FocusCostInput()
        {
            treatmentCostField.RequestFocus();
        }

        /// <summary>
        /// Prepares a Treatment for rendering.
        /// </summary>
        /// <param name="outerContainer">The outer container.<c>View.</c></param>
        /// <param name="memberName">The member name<c>TextView.</c></param>
        /// <param name="treatment">The treatment name <c>TextView.</c></param>
        /// <param name="cost">The cost <c>TextView.</c></param>
        /// <param name="deleteTreatmentButton">The delete treatment button <c>Button.</c></param>
        /// <param name="errorIndicator">The error indicator.<c>View.</c></param>
        /// <param name="bindingTarget">The treatment to display.</param>
        /// <param name="medicareBenefit">The medicareBenefit.<c>TextView.</c></param>
        protected void BindTreatmentRow(
            View outerContainer,
            TextView memberName,
            TextView treatment,
            TextView cost,
            ImageButton deleteTreatmentButton,
            View errorIndicator,
            T bindingTarget,
            TextView medicareBenefit = null)
        {
            // Every view argument is optional; null views are skipped, so a row layout can pass
            // only the views it contains.
            if (outerContainer != null)
            {
                // Rows in arrears get their own background colour; all other rows use the normal
                // treatment row colour.
                outerContainer.SetBackgroundColor(bindingTarget.InArrears ? this.arrearsRowColor : this.treatmentRowColor);
            }

            if (memberName != null)
            {
                memberName.Text = bindingTarget.DisplayText;
            }

            if (treatment != null)
            {
                // A missing display name becomes empty, and the date is formatted in the short
                // format only when present. Both are passed as format arguments 0 and 1.
                string name = bindingTarget.Member.DisplayName ?? string.Empty;
                string strTreatmentDate = string.Empty;
                if (bindingTarget.DateOfTreatment.HasValue)
                {
                    IDateFormatter dateFormatter = this.dateFormatterLazy.Value;
                    strTreatmentDate = dateFormatter.FormatDate(bindingTarget.DateOfTreatment.Value, DateFormat2.Short);
                }

                treatment.Text = string.Format(this.GetString(2131951952), name, strTreatmentDate);
            }

            if (medicareBenefit != null)
            {
                // The label and the " | " separator are always written. When MedicareBenefit is
                // null the appended value is null, so the text ends with the separator.
                medicareBenefit.Text = this.GetString(2131951873) + " | " + (bindingTarget.MedicareBenefit.HasValue ? bindingTarget.MedicareBenefit.Value.ToCurrencyWithCents() : null);
            }

            if (cost != null)
            {
                cost.Text = bindingTarget.Cost.ToCurrencyWithCents();
            }

            if (deleteTreatmentButton != null)
            {
                // The tag carries the bound treatment so DeleteTreatmentButton_OnClick knows which
                // row was tapped. It is replaced on every bind because holders are reused for
                // other rows.
                deleteTreatmentButton.Tag = new TreatmentTag(bindingTarget);
            }

            if (errorIndicator != null)
            {
                // The error indicator is shown only for treatments whose date is not valid.
                errorIndicator.Visibility = bindingTarget.IsDateValid ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        /// <summary>
        /// Perform view binding.
        /// </summary>
        protected override void AttachBindings()
        {
            base.AttachBindings();

            // Two-way date binding: the view model's value is shown through ConvertDateToString
            // and parsed back through ConvertStringToDate, both in the short format.
            this.RegisterBinding(BindingFactory.Bind<DateTime?, string>(this, () => this.ViewModel.AddEditTreatmentDetailsViewModel.TreatmentDate, () => this.treatmentDateField.Text, ListStyle.Fourth, null, null)
                .ConvertSourceToTarget(this.ConvertDateToString)
                .ConvertTargetToSource(this.ConvertStringToDate));

            // Binds TextFormatted rather than Text so the coloured prefix span survives. On the
            // way back, null text becomes an empty string before ToDecimal.
            this.RegisterBinding(BindingFactory.Bind<decimal, Java.Lang.ICharSequence>(this, () => this.ViewModel.AddEditTreatmentDetailsViewModel.TreatmentCost, () => this.treatmentCostField.TextFormatted, ListStyle.Fourth, decimal.Zero, decimal.Zero)
                .ConvertSourceToTarget(this.ConvertCostToString)
                .ConvertTargetToSource(s =>
                {
                    string stringWithoutCurrency = s?.ToString() ?? string.Empty;
                    return stringWithoutCurrency.ToDecimal();
                }));

            // The benefit field is visible only while IsDomesticMedical is true.
            this.RegisterBinding(BindingFactory.Bind<bool, ViewStates>(this, () => this.ViewModel.AddEditTreatmentDetailsViewModel.IsDomesticMedical, () => this.treatmentMedicareBenefitField.Visibility, ListStyle.Third, false, false)
                .ConvertSourceToTarget(isMedicareBenefit => isMedicareBenefit ? ViewStates.Visible : ViewStates.Gone));

            // The benefit value binding is registered only if IsDomesticMedical is already true
            // when bindings attach. A later change toggles only the field's visibility.
            if (this.ViewModel.AddEditTreatmentDetailsViewModel.IsDomesticMedical)
            {
                this.RegisterBinding(BindingFactory.Bind<decimal?, Java.Lang.ICharSequence>(this, () => this.ViewModel.AddEditTreatmentDetailsViewModel.TreatmentMedicareBenefit, () => this.treatmentMedicareBenefitField.TextFormatted, ListStyle.Fourth, null, null)
                    .ConvertSourceToTarget(this.ConvertMedicareBenefitToString)
                    .ConvertTargetToSource(s =>
                    {
                        string stringWithoutCurrency = s?.ToString() ?? string.Empty;
                        return stringWithoutCurrency.ToDecimal();
                    }));
            }

            // The header shows the total in en-AU currency format; for example a total of 1234.5
            // is shown as "$1,234.50".
            this.RegisterBinding(BindingFactory.Bind<decimal, string>(this, () => this.ViewModel.TotalCost, () => this.treatmentsHeader.Text, ListStyle.Third, decimal.Zero, decimal.Zero)
                .ConvertSourceToTarget(this.ConvertTotalCostToString));

            // These two bindings form a loop from view model member to spinner and back.
            // UpdateTreatmentMemberFromViewModelTreatmentMember returns when the spinner already
            // shows that member, which stops the echo.
            this.RegisterBinding(BindingFactory.Bind<CoveredPerson>(this, () => this.ViewModel.AddEditTreatmentDetailsViewModel.TreatmentMember, ListStyle.First, null, null)
                .WhenSourceChanges(this.UpdateTreatmentMemberFromViewModelTreatmentMember));

            // The spinner position is read when ItemSelected fires and then copied into the view
            // model's TreatmentMember.
            this.RegisterBinding(BindingFactory.Bind<int>(this, () => this.treatmentMemberField.SelectedItemPosition, ListStyle.First, 0, 0)
                .SetValueOnEvent<AdapterView.ItemSelectedEventArgs>(nameof(AdapterView.ItemSelected))
                .WhenSourceChanges(this.UpdateViewModelTreatmentMemberFromTreatmentMember));

            this.RegisterBinding(BindingFactory.Bind<decimal, string>(this, () => this.ViewModel.TotalCost, () => this.treatmentsHeader.Text, ListStyle.Third, decimal.Zero, decimal.Zero)
                .ConvertSourceToTarget(this.ConvertTotalCostToString));

            // The count is compared with zero and the result converted with ToGoneIfFalse, for
            // both the button placeholder and the empty indicator.
            this.RegisterBinding(BindingFactory.Bind<int, ViewStates>(this, () => this.ViewModel.TreatmentList.Count, () => this.treatmentButtonsContainer.Visibility, ListStyle.Third, 0, 0)
                .ConvertSourceToTarget(i => (i == 0).ToGoneIfFalse()));
            this.RegisterBinding(BindingFactory.Bind<int, ViewStates>(this, () => this.ViewModel.TreatmentList.Count, () => this.emptyIndicator.Visibility, ListStyle.Third, 0, 0)
                .ConvertSourceToTarget(i => (i == 0).ToGoneIfFalse()));

            // Changes to ShowArrearsMessage set the stub's visibility, and the first time it
            // becomes visible the banner is inflated.
            this.RegisterBinding(BindingFactory.Bind<bool>(this, () => this.ViewModel.ShowArrearsMessage, ListStyle.First, false, false)
                .WhenSourceChanges(this.UpdateBannerStubVisibility));

            // The adapter's data source follows the TreatmentList instance held by the view model.
            this.RegisterBinding(BindingFactory.Bind<ObservableCollection<T>, IList<T>>(this, () => this.ViewModel.TreatmentList, () => this.treatmentsAdapter.DataSource, ListStyle.Third, null, null));
        }

        /// <inheritdoc/>
        protected override void ReleaseAndroidReferences()
        {
            // The inflate handler is unhooked first so a late inflation cannot bind into views
            // that are being released.
            if (bannerStub != null)
            {
                bannerStub.InflateEvent -= OnStubInflated;
            }

            // Banner bindings are detached before the banner views they write to are disposed.
            this.ReleaseOverlayBindings();

            // The collection is cleared before disposal so the adapter stops referencing
            // MembersList.
            if (listAdapterWrapper != null)
            {
                listAdapterWrapper.Collection = null;
                listAdapterWrapper.Dispose();
                listAdapterWrapper = null;
            }

            if (treatmentMemberField != null)
            {
                treatmentMemberField.Adapter = null;
                treatmentMemberField.Dispose();
                treatmentMemberField = null;
            }

            // The divider decoration is removed from the RecyclerView before either object is
            // disposed.
            if (treatmentsRecyclerView is not null)
            {
                treatmentsRecyclerView?.RemoveItemDecoration(recyclerViewDividerItemDecoration);
                treatmentsRecyclerView?.Dispose();
                treatmentsRecyclerView = null;
            }

            recyclerViewDividerItemDecoration?.Dispose();
            recyclerViewDividerItemDecoration = null;

            // The data source is nulled so the adapter drops its reference to TreatmentList before
            // disposal.
            if (treatmentsAdapter is not null)
            {
                treatmentsAdapter.DataSource = null;
                treatmentsAdapter.Dispose();
                treatmentsAdapter = null;
            }

            newTreatmentButton?.Dispose();
            newTreatmentButton = null;

            treatmentsHeader?.Dispose();
            treatmentsHeader = null;

            contentView?.Dispose();
            contentView = null;

            treatmentButtonsContainer?.Dispose();
            treatmentButtonsContainer = null;

            layout?.Dispose();
            layout = null;

            foregroundColorSpan?.Dispose();
            foregroundColorSpan = null;

            bannerView?.Dispose();
            bannerView = null;

            bannerStub?.Dispose();
            bannerStub = null;

            // The scroll listener is removed from the container's transition before the container
            // and the listener are disposed.
            if (treatmentsContainer != null)
            {
                if (transitionListener != null)
                {
                    treatmentsContainer.LayoutTransition?.RemoveTransitionListener(transitionListener);
                }

                treatmentsContainer.Dispose();
                treatmentsContainer = null;
            }

            transitionListener?.Dispose();
            transitionListener = null;

            paymentOptionsLayout?.Dispose();
            paymentOptionsLayout = null;

            paymentLayout?.Dispose();
            paymentLayout = null;

            bannerBodyTextview?.Dispose();
            bannerBodyTextview = null;

            errorIcon?.Dispose();
            errorIcon = null;

            bannerTitleTextview?.Dispose();
            bannerTitleTextview = null;

            payOnlineButton?.Dispose();
            payOnlineButton = null;

            emptyIndicator?.Dispose();
            emptyIndicator = null;

            coordinatorLayout?.Dispose();
            coordinatorLayout = null;

            bottomBarAddButton?.Dispose();
            bottomBarAddButton = null;

            treatmentsBottomBarStub?.Dispose();
            treatmentsBottomBarStub = null;

            treatmentDateLayout?.Dispose();
            treatmentDateLayout = null;

            // The date picker is detached from the field before the field is disposed.
            if (treatmentDateField != null)
            {
                DatePickerBinding.DetachDatePicker(treatmentDateField);
            }

            treatmentDateField?.Dispose();
            treatmentDateField = null;

            treatmentCostLayout?.Dispose();
            treatmentCostLayout = null;

            treatmentCostField?.Dispose();
            treatmentCostField = null;

            addTreatmentsButton?.Dispose();
            addTreatmentsButton = null;

            updateTreatmentButton?.Dispose();
            updateTreatmentButton = null;

            cancelUpdateButton?.Dispose();
            cancelUpdateButton = null;

            editButtonsLayout?.Dispose();
            editButtonsLayout = null;

            treatmentMedicareBenefitField?.Dispose();
            treatmentMedicareBenefitField = null;

            treatmentMedicareBenefitLayout?.Dispose();
            treatmentMedicareBenefitLayout = null;

            // The base release runs last, after this class has let go of its own views.
            base.ReleaseAndroidReferences();
        }

        /// <summary>
        /// Clears past errors before displaying the "Add Edit Treatment" view.
        /// </summary>
        protected virtual void BeforeShowingAddEditOverlay()
        {
            // Clears errors left from an earlier add or edit so a freshly opened form starts
            // clean.
            treatmentCostLayout.Error = null;
            treatmentDateLayout.Error = null;

            if (treatmentMedicareBenefitLayout != null)
            {
                treatmentMedicareBenefitLayout.Error = null;
            }

            // Hides the list behind the overlay from accessibility services. HandleFadeOutEvent
            // sets it back to Auto once the overlay is gone.
            treatmentsContainer.ImportantForAccessibility = ImportantForAccessibility.NoHideDescendants;
        }

        /// <summary>
        /// Notifies accessibility of added content after the overlay.
        /// </summary>
        protected virtual void AfterShowingAddEditOverlay()
        {
            // Runs as the end action of the slide-in animation. The focus event moves
            // accessibility focus to the member spinner, the first field.
            treatmentsContainer.ImportantForAccessibility = ImportantForAccessibility.NoHideDescendants;
            treatmentMemberField.SendAccessibilityEvent(EventTypes.ViewFocused);
        }

        /// <summary>
        /// Binds the banner views once the banner stub is inflated.
        /// </summary>
        /// <param name="sender">The <c>Object</c> sender.</param>
        /// <param name="stubInflatedEventArguments">The view stub's inflated arguments.<c>ViewStub.InflateEventArgs</c>.</param>
        private void OnStubInflated(object sender, ViewStub.InflateEventArgs stubInflatedEventArguments)
        {
            // Runs when the stub inflates and receives the inflated banner root.
            bannerView = stubInflatedEventArguments.Inflated;

            if (bannerView == null)
            {
                return;
            }

            bannerBodyTextview = bannerView.FindViewById<TextView>(Resource.Id.alert_message);
            bannerTitleTextview = bannerView.FindViewById<TextView>(Resource.Id.alert_title);
            payOnlineButton = bannerView.FindViewById<Button>(Resource.Id.make_payment_button);
            errorIcon = bannerView.FindViewById<ImageView>(Resource.Id.alert_icon);

            if (payOnlineButton != null)
            {
                BindingFactory.BindCommand(this.payOnlineButton, nameof(Button.Click), this.ViewModel.MakePaymentCommand, true);
            }

            // Clears any earlier banner bindings before adding the new set, so wrappers never
            // holds two bindings for the same view.
            this.ReleaseOverlayBindings();

            // The last binding shows or hides the inflated banner through UpdateBannerVisibility
            // whenever ShowArrearsMessage changes.
            this.wrappers.AddRange(new Binding2[]
            {
                BindingExtensions.BindPropertyPair<string, string>(this, () => this.ViewModel.BannerMessageBody, () => this.bannerBodyTextview.Text, ListStyle.Third, null, null),
                BindingExtensions.BindPropertyPair<string, string>(this, () => this.ViewModel.BannerMessageTitle, () => this.bannerTitleTextview.Text, ListStyle.Third, null, null),
                BindingExtensions.BindPropertyPair<string, string>(this, () => this.ViewModel.BannerActionButtonTitle, () => this.payOnlineButton.Text, ListStyle.Third, null, null),
                BindingExtensions.BindPropertyPair<bool, ViewStates>(this, () => this.ViewModel.CanAccessPayments, () => this.payOnlineButton.Visibility, ListStyle.First, false, false).ConvertSourceToTarget(canAccess => canAccess.ToGoneIfFalse()),
                BindingExtensions.BindPropertyPair<bool, ViewStates>(this, () => this.ViewModel.CanAccessPayments, () => this.paymentOptionsLayout.Visibility, ListStyle.First, false, false).ConvertSourceToTarget(canAccess => canAccess.ToGoneIfFalse()),
                BindingExtensions.BindProperty<bool>(this, () => this.ViewModel.ShowArrearsMessage, ListStyle.First, false, false).WhenSourceChanges(this.UpdateBannerVisibility),
            });

            // Waits for the first global layout, because SetupLayoutTransition needs the banner's
            // measured height and top position.
            if (bannerView?.ViewTreeObserver != null)
            {
                bannerView.ViewTreeObserver.GlobalLayout += OnBannerGlobalLayout;
            }
        }

        /// <summary>
        /// Detaches and clears the banner bindings.
        /// </summary>
        private void ReleaseOverlayBindings()
        {
            // Each binding is detached before the list is cleared, so none keeps updating its view
            // afterwards.
            foreach (var wrapper in this.wrappers)
            {
                wrapper.Detach();
            }

            this.wrappers.Clear();
        }

        /// <summary>
        /// Navigation command for Go to next step.
        /// </summary>
        /// <param name="goNext">Value indicating whether to move to the next step.</param>
        private void GoToNextStep(bool goNext)
        {
            // A false flag from the view model leaves the user on this step.
            if (!goNext)
            {
                return;
            }

            base.OnNextPressed();
        }

        /// <summary>
        /// Moves the co-ordinator layout below the screen, depending on the size of the Android screen.
        /// </summary>
        private void ModifyCoordinatorLayoutHeight()
        {
            // Uses the full screen height as Y so the overlay's top edge sits at the bottom of the
            // screen; on a 1920-pixel-tall screen it is placed at Y 1920.
            Point size = DisplayExtensions.GetActivityScreenSize(Activity);

            coordinatorLayoutYPosition = size.Y;

            coordinatorLayout.SetY(coordinatorLayoutYPosition);
        }

        /// <summary>
        /// Subscribes the view events.
        /// </summary>
        private void AttachTreatmentView()
        {
            // Both the list button and the view model's events are hooked here and unhooked in
            // DetachTreatmentView.
            newTreatmentButton.Click += NewTreatmentButton_Click;

            ViewModel.TreatmentList.CollectionChanged += TreatmentList_CollectionChanged;
            ViewModel.ProceedRequested += HandleProceedRequested;

            // The picker reads its current value through GetDateTime, that is from the view
            // model's TreatmentDate.
            DatePickerBinding.AttachDatePicker(this.treatmentDateField, this.GetDateTime, false, DateTime.Now.Date, null);

            // Rewrites the cost text with its coloured prefix after every change.
            treatmentCostField.AfterTextChanged += FormatCostField_AfterTextChanged;

            if (treatmentMedicareBenefitField != null)
            {
                treatmentMedicareBenefitField.AfterTextChanged += this.FormatMedicareBenefitField_AfterTextChanged;
            }

            // The edit view model's ValidationChanged events are routed into OnFieldValidated.
            var validatableModel = (ValidatableModel<TreatmentItemEditor2<T>>)this.ViewModel.AddEditTreatmentDetailsViewModel;

            if (validatableModel != null)
            {
                validatableModel.ValidationChanged += this.OnValidationChanged;
            }

            if (treatmentCostField != null)
            {
                // A currency filter is added to each present currency field here and removed in
                // DetachTreatmentView.
                DatePickerBinding.AddCurrencyFilter(treatmentCostField);
            }

            if (treatmentMedicareBenefitField != null)
            {
                DatePickerBinding.AddCurrencyFilter(treatmentMedicareBenefitField);
            }
        }

        /// <summary>
        /// Unsubscribes the view events.
        /// </summary>
        private void DetachTreatmentView()
        {
            // Undoes everything AttachTreatmentView subscribed, in roughly the same order.
            if (treatmentDateField != null)
            {
                DatePickerBinding.DetachDatePicker(treatmentDateField);
            }

            newTreatmentButton.Click -= NewTreatmentButton_Click;

            ViewModel.TreatmentList.CollectionChanged -= TreatmentList_CollectionChanged;
            ViewModel.ProceedRequested -= HandleProceedRequested;

            treatmentCostField.AfterTextChanged -= FormatCostField_AfterTextChanged;

            if (treatmentMedicareBenefitField != null)
            {
                treatmentMedicareBenefitField.AfterTextChanged -= this.FormatMedicareBenefitField_AfterTextChanged;
            }

            var validatableModel = (ValidatableModel<TreatmentItemEditor2<T>>)this.ViewModel.AddEditTreatmentDetailsViewModel;

            if (validatableModel != null)
            {
                validatableModel.ValidationChanged -= this.OnValidationChanged;
            }

            if (treatmentCostField != null)
            {
                DatePickerBinding.RemoveCurrencyFilter(treatmentCostField);
            }

            if (treatmentMedicareBenefitField != null)
            {
                DatePickerBinding.RemoveCurrencyFilter(treatmentMedicareBenefitField);
            }
        }

        /// <summary>
        /// Releases the delete button of a recycled treatment view.
        /// </summary>
        /// <param name="viewHolder">view holder.</param>
        private void OnTreatmentViewRecycled(RecyclerView.ViewHolder viewHolder)
        {
            // Set as the adapter's ViewHolderDisposingAction. It removes the delete handler that
            // CreateTreatmentViewHolder attached and disposes the button wrapper.
            if (viewHolder is not ChoiceViewHolder holder)
            {
                return;
            }

            ImageButton item = holder.FindView<ImageButton>(Resource.Id.item_context_menu_button);

            item.Click -= this.DeleteTreatmentButton_OnClick;
            item.Dispose();
        }

        /// <summary>
        /// Unpacks the event arguments: Title carries the property name, Message the error text,
        /// IsCancelable whether the user changed the field, and IsSelected the validity. The result
        /// is written back because OnFieldValidated can change it by ref.
        /// </summary>
        private void OnValidationChanged(object sender, PromptEventArgs e)
        {
            bool isValid = e.IsSelected;

            OnFieldValidated(e.Title, e.Message, e.IsCancelable, ref isValid);

            e.IsSelected = isValid;
        }

        /// <summary>
        /// Sets up the colours, decorations, adapter and swipe handling of the treatment list.
        /// </summary>
        private void SetupTreatmentList()
        {
            // Colours and the adapter need an Activity context; without one the list is left
            // unbuilt.
            if (this.Activity == null)
            {
                return;
            }

            this.validSectionColor = new Color(ContextCompat.GetColor(this.Activity, 2131100724));
            this.treatmentRowColor = new Color(ContextCompat.GetColor(this.Activity, 2131100795));
            this.arrearsRowColor = new Color(ContextCompat.GetColor(this.Activity, 2131099742));

            // Divider thickness is 2f converted with ToPixels, inset by the header's left and
            // right padding. Its colour for each position comes from GetSectionColor.
            this.recyclerViewDividerItemDecoration = new ColorfulDividerDecoration(this.Activity, 2f.ToPixels(), this.layout.PaddingLeft, this.layout.PaddingRight, PopDirection.Up);
            this.recyclerViewDividerItemDecoration.ColorSelector += new Func<int, Color>(this.GetSectionColor);
            this.treatmentsRecyclerView.AddItemDecoration(this.recyclerViewDividerItemDecoration);

            // The adapter is created over TreatmentList, with CreateTreatmentViewHolder building
            // rows and the subclass's BindTreatmentItem filling them.
            this.treatmentsAdapter = BindingExtensions.BindRecyclerViewFactory<T>(this.ViewModel.TreatmentList, this.CreateTreatmentViewHolder, this.BindTreatmentItem, null);
            this.treatmentsAdapter.ViewHolderDisposingAction = this.OnTreatmentViewRecycled;

            this.attentionSectionColor = new Color(ContextCompat.GetColor(this.Activity, 2131099740));

            this.treatmentsRecyclerView.SetLayoutManager(new LinearLayoutManager(this.Activity));
            this.treatmentsRecyclerView.SetAdapter(this.treatmentsAdapter);
            // A second decoration paints section backgrounds in the attention colour.
            this.treatmentsRecyclerView.AddItemDecoration(new SectionBackgroundDecoration(this.attentionSectionColor));

            // Attaches swipe handling for the list's rows, built around the same adapter.
            new ItemTouchHelper(new SwipeActionCallback<T, CartItemViewHolder>(this.Activity, this.treatmentsAdapter, 2131099740) { IsSwipeEnabled = true })
                .AttachToRecyclerView(this.treatmentsRecyclerView);

            // HasFixedSize is false because the list size changes as treatments are added and
            // removed.
            this.treatmentsRecyclerView.HasFixedSize = false;
            this.treatmentsAdapter.NotifyDataSetChanged();
        }

        private CartItemViewHolder CreateTreatmentViewHolder(ViewGroup parent, int viewType)
        {
            // The delete click handler is attached once when a holder is created, not on every
            // bind. BindTreatmentRow only swaps the tag.
            var holder = new CartItemViewHolder(this.LayoutInflater.Inflate(this.TreatmentItemLayoutId, parent, false));
            holder.FindView<ImageButton>(Resource.Id.item_context_menu_button).Click += this.DeleteTreatmentButton_OnClick;
            return holder;
        }

        /// <summary>
        /// async void because it is an event handler. Senders that are not image buttons, or
        /// buttons without a TreatmentTag, are ignored.
        /// </summary>
        private async void DeleteTreatmentButton_OnClick(object sender, EventArgs e)
        {
            if (sender is not ImageButton imageButton)
            {
                return;
            }

            if (imageButton.Tag is not TreatmentTag treatmentTag)
            {
                return;
            }

            await HandleDeleteTreatment(treatmentTag.Treatment);
        }

        private async Task HandleDeleteTreatment(T treatment)
        {
            // The sheet lists the positive actions followed by the negative action, with a
            // separate cancel action. It completes the TaskCompletionSource with the chosen
            // string.
            TaskCompletionSource<string> result = new TaskCompletionSource<string>();
            new ChoiceSheet(new List<string>(ViewModel.ContextMenuPositiveActions) { ViewModel.ContextMenuNegativeAction }.ToArray(), ViewModel.ContextMenuCancelAction, result).ShowNow(ChildFragmentManager, "Context Menu");

            var selectedAction = await result.Task;

            // The chosen action and treatment go to the view model. ShowOverlayForEdit is passed
            // so the view model can open the overlay in edit mode.
            ViewModel.ContextMenuActionSelectedCommand.Execute(new TreatmentSelection() { SelectedAction = selectedAction, Treatment = treatment, ShowAddEdit = ShowOverlayForEdit });
        }

        private void AddNewTreatment()
        {
            // AddItemCommand reports back through TreatmentAdded, which opens the overlay only
            // when told to.
            this.ViewModel.AddItemCommand.Execute(new Action<bool>(this.TreatmentAdded));
        }

        private Color GetSectionColor(int position)
        {
            // A position of -1 has no row and gets white.
            if (position == -1)
            {
                return Color.White;
            }

            T treatment = this.ViewModel.TreatmentList[position];

            // Only a row that is not in arrears and has a valid date gets the valid colour; a row
            // failing either test gets the attention colour.
            if (!treatment.InArrears && treatment.IsDateValid)
            {
                return this.validSectionColor;
            }

            return this.attentionSectionColor;
        }

        private void OnBannerGlobalLayout(object sender, EventArgs e)
        {
            if (bannerView?.ViewTreeObserver == null)
            {
                return;
            }

            // Unsubscribes on the first layout pass so the setup below is attempted once.
            bannerView.ViewTreeObserver.GlobalLayout -= OnBannerGlobalLayout;

            if (layoutTransitionSetupCompleted)
            {
                return;
            }

            SetupLayoutTransition();
        }

        /// <summary>
        /// Sets up the animations used when the banner appears and disappears.
        /// </summary>
        private void SetupLayoutTransition()
        {
            // The banner's measured height and top position decide the slide distance. With a
            // height of 200 and a top of 0, the banner slides between Y 0 and Y -200.
            int height = bannerView.MeasuredHeight;
            int top = bannerView.Top;

            // Pivot at the top-left corner, so transforms are anchored to the banner's origin.
            bannerView.PivotY = 0f;
            bannerView.PivotX = 0f;

            PropertyValuesHolder slideOut = PropertyValuesHolder.OfFloat("y", top, -height);
            PropertyValuesHolder fadeOut = PropertyValuesHolder.OfFloat("alpha", 1f, 0f);
            PropertyValuesHolder slideIn = PropertyValuesHolder.OfFloat("y", -height, top);
            PropertyValuesHolder fadeIn = PropertyValuesHolder.OfFloat("alpha", 0f, 1f);

            // If any values holder could not be created, the container keeps its default
            // transition behaviour.
            if (fadeOut == null || slideOut == null || slideIn == null || fadeIn == null)
            {
                return;
            }

            Animator disappearAnimator = ObjectAnimator.OfPropertyValuesHolder(bannerView, slideOut, fadeOut);
            disappearAnimator.SetDuration(150L);
            disappearAnimator.StartDelay = 0L;
            // Disappearing uses a linear interpolator and appearing uses a decelerating one, both
            // at 150 ms with no start delay.
            disappearAnimator.SetInterpolator(new LinearInterpolator());

            Animator appearAnimator = ObjectAnimator.OfPropertyValuesHolder(bannerView, slideIn, fadeIn);
            appearAnimator.SetDuration(150L);
            appearAnimator.StartDelay = 0L;
            appearAnimator.SetInterpolator(new DecelerateInterpolator());

            // Appearing and Disappearing animations apply to children of treatmentsContainer as
            // they are shown or hidden.
            LayoutTransition layoutTransition = new LayoutTransition();
            layoutTransition.SetAnimator(LayoutTransitionType.Appearing, appearAnimator);
            layoutTransition.SetAnimator(LayoutTransitionType.Disappearing, disappearAnimator);

            // The listener scrolls ContentScroll back to the top whenever a view starts appearing.
            transitionListener = new ScrollOnTransitionListener(ContentScroll);
            layoutTransition.AddTransitionListener(transitionListener);
            layoutTransition.SetDuration(150L);

            treatmentsContainer.LayoutTransition = layoutTransition;
            layoutTransitionSetupCompleted = true;
        }

        private View MemberSpinnerViewGetView(int position, CoveredPerson member, View convertView)
        {
            return this.GetMemberView(Resource.Layout.BravavelSpinnerItem, member, convertView);
        }

        private View MemberSpinnerDropDownViewGetView(int position, CoveredPerson member, View convertView)
        {
            return this.GetMemberView(Resource.Layout.BravavelDropDownItem, member, convertView);
        }

        private View GetMemberView(int layoutId, CoveredPerson member, View convertView)
        {
            if (convertView == null)
            {
                // A new view is inflated only when the spinner offers no view to reuse.
                convertView = this.Activity?.LayoutInflater.Inflate(layoutId, (ViewGroup)this.View, false);

                if (convertView != null)
                {
                    // The params are converted to AbsListView.LayoutParams so the spinner's list
                    // can lay out the row.
                    convertView.LayoutParameters = new AbsListView.LayoutParams(convertView.LayoutParameters);
                }
            }

            // Only rows whose root is a TextView receive the member's display name.
            if (convertView is TextView textView)
            {
                textView.Text = member.DisplayName;
            }

            return convertView;
        }

        private void NewTreatmentButton_Click(object sender, EventArgs e)
        {
            AddNewTreatment();
        }

        /// <summary>
        /// Method to dismiss overlay and hide keyboard.
        /// </summary>
        private void DismissOverlayAndHideKeyboard()
        {
            // The keyboard is hidden using the focused view's window token, or the fragment root's
            // token if nothing has focus.
            InputMethodManager imm = Activity?.GetSystemService(Context.InputMethodService)?.JavaCast<InputMethodManager>();

            if (imm != null)
            {
                IBinder windowToken = Activity.CurrentFocus?.WindowToken ?? View?.WindowToken;

                imm.HideSoftInputFromWindow(windowToken, HideSoftInputFlags.None);
            }

            // The overlay is hidden after the keyboard, whether or not an input manager was found.
            this.ShowAddEditOverlay(false);
        }

        /// <summary>
        /// Loads saved treatments.
        /// </summary>
        private void LoadSavedTreatments()
        {
            // With saved items the list container shows, the empty-state stub is hidden, and its
            // add button is released.
            if (ViewModel.TreatmentList != null && ViewModel.TreatmentList.Any())
            {
                if (bottomBarAddButton != null)
                {
                    bottomBarAddButton.Click -= NewTreatmentButton_Click;
                    bottomBarAddButton.Dispose();
                    bottomBarAddButton = null;
                }

                treatmentsContainer.Visibility = ViewStates.Visible;
                treatmentsBottomBarStub.Visibility = ViewStates.Gone;
                return;
            }

            // With no items the container is hidden and the stub shown; the first time it is
            // shown, the stub inflates its layout.
            treatmentsContainer.Visibility = ViewStates.Gone;
            treatmentsBottomBarStub.Visibility = ViewStates.Visible;

            // The previous button is unhooked and disposed before the lookup, so the click handler
            // is never attached twice.
            if (bottomBarAddButton != null)
            {
                bottomBarAddButton.Click -= NewTreatmentButton_Click;
                bottomBarAddButton.Dispose();
                bottomBarAddButton = null;
            }

            bottomBarAddButton = View?.FindViewById<Button>(Resource.Id.new_item_button);

            if (bottomBarAddButton != null)
            {
                bottomBarAddButton.Click += NewTreatmentButton_Click;
            }
        }

        private void FormatCostField_AfterTextChanged(object sender, AfterTextChangedEventArgs e)
        {
            this.FormatCurrencyField(sender as TextInputEditText, e);
        }

        private void FormatMedicareBenefitField_AfterTextChanged(object sender, AfterTextChangedEventArgs e)
        {
            this.FormatCurrencyField(sender as TextInputEditText, e);
        }

        private void FormatCurrencyField(TextInputEditText field, AfterTextChangedEventArgs e)
        {
            // A null field or a nested call made by the assignment below returns at once.
            if (field == null || isProgrammaticTextChange)
            {
                return;
            }

            isProgrammaticTextChange = true;

            // The current text loses the currency symbol and surrounding spaces, then gets the
            // coloured prefix back. Typing 2 after "$ 1" gives "$ 12", which becomes "12" and then
            // "$ 12" again.
            string costText = e?.Editable?.ToString();
            costText = costText?.Replace(culture.NumberFormat.CurrencySymbol, string.Empty);
            costText = costText?.Trim();

            field.TextFormatted = GetCostWithColor(costText);
            // The cursor goes to the end, because replacing the text would otherwise move it.
            field.SetSelection(field.Text?.Length ?? 0);

            isProgrammaticTextChange = false;
        }

        private void TreatmentCostField_AfterTextChanged(object sender, EventArgs e)
        {
            // Subscribed to TextChanged in OnResume. It sets the flag only when the field holds
            // exactly the prefix and nothing else.
            ViewModel.AddEditTreatmentDetailsViewModel.TreatmentCostFieldIsEmpty = treatmentCostField.Text == PreciousCurrencySymbol;
        }

        private void TreatmentList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Collection changes are ignored once the RecyclerView has been released.
            if (treatmentsRecyclerView == null)
            {
                return;
            }

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // GetLocalVisibleRect replaces the rectangle's contents and returns true when
                    // any part of the list is on screen; only then is the scroll view moved to the
                    // list's bottom.
                    var rect = new Rect();
                    ContentScroll.GetHitRect(rect);
                    if (treatmentsRecyclerView.GetLocalVisibleRect(rect))
                    {
                        ContentScroll.ScrollTo(0, treatmentsRecyclerView.Bottom);
                    }

                    // Added or removed items may switch between the list and the empty-state bar.
                    // Other collection actions leave the layout alone.
                    LoadSavedTreatments();

                    break;

                case NotifyCollectionChangedAction.Remove:
                    LoadSavedTreatments();

                    break;
            }
        }

        private SpannableString GetCostWithColor(string cost)
        {
            // The span covers only the symbol's characters, not the space. ExclusiveExclusive
            // keeps text typed at its edges out of the colour.
            SpannableString styledString = new SpannableString(preciousCurrencySymbol + " " + cost);
            styledString.SetSpan(foregroundColorSpan, 0, preciousCurrencySymbol.Length, SpanTypes.ExclusiveExclusive);
            return styledString;
        }

        private void HandleProceedRequested()
        {
            var current = Activity;

            if (current == null)
            {
                return;
            }

            // The pending changes are applied on the UI thread because they change the adapter and
            // its views.
            current.RunOnUiThread(this.ApplyPendingTreatmentChanges);
        }

        /// <summary>
        /// Shows or hides the add/edit overlay.
        /// </summary>
        /// <param name="show">If set to <c>true</c> show add/edit overylay.</param>
        /// <param name="update">If set to <c>true</c> the overlay edits an existing treatment.</param>
        private void ShowAddEditOverlay(bool show, bool update = false)
        {
            // Does nothing before the overlay has been found in OnCreateView.
            if (coordinatorLayout == null)
            {
                return;
            }

            DecelerateInterpolator interpolator = new DecelerateInterpolator();

            // Both the fade and the slide use the system's short animation time.
            int fadeDuration = Resources.GetInteger(Android.Resource.Integer.ConfigShortAnimTime);
            int translateDuration = Resources.GetInteger(Android.Resource.Integer.ConfigShortAnimTime);

            // Brings the overlay in front of the list so it draws on top.
            coordinatorLayout.BringToFront();

            if (show)
            {
                isEditingTreatment = update;
                showingOverlay = true;
                this.BeforeShowingAddEditOverlay();

                // The toolbar title, and which buttons show, depend on whether an existing
                // treatment is being edited: Add shows for a new one, the edit buttons for an
                // existing one.
                ToolbarTitle = GetString(update ? 2131952251 : 2131951783);
                addTreatmentsButton.Visibility = update ? ViewStates.Gone : ViewStates.Visible;
                editButtonsLayout.Visibility = update ? ViewStates.Visible : ViewStates.Gone;

                coordinatorLayout.Visibility = ViewStates.Visible;

                // AlphaBy adds to the current alpha. After HandleFadeOutEvent has set alpha to 0,
                // this lands it at 1.
                ViewPropertyAnimator animate = coordinatorLayout?.Animate()?.SetDuration(fadeDuration)?.AlphaBy(1);
                animate?.Start();

                // View.Animate returns the view's single ViewPropertyAnimator, so the slide to Y
                // translation 0 joins the fade. AfterShowingAddEditOverlay runs when the animation
                // ends.
                ViewPropertyAnimator animateView = coordinatorLayout?.Animate();
                ViewPropertyAnimator animateViewDuration = animateView?.TranslationY(0);
                ViewPropertyAnimator setDurationAnimateView = animateViewDuration?.SetDuration(translateDuration);
                ViewPropertyAnimator decelerateInterpolatorViewAnimation = setDurationAnimateView?.SetInterpolator(interpolator);
                decelerateInterpolatorViewAnimation?.WithEndAction(new Java.Lang.Runnable(AfterShowingAddEditOverlay));

                // The payment bar is hidden while the overlay is open and shown again by
                // HandleFadeOutEvent.
                paymentLayout.Visibility = ViewStates.Gone;
            }
            else
            {
                this.showingOverlay = false;
                this.isEditingTreatment = false;

                this.ToolbarTitle = this.GetString(2131951946);

                // The hide path slides the overlay back to the off-screen Y and fades by -1.
                // HandleFadeOutEvent then finishes the hide.
                var animateView = this.coordinatorLayout.Animate();
                var animateViewDuration = animateView?.SetDuration(translateDuration);

                var coordinatorLayoutNegative = animateViewDuration?.TranslationY(this.coordinatorLayoutYPosition);
                coordinatorLayoutNegative?.Start();

                ViewPropertyAnimator animateNegative = coordinatorLayout.Animate();
                ViewPropertyAnimator animateDurationNegative = animateNegative?.SetDuration(fadeDuration);
                ViewPropertyAnimator animateAlphaNegative = animateDurationNegative?.AlphaBy(-1);
                animateAlphaNegative?.WithEndAction(new Java.Lang.Runnable(this.HandleFadeOutEvent));
            }

            // Refreshes the toolbar in every case, including when the title did not change and the
            // setter skipped its own update.
            this.UpdateToolbar();
        }

        private void UpdateToolbar()
        {
            // Only a ContactsActivity host gets the refresh; it reads the title and overlay state
            // from this fragment.
            ContactsActivity navigationService = this.Activity as ContactsActivity;

            if (navigationService == null)
            {
                return;
            }

            navigationService.UpdateToolbar(this);
        }

        /// <summary>
        /// Cancels a pending update, or hides the overlay when adding.
        /// </summary>
        private void DismissOverlay()
        {
            // During an edit, CancelUpdateCommand runs first and then closes the overlay through
            // the keyboard-hiding callback.
            if (isEditingTreatment)
            {
                this.ViewModel.AddEditTreatmentDetailsViewModel.CancelUpdateCommand.Execute(new Action(this.DismissOverlayAndHideKeyboard));
                return;
            }

            this.ShowAddEditOverlay(false, false);
        }

        private string ConvertDateToString(DateTime? date)
        {
            // A missing date shows as empty text.
            if (!date.HasValue)
            {
                return string.Empty;
            }

            return this.dateFormatterLazy.Value.FormatDate(date.Value, DateFormat2.Short);
        }

        private DateTime? ConvertStringToDate(string date)
        {
            return this.dateFormatterLazy.Value.ToDateTime(date, DateFormat2.Short);
        }

        private Java.Lang.ICharSequence ConvertCostToString(decimal cost)
        {
            // A zero cost shows as the prefix alone; 12.5 shows as "$ 12.5" in the en-AU culture.
            return this.GetCostWithColor(cost == decimal.Zero ? string.Empty : cost.ToString(this.culture));
        }

        private Java.Lang.ICharSequence ConvertMedicareBenefitToString(decimal? medicareBenefit)
        {
            // A missing benefit shows as the prefix alone.
            return this.GetCostWithColor(medicareBenefit.HasValue ? medicareBenefit.Value.ToString(this.culture) : string.Empty);
        }

        private string ConvertTotalCostToString(decimal totalCost)
        {
            return totalCost.ToString("C", culture);
        }

        /// <summary>
        /// Method to update member information in overlay.
        /// </summary>
        private void UpdateTreatmentMemberFromViewModelTreatmentMember()
        {
            // Returns when the spinner already shows the view model's member, which stops the
            // spinner-to-view-model binding from echoing back.
            var memberIndex = this.ViewModel.AddEditTreatmentDetailsViewModel.MembersList.IndexOf(this.ViewModel.AddEditTreatmentDetailsViewModel.TreatmentMember);
            if (this.treatmentMemberField.SelectedItemPosition == memberIndex)
            {
                return;
            }

            this.treatmentMemberField.SetSelection(memberIndex, false);
        }

        /// <summary>
        /// Method to update the viewmodel treatment member from the selected member.
        /// </summary>
        private void UpdateViewModelTreatmentMemberFromTreatmentMember()
        {
            // -1 means the spinner has nothing selected, so the view model's member is left as it
            // is.
            if (this.treatmentMemberField.SelectedItemPosition == -1)
            {
                return;
            }

            this.ViewModel.AddEditTreatmentDetailsViewModel.TreatmentMember = this.ViewModel.AddEditTreatmentDetailsViewModel.MembersList[this.treatmentMemberField.SelectedItemPosition];
        }

        private void UpdateBannerStubVisibility()
        {
            if (this.bannerStub == null)
            {
                return;
            }

            // The stub becomes visible, and inflates the first time, only when the arrears message
            // is on and payments can be accessed.
            this.bannerStub.Visibility = (this.ViewModel.ShowArrearsMessage && this.ViewModel.CanAccessPayments).ToGoneIfFalse();
        }

        private void UpdateBannerVisibility()
        {
            // Applies the same test to the inflated banner after the stub has been replaced.
            this.bannerView.Visibility = (this.ViewModel.ShowArrearsMessage && this.ViewModel.CanAccessPayments).ToGoneIfFalse();
        }

        private DateTime? GetDateTime()
        {
            return this.ViewModel.AddEditTreatmentDetailsViewModel.TreatmentDate;
        }

        /// <summary>
        /// Shows the overlay for editing a treatment.
        /// </summary>
        private void ShowOverlayForEdit()
        {
            // Passed to the view model in HandleDeleteTreatment; true for both arguments opens the
            // overlay in edit mode.
            this.ShowAddEditOverlay(true, true);
        }

        /// <summary>
        /// Performs the tasks after a treatment is added.
        /// </summary>
        /// <param name="toAdd">Flag to indicate whether to add a treatment.</param>
        private void TreatmentAdded(bool toAdd)
        {
            // Callback from AddItemCommand; a false flag leaves the overlay closed.
            if (!toAdd)
            {
                return;
            }

            this.ShowAddEditOverlay(true);

            // No current member, or one not found in MembersList, selects index 0, the first
            // member.
            int memberIndex = this.ViewModel.AddEditTreatmentDetailsViewModel.TreatmentMember == null ? 0 : this.ViewModel.AddEditTreatmentDetailsViewModel.MembersList.IndexOf(this.ViewModel.AddEditTreatmentDetailsViewModel.TreatmentMember);

            if (memberIndex == -1)
            {
                memberIndex = 0;
            }

            var selectSpinner = treatmentMemberField;

            if (selectSpinner == null)
            {
                return;
            }

            // false turns off the selection animation.
            selectSpinner.SetSelection(memberIndex, false);
        }

        private void ApplyPendingTreatmentChanges()
        {
            // Commits removals the adapter is still holding before the step proceeds.
            if (treatmentsAdapter.PendingCount > 0)
            {
                treatmentsAdapter.RemoveAllPending();
            }
        }

        private void HandleFadeOutEvent()
        {
            if (coordinatorLayout == null)
            {
                return;
            }

            // Alpha is reset to 0 so the next show's AlphaBy(1) ends at full opacity. The overlay
            // is then removed from layout.
            coordinatorLayout.Alpha = 0f;
            coordinatorLayout.Visibility = ViewStates.Gone;
            paymentLayout.Visibility = ViewStates.Visible;
            HideKeyboard();
            // Gives the list back to accessibility services and moves their focus to it.
            treatmentsContainer.ImportantForAccessibility = ImportantForAccessibility.Auto;
            treatmentsRecyclerView?.SendAccessibilityEvent(EventTypes.ViewFocused);
        }

        /// <summary>
        /// Scrolls the content back to the top when a view appears in the layout transition.
        /// </summary>
        private class ScrollOnTransitionListener : Java.Lang.Object, LayoutTransition.ITransitionListener
        {
            /// <summary>
            /// A weak reference, so the listener held by the LayoutTransition does not keep the
            /// scroll view alive.
            /// </summary>
            private readonly WeakReference<ScrollView> weakScrollView;

            public ScrollOnTransitionListener(ScrollView scrollView)
            {
                this.weakScrollView = new WeakReference<ScrollView>(scrollView);
            }

            /// <summary>
            /// Constructor used by the Xamarin.Android runtime; it leaves the weak reference unset.
            /// </summary>
            public ScrollOnTransitionListener(IntPtr javaReference, JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }

            public void EndTransition(LayoutTransition transition, ViewGroup container, View view, [GeneratedEnum] LayoutTransitionType transitionType)
            {
            }

            public void StartTransition(LayoutTransition transition, ViewGroup container, View view, [GeneratedEnum] LayoutTransitionType transitionType)
            {
                // Only Appearing transitions scroll, and only while the scroll view is still
                // alive.
                if (transitionType == LayoutTransitionType.Appearing && this.weakScrollView.TryGetTarget(out ScrollView scrollView))
                {
                    scrollView.ScrollTo(0, 0);
                }
            }
        }

        /// <summary>
        /// Holds a treatment as a view tag.
        /// </summary>
        private class TreatmentTag : Java.Lang.Object
        {
            /// <summary>
            /// View.Tag takes a Java object, so the treatment is wrapped in this Java.Lang.Object
            /// subclass.
            /// </summary>
            private readonly T treatment;

            public TreatmentTag(T treatment)
            {
                this.treatment = treatment;
            }

            /// <summary>
            /// Constructor used by the Xamarin.Android runtime; it leaves the treatment unset.
            /// </summary>
            public TreatmentTag(IntPtr javaReference, JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }

            public T Treatment => this.treatment;
        }
    }
}
