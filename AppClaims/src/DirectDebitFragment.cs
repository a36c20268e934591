/*
 * Runs the screen where a user sets up direct debit collection: they choose a payment frequency
 * from a spinner, pick the next debit date and may see a catch-up payment notice, while bank
 * account and credit card tabs come from a pager adapter. OnCreateView inflates the layout and
 * caches the widgets. OnViewCreated restores state from the saved bundle and then from a one-shot
 * navigation parameter. AttachBindings links view model properties to those widgets, so later
 * changes flow through handlers such as PopulateFrequencySpinner, OnFrequencySelected and
 * SetupNextDebitDatePicker. The toolbar back handler is added in OnResume and removed in OnPause,
 * and ReleaseAndroidReferences disposes the cached widgets and sets their fields to null.
 */
namespace App.Claims;

using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.Widget;

using Autofac;

using Google.Android.Material.TextField;

using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;

using System;
using System.Linq;

    /// <summary>
    /// Fragment for setting up the direct debit payment collection details.
    /// </summary>
    public class DirectDebitFragment : TabbedFragment<DirectDebitSetupViewModel>
    {
        private const string HasDirectDebitKey = "payments.directdebit.hasdirectdebit";
        private const string FrequencyKey = "payments.directdebit.frequency";
        private const string NextDebitDateKey = "payments.directdebit.nextdebitdate";
        /// <summary>
        /// Threshold used by CreateFrequencyAmountView: an amount above it is shown as currency
        /// text, and an amount equal to it shows a fixed string resource instead.
        /// </summary>
        private const decimal NoAmount = 0m;

        /// <summary>
        /// Both services are resolved from the container only on the first access to Value, so
        /// neither constructor touches the container itself.
        /// </summary>
        private readonly System.Lazy<IDateFormatter> dateFormatter;
        private readonly System.Lazy<IParameterStore> parameterStore;
        private AndroidX.AppCompat.Widget.Toolbar toolbar;
        private AndroidX.AppCompat.Widget.AppCompatSpinner frequencySpinner;
        private Google.Android.Material.TextField.TextInputEditText nextDebitDateEditText;
        private TextView nextDebitDateHintText;
        private Android.Views.View catchUpPaymentContainer;
        private TextView catchUpPaymentHeaderText;
        private TextView catchUpPaymentBodyText;
        private BottomButtonBar bottomButtonBar;
        /// <summary>
        /// Stays false until OnFrequencySelected has run once, so the selection made while the
        /// spinner is first filled updates the view model without logging a screen view.
        /// </summary>
        private bool isFrequencyInitialized;

        #region Properties

        /// <inheritdoc/>
        protected override string SelectedTabIndexKey => StringTable3.Get(13022);

        #endregion

        /// <summary>
        ///   Initializes a new instance of the
        ///   <see cref = "DirectDebitFragment" /> class.
        /// </summary>
        public DirectDebitFragment()
            : base()
        {
            this.dateFormatter = new System.Lazy<IDateFormatter>(() => ContainerBootstrap.Container.Resolve<IDateFormatter>());
            this.parameterStore = new System.Lazy<IParameterStore>(() => ContainerBootstrap.Container.Resolve<IParameterStore>());
        }

        /// <summary>
        ///   Initializes a new instance of the
        ///   <see cref = "DirectDebitFragment" /> class from a native handle.
        /// </summary>
        /// <param name="javaReference">Native handle.</param>
        /// <param name="transfer">Handle ownership.</param>
        public DirectDebitFragment(nint javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            // Same lazy setup as the default constructor, so both construction paths reach the
            // services in the same way.
            this.dateFormatter = new System.Lazy<IDateFormatter>(() => ContainerBootstrap.Container.Resolve<IDateFormatter>());
            this.parameterStore = new System.Lazy<IParameterStore>(() => ContainerBootstrap.Container.Resolve<IParameterStore>());
        }

        /// <inheritdoc cref="AndroidX.Fragment.App.Fragment.OnCreateView(LayoutInflater, ViewGroup, Bundle)" />
        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.DirectDebitLayout, container, false);

            // Inflate can yield null, and then FindViews is skipped and every cached widget field
            // stays null.
            if(!(view is null))
            {
                FindViews(view);
            }

            return view;
        }

        /// <inheritdoc/>
        public override void OnResume()
        {
            base.OnResume();
            // Subscribed on each resume and removed again in OnPause, so the handler is attached
            // once per visible period instead of piling up.
            toolbar.NavigationClick += OnToolbarNavigationClick;
        }

        /// <inheritdoc/>
        public override void OnPause()
        {
            // The keyboard is hidden before the fragment pauses, while Activity is still there to
            // supply the window token.
            HideKeyboard();
            var vm = ViewModel;
            {
                // Both steps are null-conditional, so a missing view model or card view model
                // simply skips cancelling the expiry timer.
                vm?.CreditCardViewModel?.CancelExpiryTimer();
            }

            var maskedEditText = nextDebitDateEditText;
            if(!(maskedEditText is null))
            {
                // The picker is detached while the fragment is off screen, and only
                // SetupNextDebitDatePicker attaches it again.
                DatePickerBinding.DetachDatePicker(maskedEditText);
            }

            toolbar.NavigationClick -= OnToolbarNavigationClick;

            base.OnPause();
        }

        /// <inheritdoc cref="AndroidX.Fragment.App.Fragment.OnViewCreated(View, Bundle)" />
        public override void OnViewCreated(Android.Views.View view, Android.OS.Bundle savedInstanceState)
        {
            var result = false;
            var dateTime = default(System.DateTime);

            base.OnViewCreated(view, savedInstanceState);

            // A bundle exists only when the fragment is being recreated, and the analytics screen
            // name is then refreshed to match the restored direct debit state.
            if(!(savedInstanceState is null))
            {
                ViewModel.SelectedTabIndex = savedInstanceState.GetInt(SelectedTabIndexKey);
                ViewModel.ApplyDirectDebitState(savedInstanceState.GetBoolean(StringTable3.Get(12915)));
                ScreenName = ViewModel.AnalyticsPageStateId;
                // The stored int is cast back to the frequency enum, and a key missing from the
                // bundle reads as 0.
                ViewModel.SelectedFrequency = (Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.PaymentFrequencyType)savedInstanceState.GetInt(StringTable3.Get(12946));
                // If parsing fails, no date is restored and the next debit date is left empty.
                ViewModel.NextDebitDate = System.DateTime.TryParse(savedInstanceState.GetString(StringTable3.Get(12887)), out dateTime) ? dateTime : null;
            }

            SetupToolbar();
            // The parameter is removed from the store as it is read, so it applies only once. Only
            // a bool payload is used, and anything else falls through the switch. Because this
            // runs after the bundle restore, a bool parameter overrides the restored direct debit
            // state.
            var navigationParameter = parameterStore.Value.GetAndRemoveParameter(Activity?.Intent);
            switch(navigationParameter)
            {
                case bool:
                    result = (bool)navigationParameter;
                    ViewModel.ApplyDirectDebitState(result);
                    ScreenName = ViewModel.AnalyticsPageStateId;
                    break;
            }

            if(!(bottomButtonBar is null))
            {
                // The bottom bar's primary action runs OnReviewTapped, which executes the view
                // model's review command.
                bottomButtonBar.PrimaryClick = new ActionCommand(OnReviewTapped, false);
            }
        }

        /// <inheritdoc/>
        public override void OnActivityCreated(Android.OS.Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // A host other than MainActivity returns here and gets no support action bar and no
            // title from this method.
            if(!(this.Activity is MainActivity mainActivity))
            {
                return;
            }

            // SetupToolbar already set the icon and description. Repeating them here alongside the
            // title keeps the toolbar complete once the activity exists.
            mainActivity.SetSupportActionBar(toolbar);
            toolbar.SetNavigationIcon(Resource.Drawable.ic_back);
            toolbar.SetNavigationContentDescription(2131951708);
            toolbar.SetTitle(2131952938);
        }

        /// <inheritdoc cref="AndroidX.Fragment.App.Fragment.OnSaveInstanceState(Bundle)" />
        public override void OnSaveInstanceState(Android.OS.Bundle savedInstanceState)
        {
            // Nothing is saved when there is no view model. A null NextDebitDate turns into an
            // empty string through ToString, and on restore TryParse fails on it, so the date
            // comes back as null.
            if(!(ViewModel is null))
            {
                savedInstanceState.PutBoolean(StringTable3.Get(12915), ViewModel.HasDirectDebitSetup);
                savedInstanceState.PutInt(StringTable3.Get(13749), (int)ViewModel.SelectedFrequency);
                savedInstanceState.PutString(StringTable3.Get(13718), ViewModel.NextDebitDate.ToString());
            }

            base.OnSaveInstanceState(savedInstanceState);
        }

        /// <inheritdoc/>
        protected override void ReleaseAndroidReferences()
        {
            // Each cached widget is disposed and its field cleared, and the null-conditional calls
            // cover widgets that FindViews never found.
            toolbar?.Dispose();
            toolbar = null;
            bottomButtonBar?.Dispose();
            bottomButtonBar = null;
            nextDebitDateEditText?.Dispose();
            nextDebitDateEditText = null;
            nextDebitDateHintText?.Dispose();
            nextDebitDateHintText = null;
            catchUpPaymentContainer?.Dispose();
            catchUpPaymentContainer = null;
            catchUpPaymentHeaderText?.Dispose();
            catchUpPaymentHeaderText = null;
            catchUpPaymentBodyText?.Dispose();
            catchUpPaymentBodyText = null;

            if(!(frequencySpinner is null))
            {
                // The spinner's adapter is cleared before disposal so the spinner no longer refers
                // to the adapter built in PopulateFrequencySpinner.
                frequencySpinner.Adapter = null;
                frequencySpinner.Dispose();
                frequencySpinner = null;
            }
        }

        /// <inheritdoc/>
        protected override void AttachBindings()
        {
            // Each binding is registered with the fragment, and a WhenChanged handler runs
            // whenever its view model property changes. Here a change to HasDirectDebitSetup swaps
            // the toolbar title.
            this.RegisterBinding(BindingExtensions.BindProperty(this, () => ViewModel.HasDirectDebitSetup, ListStyle.First, false, false).WhenChanged(UpdateTitle));
            this.RegisterBinding(BindingExtensions.BindProperty(this, () => ViewModel.PaymentFrequencyDisplayText, ListStyle.First, null, null).WhenChanged(SelectCurrentFrequency));
            // When the options array is replaced, the spinner adapter is rebuilt and the current
            // frequency is selected again.
            this.RegisterBinding(BindingExtensions.BindProperty(this, () => ViewModel.FrequencyOptions, ListStyle.First, null, null).WhenChanged(PopulateFrequencySpinner));
            // The spinner position is watched through its item-selected event, and every change is
            // pushed to the view model by OnFrequencySelected.
            this.RegisterBinding(BindingFactory.Create(this, () => frequencySpinner.SelectedItemPosition, ListStyle.First, 0, 0).ObserveEvent<Android.Widget.AdapterView.ItemSelectedEventArgs>(StringTable3.Get(13643)).WhenChanged(OnFrequencySelected));
            // The date is bound in both directions: the view model value is formatted into the
            // text box as ISO, and text in the box is parsed back with the same format.
            this.RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.NextDebitDate, () => nextDebitDateEditText.Text, ListStyle.Fourth, default(System.DateTime?), default(System.DateTime?)).ConvertSourceToTarget(FormatNextDebitDate).ConvertTargetToSource(ParseNextDebitDate));
            this.RegisterBinding(BindingExtensions.BindProperty(this, () => ViewModel.IsCatchUpPaymentEnabled, ListStyle.First, false, false).WhenChanged(UpdateCatchUpPaymentVisibility));
            this.RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.CatchUpPaymentHeaderText, () => catchUpPaymentHeaderText.Text, ListStyle.Third, null, null));
            this.RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.CatchUpPaymentBodyText, () => catchUpPaymentBodyText.Text, ListStyle.Third, null, null));
            // When the catch-up notice is enabled, its content description joins the header and
            // body text, and it is empty otherwise.
            this.RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.IsCatchUpPaymentEnabled, () => catchUpPaymentContainer.ContentDescription, ListStyle.First, false, false).ConvertSourceToTarget(BuildCatchUpPaymentDescription));
            this.RegisterBinding(BindingExtensions.BindProperty(this, () => ViewModel.InitialDate, ListStyle.First, default(System.DateTime?), default(System.DateTime?)).WhenChanged(SetupNextDebitDatePicker));
            // The base bindings are attached only after all of this fragment's bindings have been
            // registered.
            base.AttachBindings();
        }

        /// <inheritdoc/>
        protected override void SetAdapter()
        {
            // The pager tabs get their data from the bank account and credit card view models.
            PagerAdapter = new CardPagerAdapter(this, ViewModel.BankAccountViewModel, ViewModel.CreditCardViewModel);
        }

        /// <inheritdoc/>
        protected override void OnFieldValidated(string fieldType, string? errorMessage, bool containsProcessedMessage, ref bool result)
        {
        }

        /// <summary>
        /// The method handles the view for the spinner.
        /// </summary>
        /// <param name="index">Item index.</param>
        /// <param name="item">Item.</param>
        /// <param name="convertView">View.</param>
        /// <returns>View.</returns>
        private Android.Views.View CreateFrequencyCheckedView(int index, ScheduledPaymentAmount? item, Android.Views.View? convertView)
        {
            // A recycled view is reused, and its text is set again for the current item.
            if(convertView is null)
            {
                // The parent is passed with attachToRoot false, so the row takes its layout params
                // from the parent while the spinner itself attaches it.
                convertView = LayoutInflater.Inflate(Resource.Layout.BravavelDropDownMultiTextSpinnerItemUplifted, (ViewGroup)View, false);
            }
            var textView = convertView?.FindViewById<CheckedTextView>(Resource.Id.selected_primary_text);

            if (!(textView is null))
            {
                // A null item or a null frequency leaves the row text null.
                textView.Text = item?.PaymentFrequency?.GetPaymentFrequencyName();
            }

            return convertView;
        }

        /// <summary>
        /// The method handles the view for the spinner.
        /// </summary>
        /// <param name="index">Item index.</param>
        /// <param name="item">Item.</param>
        /// <param name="convertView">View.</param>
        /// <returns>View.</returns>
        private Android.Views.View CreateFrequencyAmountView(int index, ScheduledPaymentAmount? item, Android.Views.View? convertView)
        {
            // Same reuse rule as the checked view: a new row is inflated only when none is recycled.
            if (convertView is null)
            {
                convertView = LayoutInflater.Inflate(Resource.Layout.BravavelDropDownMultiTextItemUplifted, (ViewGroup)View, false);
            }
            var textView = convertView?.FindViewById<TextView>(Resource.Id.primary_text);

            if (!(textView is null))
            {
                textView.Text = item?.PaymentFrequency?.GetPaymentFrequencyName();
            }

            var taxTextView = convertView?.FindViewById<TextView>(Resource.Id.secondary_text);

            if (!(taxTextView is null))
            {
                // Secondary text is chosen in this order. An amount of 12.50 shows currency text.
                // An Unknown frequency with a null or zero amount shows nothing. Any other null or
                // zero amount shows the fixed string resource. A negative amount reaches the last
                // branch and shows nothing.
                if(item is not null && item.Amount > NoAmount)
                {
                    taxTextView.Text = item?.Amount?.ToClaimUnitText(UnitType.Dollar);
                }
                else if (item?.PaymentFrequency == PaymentFrequencyType.Unknown)
                {
                    taxTextView.Text = string.Empty;
                }
                else if ((item is not null && item?.Amount is not null && item?.Amount == NoAmount) || !item.Amount.HasValue)
                {
                    taxTextView.Text = GetString(2131952207);
                }
                else
                {
                    taxTextView.Text = string.Empty;
                }
            }

            return convertView;
        }

        /// <summary>
        /// Populates the spinner with options.
        /// </summary>
        private void PopulateFrequencySpinner()
        {
            if(!(frequencySpinner is null) && !(ViewModel?.FrequencyOptions is null))
            {
                // The adapter is built from the current options array together with both row
                // factories, and then the view model's selection is applied to it.
                this.frequencySpinner.Adapter = (ISpinnerAdapter)BindingExtensions.BindItemsList(ViewModel.FrequencyOptions, CreateFrequencyCheckedView, CreateFrequencyAmountView);
                SelectCurrentFrequency();
            }
        }

        /// <summary>
        /// Sets the selected item in the spinner.
        /// </summary>
        private void SelectCurrentFrequency()
        {
            // Returns when FrequencyOptions is null, because the conditional expression turns the
            // null check around.
            if(!((ViewModel.FrequencyOptions is null) ? false : true))
            {
                return;
            }

            // The first option whose frequency equals SelectedFrequency is looked up. When none
            // matches, IndexOf returns -1 and the spinner keeps its current position.
            var item = ViewModel.FrequencyOptions.FirstOrDefault(IsSelectedFrequency);
            var index = Array.IndexOf(ViewModel.FrequencyOptions, item);

            if(index > -1)
            {
                this.frequencySpinner.SetSelection(index);
            }
        }

        /// <summary>
        /// Applies the frequency chosen in the spinner.
        /// </summary>
        private void OnFrequencySelected()
        {
            // A negative position means nothing is selected, so the view model is left unchanged.
            if(this.frequencySpinner.SelectedItemPosition < 0)
            {
                return;
            }

            if(!((ViewModel.FrequencyOptions is null) ? false : true))
            {
                return;
            }

            // The spinner position indexes the same array the adapter was built from in
            // PopulateFrequencySpinner.
            var item = ViewModel.FrequencyOptions[frequencySpinner.SelectedItemPosition];

            // A missing amount is stored as zero, so the price never becomes null.
            ViewModel.PaymentFrequencyPrice = item.Amount ?? 0.0m;
            ViewModel.SelectedFrequency = item.PaymentFrequency;

            // The first call only records the selection, and every later call also logs a screen
            // view.
            if(!this.isFrequencyInitialized)
            {
                this.isFrequencyInitialized = true;
                return;
            }

            ViewModel.LogDirectDebitScreenView();
        }

        /// <summary>
        /// Build out the view.
        /// </summary>
        private void FindViews(Android.Views.View view)
        {
            // The base view binding runs first. Any id missing from the layout leaves its field
            // null.
            BindViews(view);
            toolbar = view?.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.app_toolbar);
            frequencySpinner = view?.FindViewById<AndroidX.AppCompat.Widget.AppCompatSpinner>(Resource.Id.frequency_spinner);
            nextDebitDateEditText = view?.FindViewById<Google.Android.Material.TextField.TextInputEditText>(Resource.Id.next_direct_date_edittext);
            nextDebitDateHintText = view?.FindViewById<TextView>(Resource.Id.next_debit_info_label);
            catchUpPaymentContainer = view?.FindViewById<Android.Views.View>(Resource.Id.payment_manage_catchup_payment_view);
            catchUpPaymentHeaderText = view?.FindViewById<TextView>(Resource.Id.payment_manage_catchup_payment_header);
            catchUpPaymentBodyText = view?.FindViewById<TextView>(Resource.Id.payment_manage_catchup_payment_body);
            bottomButtonBar = view?.FindViewById<BottomButtonBar>(Resource.Id.bottom_button_bar);
        }

        /// <param name="sender">sender.</param>
        /// <param name="e">e.</param>
        private void OnToolbarNavigationClick(object sender, AndroidX.AppCompat.Widget.Toolbar.NavigationClickEventArgs e) => ViewModel.BackCommand.Execute(null);

        /// <summary>
        /// Sets up the toolbar.
        /// </summary>
        private void SetupToolbar()
        {
            // Called from OnViewCreated. The icon and description are set even when the host is
            // not MainActivity.
            if(this.Activity is MainActivity mainActivity)
            {
                mainActivity.SetSupportActionBar(toolbar);
            }

            toolbar.SetNavigationIcon(Resource.Drawable.ic_back);
            toolbar.SetNavigationContentDescription(2131951708);
        }

        /// <summary>
        /// Handles clearing focus to ensure validation and other UI components behave as expected.
        /// </summary>
        private void HideKeyboard()
        {
            // The token comes from the focused view, or from the decor view when nothing has
            // focus, so the keyboard can still be dismissed.
            IBinder? windowToken = (Activity as Activity)?.Window?.CurrentFocus?.WindowToken;
            if(windowToken is null)
            {
                windowToken = (Activity as Activity)?.Window?.DecorView.WindowToken;
            }

            // Without an input method manager the method returns without hiding anything.
            InputMethodManager? inputMethodManager = Activity?.GetSystemService(StringTable3.Get(13580))?.JavaCast<InputMethodManager>();
            if((inputMethodManager is null) ? true : false)
            {
                return;
            }

            inputMethodManager.HideSoftInputFromWindow(windowToken, HideSoftInputFlags.None);
        }
        private void OnReviewTapped() => ViewModel.ReviewTappedCommand.Execute(null);
        /// <summary>
        /// One of two title resources is chosen depending on whether direct debit is already set
        /// up.
        /// </summary>
        private void UpdateTitle() =>
            this.toolbar.SetTitle(ViewModel.HasDirectDebitSetup ? 2131952653 : 2131953507);
        /// <summary>
        /// A null date shows as empty text, and any other date is formatted in the ISO format that
        /// ParseNextDebitDate expects.
        /// </summary>
        private string FormatNextDebitDate(System.DateTime? x) => x.HasValue ? this.dateFormatter.Value.FormatDate(x.Value, DateFormat2.Iso) : string.Empty;
        private System.DateTime? ParseNextDebitDate(string x) =>
                this.dateFormatter.Value.ToDateTime(x, DateFormat2.Iso);
        private void UpdateCatchUpPaymentVisibility()
        {
            // The hint and the catch-up container are never shown together: enabling catch-up
            // hides the hint and shows the container.
            this.nextDebitDateHintText.Visibility = ViewModel.IsCatchUpPaymentEnabled ? ViewStates.Gone : ViewStates.Visible;
            this.catchUpPaymentContainer.Visibility = ViewModel.IsCatchUpPaymentEnabled ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// The header and body are joined with a separator from the string table.
        /// </summary>
        private string BuildCatchUpPaymentDescription(bool x) =>
                x ? $"{ViewModel.CatchUpPaymentHeaderText}{StringTable3.Get(13540)}{ViewModel.CatchUpPaymentBodyText}" : string.Empty;

        private void SetupNextDebitDatePicker()
        {
            // Nothing happens until InitialDate has a value. The picker is detached first, so a
            // repeated InitialDate change replaces the picker instead of adding a second one.
            if(ViewModel.InitialDate is not null)
            {
                if(!(this.nextDebitDateEditText is null))
                {
                    DatePickerBinding.DetachDatePicker(this.nextDebitDateEditText);
                }

                if(!(this.nextDebitDateEditText is null))
                {
                    // The picker reads the current date through GetNextDebitDate. It also receives
                    // PaymentDate and, as a further date, CoveredUntilDate or InitialDate when
                    // CoveredUntilDate is null.
                    DatePickerBinding.AttachDatePickerWithFormat(this.nextDebitDateEditText, GetNextDebitDate, DateFormat2.Iso, false, ViewModel.PaymentDate, ViewModel.CoveredUntilDate ?? ViewModel.InitialDate);
                }
            }
        }

        /// <summary>
        /// Passed as a delegate, so the picker always reads the view model's current value rather
        /// than a copy taken at attach time.
        /// </summary>
        private System.DateTime? GetNextDebitDate() => ViewModel.NextDebitDate;

        /// <summary>
        /// Predicate for SelectCurrentFrequency that compares an option's frequency with the view
        /// model's current selection.
        /// </summary>
        private bool IsSelectedFrequency(ScheduledPaymentAmount source) => source.PaymentFrequency == ViewModel.SelectedFrequency;
    }
