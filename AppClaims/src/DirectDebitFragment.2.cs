/*
 * Android screen for setting up or editing a direct debit: it inflates the payment layout, looks
 * up its views, and keeps them in step with a DirectDebitViewModel. OnCreateView finds the views,
 * then OnViewCreated restores saved state, takes a setup flag from the activity intent and wires
 * the review button. AttachBindings links view model properties to the toolbar title, the
 * frequency spinner, the next-debit date field and the catch-up panel; spinner choices and date
 * edits flow back into the view model. The back-navigation handler lives only between OnResume and
 * OnPause, and ReleaseAndroidReferences disposes the view wrappers.
 */
using System;
using System.Linq;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Autofac;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;
using Bravavel.Mobile.MyBravavel.Droid;
using Google.Android.Material.TextField;

namespace App.Claims
{
    public class DirectDebitFragment : ViewModelFragment<DirectDebitViewModel>
    {
        /// <summary>
        /// Bundle keys under which the setup flag, the chosen frequency (as an int) and the next
        /// debit date (as a string) are read back in OnViewCreated.
        /// </summary>
        private const string HasDirectDebitSetupKey = "payments.directdebit.hasdirectdebit";
        private const string DirectDebitSelectedFrequency = "payments.directdebit.frequency";
        private const string DirectDebitNextDebitDateKey = "payments.directdebit.nextdebitdate";
        private const decimal DefaultAmount = 0M;

        /// <summary>
        /// Resolved from the container only on first use of Value, so neither constructor does a
        /// lookup.
        /// </summary>
        private readonly Lazy<IDateFormatter> dateService;
        private readonly Lazy<IParameterExtractor> parameterExtractor;

        private AndroidX.AppCompat.Widget.Toolbar toolbar;
        private AppCompatSpinner paymentFrequencySpinner;
        private TextInputEditText paymentFrequencyDate;
        private TextView paymentFrequencyDateLabel;
        private View catchUpPaymentLayout;
        private TextView catchUpPaymentHeader;
        private TextView catchUpPaymentBody;
        private ActionButtonView reviewLink;
        /// <summary>
        /// Set on the first spinner selection handled by OnPaymentFrequencyChanged, so that
        /// selection is not logged as a setup event.
        /// </summary>
        private bool isSpinnerInitialised;

        public DirectDebitFragment()
        {
            this.dateService = new Lazy<IDateFormatter>(ContainerSetup.Container.Resolve<IDateFormatter>);
            this.parameterExtractor = new Lazy<IParameterExtractor>(ContainerSetup.Container.Resolve<IParameterExtractor>);
        }

        /// <summary>
        /// Constructor the Xamarin runtime uses to wrap an existing Java object; it sets up the
        /// same lazy services as the default constructor.
        /// </summary>
        public DirectDebitFragment(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
            this.dateService = new Lazy<IDateFormatter>(ContainerSetup.Container.Resolve<IDateFormatter>);
            this.parameterExtractor = new Lazy<IParameterExtractor>(ContainerSetup.Container.Resolve<IParameterExtractor>);
        }

        /// <summary>
        /// Also used as the bundle key for the tab index restored in OnViewCreated.
        /// </summary>
        protected override string SelectedTabIndexKey => TabIndexConstants.CircularTabPaymnets;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.layout_payment_info, container, false);
            // When inflation yields null, the null view is returned without looking up any child
            // views.
            if (view is null)
            {
                return view;
            }

            this.InitialiseView(view);
            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            this.toolbar.NavigationClick += this.OnNavigationClick;
        }

        public override void OnPause()
        {
            // Hides the keyboard, stops the card expiry timer and detaches the date picker before
            // the fragment leaves the foreground; the navigation handler is removed to balance the
            // subscription in OnResume.
            this.HideKeyboard();
            this.ViewModel?.CreditCardViewModel?.CancelExpiryTimer();
            this.paymentFrequencyDate?.DetachDatePicker();
            this.toolbar.NavigationClick -= this.OnNavigationClick;
            base.OnPause();
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Restored values are applied first, so a bool passed in the intent further down
            // overrides the restored setup state.
            if (savedInstanceState is not null)
            {
                this.ViewModel.SelectedTabIndex = savedInstanceState.GetInt(this.SelectedTabIndexKey);
                this.ViewModel.ApplySetupState(savedInstanceState.GetBoolean(HasDirectDebitSetupKey));
                this.AnalyticsPageStateId = this.ViewModel.AnalyticsPageStateId;
                this.ViewModel.SelectedFrequency = (PaymentFrequencyType)savedInstanceState.GetInt(DirectDebitSelectedFrequency);
                // If the saved string does not parse, nextDebitDate keeps default(DateTime) and
                // that value is still assigned.
                DateTime.TryParse(savedInstanceState.GetString(DirectDebitNextDebitDateKey), out DateTime nextDebitDate);
                this.ViewModel.NextDebitDate = nextDebitDate;
            }

            this.SetupToolbar();

            // Only a bool result changes the setup state; any other value or null leaves it as it
            // was.
            object data = this.parameterExtractor.Value.GetAndRemoveParameter(this.Activity?.Intent);
            if (data is bool)
            {
                bool hasDirectDebitSetup = (bool)data;

                this.ViewModel.ApplySetupState(hasDirectDebitSetup);

                this.AnalyticsPageStateId = this.ViewModel.AnalyticsPageStateId;
            }

            if (this.reviewLink is not null)
            {
                this.reviewLink.Command = new ActionCommand(this.ReviewTapped, false);
            }
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            // Toolbar set-up runs only when hosted by HostActivity; any other host leaves the
            // toolbar untouched.
            if (this.Activity is not HostActivity activity)
            {
                return;
            }

            activity.SetSupportActionBar(this.toolbar);
            this.toolbar.SetNavigationIcon(Resource.Drawable.ic_back_arrow_reversed_white);
            this.toolbar.SetNavigationContentDescription(Resource.String.global_label_backBtnTitle);
            this.toolbar.SetTitle(Resource.String.msg_nav_payment_title);
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            if (this.ViewModel is not null)
            {
                // The frequency is stored as its enum integer and the date through ToString,
                // matching the cast and TryParse used when restoring.
                outState.PutInt(DirectDebitSelectedFrequency, (int)this.ViewModel.SelectedFrequency);
                outState.PutString(DirectDebitNextDebitDateKey, this.ViewModel.NextDebitDate.ToString());
            }

            base.OnSaveInstanceState(outState);
        }

        /// <summary>
        /// Each wrapper is disposed and its field nulled. The spinner's adapter is cleared before
        /// the spinner itself is disposed, and the validator form registered for this view model
        /// type is then removed.
        /// </summary>
        protected override void ReleaseAndroidReferences()
        {
            this.toolbar?.Dispose();
            this.toolbar = null;

            this.reviewLink?.Dispose();
            this.reviewLink = null;

            this.paymentFrequencyDate?.Dispose();
            this.paymentFrequencyDate = null;

            this.paymentFrequencyDateLabel?.Dispose();
            this.paymentFrequencyDateLabel = null;

            this.catchUpPaymentLayout?.Dispose();
            this.catchUpPaymentLayout = null;

            this.catchUpPaymentHeader?.Dispose();
            this.catchUpPaymentHeader = null;

            this.catchUpPaymentBody?.Dispose();
            this.catchUpPaymentBody = null;

            if (this.paymentFrequencySpinner is not null)
            {
                this.paymentFrequencySpinner.Adapter = null;
                this.paymentFrequencySpinner.Dispose();
                this.paymentFrequencySpinner = null;
            }

            AppContainer.Current.RemoveFieldValidatorForm<DirectDebitViewModel>();
        }

        protected override void AttachBindings()
        {
            // When HasDirectDebitSetup changes, the toolbar title switches between the edit and
            // add strings.
            this.RegisterBinding(BindingFactory.SetBinding(this, () => this.ViewModel.HasDirectDebitSetup, BindingMode.Default, false, false)
                .WhenSourceChanges(this.SetToolBarTitle));
            this.RegisterBinding(BindingFactory.SetBinding(this, () => this.ViewModel.PaymentFrequencyDisplayText, BindingMode.Default, null, null)
                .WhenSourceChanges(this.SetInitialPaymentFrequencyValues));
            this.RegisterBinding(BindingFactory.SetBinding(this, () => this.ViewModel.FrequencyOptions, BindingMode.Default, null, null)
                .WhenSourceChanges(this.SetPaymentFrequencySpinner));
            // Watches the spinner's ItemSelected event, so OnPaymentFrequencyChanged runs both for
            // user picks and for SetSelection calls made by SetInitialPaymentFrequencyValues.
            this.RegisterBinding(BindingFactory2.SetBinding(this, () => this.paymentFrequencySpinner.SelectedItemPosition, BindingMode.Default, 0, 0)
                .ObserveSourceEvent<AdapterView.ItemSelectedEventArgs>(nameof(this.paymentFrequencySpinner.ItemSelected))
                .WhenSourceChanges(this.OnPaymentFrequencyChanged));
            // Two-way: NextDebitDate is shown through GetFormattedDateString, and typed text is
            // parsed back with ConvertDateStringToDateTime, both in the numeric date format.
            this.RegisterBinding(BindingFactory.SetBinding(this, () => this.ViewModel.NextDebitDate, () => this.paymentFrequencyDate.Text, BindingMode.TwoWay, default(DateTime?), default(DateTime?))
                .ConvertSourceToTarget(this.GetFormattedDateString)
                .ConvertTargetToSource(this.ConvertDateStringToDateTime));
            this.RegisterBinding(BindingFactory.SetBinding(this, () => this.ViewModel.IsCatchUpPaymentEnabled, BindingMode.Default, false, false)
                .WhenSourceChanges(this.ToggleCatchUpTextFieldVisibility));
            this.RegisterBinding(BindingFactory.SetBinding(this, () => this.ViewModel.CatchUpPaymentHeaderText, () => this.catchUpPaymentHeader.Text, BindingMode.OneWay, null, null));
            this.RegisterBinding(BindingFactory.SetBinding(this, () => this.ViewModel.CatchUpPaymentBodyText, () => this.catchUpPaymentBody.Text, BindingMode.OneWay, null, null));
            // The panel's content description joins header and body text only while catch-up is
            // enabled, otherwise it is empty. It is recomputed when IsCatchUpPaymentEnabled
            // changes, not when the texts alone change.
            this.RegisterBinding(BindingFactory.SetBinding(this, () => this.ViewModel.IsCatchUpPaymentEnabled, () => this.catchUpPaymentLayout.ContentDescription, BindingMode.Default, false, false)
                .ConvertSourceToTarget(isCatchUpEnabled => isCatchUpEnabled ? $"{this.ViewModel.CatchUpPaymentHeaderText} {this.ViewModel.CatchUpPaymentBodyText}" : string.Empty));
            this.RegisterBinding(BindingFactory.SetBinding(this, () => this.ViewModel.InitialDate, BindingMode.Default, default(DateTime?), default(DateTime?))
                .WhenSourceChanges(this.DateBindingHandler));
            base.AttachBindings();
        }

        protected override void SetAdapter()
        {
            this.PagerAdapter = new PaymentPagerAdapter(this, this.ViewModel.BankAccountViewModel, this.ViewModel.CreditCardViewModel);
        }

        protected override void OnFieldValidated(string viewName, string errorMessage, bool isValid, ref bool hasErrors)
        {
        }

        /// <summary>
        /// Reuses convertView when the spinner supplies one, otherwise inflates a new cell. The
        /// text is the item's frequency display string, or null when the item or frequency is null.
        /// </summary>
        private View GetFrequencyOptionsView(int position, RecurringPaymentRequest item, View convertView)
        {
            if (convertView is null)
            {
                convertView = this.LayoutInflater.Inflate(Resource.Layout.layout_cell_account_detail, this.View as ViewGroup, false);
            }

            var textView = convertView?.FindViewById<CheckedTextView>(Resource.Id.itemTextView);
            if (textView is not null)
            {
                textView.Text = item?.PaymentFrequency?.ToDisplayString();
            }

            return convertView;
        }

        /// <summary>
        /// Builds a drop-down row with the frequency on the left and an amount cell on the right.
        /// </summary>
        private View GetFrequencyOptionsDropdownView(int position, RecurringPaymentRequest item, View convertView)
        {
            if (convertView is null)
            {
                convertView = this.LayoutInflater.Inflate(Resource.Layout.layout_cell_dropdown, this.View as ViewGroup, false);
            }

            var leftText = convertView?.FindViewById<TextView>(Resource.Id.reason_left_textView);
            if (leftText is not null)
            {
                leftText.Text = item?.PaymentFrequency?.ToDisplayString();
            }

            var rightText = convertView?.FindViewById<TextView>(Resource.Id.reason_right_textView);
            if (rightText is not null)
            {
                // Checks run in order: a positive amount shows as dollars; else an Unknown
                // frequency shows empty; else a null or zero amount shows the n/a string; anything
                // left, such as a negative amount, shows empty. For example, Amount 12.50 gives a
                // currency string, Weekly with a null amount gives n/a, and Unknown with a null
                // amount gives empty because Unknown is tested first.
                if (item is not null && item.Amount > DefaultAmount)
                {
                    rightText.Text = item?.Amount?.ToCurrencyForUnit(UnitType.Dollar);
                }
                else if (item is not null && item.PaymentFrequency == PaymentFrequencyType.Unknown)
                {
                    rightText.Text = string.Empty;
                }
                else if (item.Amount is null || item.Amount == DefaultAmount)
                {
                    rightText.Text = this.GetString(Resource.String.global_na_value);
                }
                else
                {
                    rightText.Text = string.Empty;
                }
            }

            return convertView;
        }

        /// <summary>
        /// Skipped until both the spinner and the options exist. After a new adapter is built, the
        /// view model's current frequency is selected again.
        /// </summary>
        private void SetPaymentFrequencySpinner()
        {
            if (this.paymentFrequencySpinner is null)
            {
                return;
            }

            if (this.ViewModel?.FrequencyOptions is null)
            {
                return;
            }

            this.paymentFrequencySpinner.Adapter =
                this.ViewModel.FrequencyOptions
                    .WithAdapter(this.GetFrequencyOptionsView, this.GetFrequencyOptionsDropdownView);
            this.SetInitialPaymentFrequencyValues();
        }

        private void SetInitialPaymentFrequencyValues()
        {
            if (this.ViewModel.FrequencyOptions is null)
            {
                return;
            }

            // FirstOrDefault gives null when no option matches, and Array.IndexOf of null then
            // returns -1, so the spinner keeps its current position. For options [Weekly,
            // Fortnightly, Monthly] with Monthly selected, the position is 2.
            var selectedFrequencyViewModel = this.ViewModel.FrequencyOptions
                .FirstOrDefault(t => t.PaymentFrequency == this.ViewModel.SelectedFrequency);

            var selectedPosition = Array.IndexOf(this.ViewModel.FrequencyOptions, selectedFrequencyViewModel);

            if (selectedPosition > -1)
            {
                this.paymentFrequencySpinner.SetSelection(selectedPosition);
            }
        }

        private void OnPaymentFrequencyChanged()
        {
            // A negative position means nothing is selected, so the view model is left unchanged.
            if (this.paymentFrequencySpinner.SelectedItemPosition < 0)
            {
                return;
            }

            if (this.ViewModel.FrequencyOptions is null)
            {
                return;
            }

            var viewModel = this.ViewModel.FrequencyOptions[this.paymentFrequencySpinner.SelectedItemPosition];

            // The option's amount is copied as the frequency price, with a null amount becoming 0.
            this.ViewModel.PaymentFrequencyPrice = viewModel.Amount ?? default;
            this.ViewModel.SelectedFrequency = viewModel.PaymentFrequency;

            // The first selection handled, normally the one made while setting up the spinner,
            // only updates the view model; later selections also call LogSetupEvent.
            if (!this.isSpinnerInitialised)
            {
                this.isSpinnerInitialised = true;
                return;
            }

            this.ViewModel.LogSetupEvent();
        }

        private void InitialiseView(View view)
        {
            // BindViews runs before the lookups below; any id missing from the layout leaves its
            // field null.
            this.BindViews(view);
            this.toolbar = view?.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            this.paymentFrequencySpinner = view?.FindViewById<AppCompatSpinner>(Resource.Id.payment_frequency_spinner);
            this.paymentFrequencyDate = view?.FindViewById<TextInputEditText>(Resource.Id.payment_frequency_date);
            this.paymentFrequencyDateLabel = view?.FindViewById<TextView>(Resource.Id.payment_frequency_date_label);
            this.catchUpPaymentLayout = view?.FindViewById<View>(Resource.Id.catch_up_payment_layout);
            this.catchUpPaymentHeader = view?.FindViewById<TextView>(Resource.Id.catch_up_payment_header);
            this.catchUpPaymentBody = view?.FindViewById<TextView>(Resource.Id.catch_up_payment_body);
            this.reviewLink = view?.FindViewById<ActionButtonView>(Resource.Id.review_button);
        }

        private void OnNavigationClick(object sender, AndroidX.AppCompat.Widget.Toolbar.NavigationClickEventArgs e)
        {
            // Back navigation goes through the view model's BackCommand, not the activity back
            // stack directly.
            this.ViewModel.BackCommand.Execute(null);
        }

        /// <summary>
        /// Sets the support action bar only under HostActivity, but sets the back icon and its
        /// accessibility label in every case.
        /// </summary>
        private void SetupToolbar()
        {
            if (this.Activity is HostActivity activity)
            {
                activity.SetSupportActionBar(this.toolbar);
            }

            this.toolbar.SetNavigationIcon(Resource.Drawable.ic_back_arrow_reversed_white);
            this.toolbar.SetNavigationContentDescription(Resource.String.global_label_backBtnTitle);
        }

        private void HideKeyboard()
        {
            // Uses the focused view's window token, falling back to the decor view's token when
            // nothing has focus.
            var token = this.Activity?.Window?.CurrentFocus?.WindowToken ?? this.Activity?.Window?.DecorView?.WindowToken;

            var inputManager = this.Activity?.GetSystemService(Android.Content.Context.InputMethodService).JavaCast<InputMethodManager>();
            inputManager?.HideSoftInputFromWindow(token, HideSoftInputFlags.None);
        }

        private void ReviewTapped()
        {
            this.ViewModel.ReviewTappedCommand.Execute(null);
        }

        private void SetToolBarTitle()
        {
            this.toolbar.SetTitle(this.ViewModel.HasDirectDebitSetup ? Resource.String.payments_edit_edit_direct_debit_title : Resource.String.payments_add_add_direct_debit_button);
        }

        private string GetFormattedDateString(DateTime? nextBillingDate)
        {
            if (!nextBillingDate.HasValue)
            {
                return string.Empty;
            }

            // A missing date gives an empty string; otherwise it is formatted numerically, the
            // same format ConvertDateStringToDateTime parses.
            return this.dateService.Value.FormatDate(nextBillingDate.Value, DateFormat2.Numeric);
        }

        private DateTime? ConvertDateStringToDateTime(string selectedDate)
        {
            return this.dateService.Value.ToDateTime(selectedDate, DateFormat2.Numeric);
        }

        private void ToggleCatchUpTextFieldVisibility()
        {
            // The date label and the catch-up panel are shown one at a time: enabling catch-up
            // hides the label and shows the panel, and disabling it does the reverse.
            this.paymentFrequencyDateLabel.Visibility = this.ViewModel.IsCatchUpPaymentEnabled ? ViewStates.Gone : ViewStates.Visible;
            this.catchUpPaymentLayout.Visibility = this.ViewModel.IsCatchUpPaymentEnabled ? ViewStates.Visible : ViewStates.Gone;
        }

        private void DateBindingHandler()
        {
            // Runs when InitialDate changes; a null date leaves any existing picker attached as it
            // is.
            var initialDate = this.ViewModel.InitialDate;
            if (initialDate is not null)
            {
                // Any earlier picker is detached first so only one is attached. The new one reads
                // NextDebitDate on demand and receives PaymentDate, plus CoveredUntilDate or, when
                // that is null, InitialDate.
                this.paymentFrequencyDate?.DetachDatePicker();
                this.paymentFrequencyDate?.AttachDatePickerWithFormat(
                    () => this.ViewModel.NextDebitDate,
                    DateFormat2.Numeric,
                    false,
                    this.ViewModel.PaymentDate,
                    this.ViewModel.CoveredUntilDate ?? this.ViewModel.InitialDate);
            }
        }
    }
}
