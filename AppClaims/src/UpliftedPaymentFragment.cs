/*
 * Drives a one-off top-up payment screen over OneOffPaymentViewModel. The screen has a date field,
 * an info message box, outstanding and suggested amounts, and a bottom button that runs the view
 * model's review command. OnCreateView inflates the layout and InitializeControls looks up the
 * views, then AttachBindings ties view-model properties to those views. OnResume and OnPause add
 * and remove the toolbar, info button and date-picker hooks as a pair. OnSaveInstanceState stores
 * the payment model as JSON, the selected date, the navigation flag and, when that flag is set,
 * the amount; OnViewCreated and OnActivityCreated read them back after recreation.
 */
namespace App.Claims;

using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using Autofac;
using Google.Android.Material.TextField;
using Newtonsoft.Json;

public class UpliftedPaymentFragment : TabbedFragment<OneOffPaymentViewModel>
{
    /// <summary>
    /// Bundle keys shared by OnSaveInstanceState, which writes them, and OnViewCreated and
    /// OnActivityCreated, which read them back.
    /// </summary>
    private const string TopupOneOff = "payments.uplifted.oneoff";
    private const string TopupSelectedDate = "payments.uplifted.selectedDate";
    private const string TopupHasNavigationParam = "payments.uplifted.hasnavigationparam";
    private const string TopupTotalAmount = "payments.uplifted.totalamount";
    /// <summary>
    /// Lazy wrappers delay the container lookup until a service is first used, so nothing is
    /// resolved during construction.
    /// </summary>
    private readonly Lazy<IDateFormatter> dateFormatterService;
    private readonly Lazy<IParameterStore> lookupParameterService;
    /// <summary>
    /// The view fields below are set in InitializeControls and disposed and nulled in
    /// ReleaseAndroidReferences, so they hold views only between those two calls.
    /// </summary>
    private AndroidX.AppCompat.Widget.Toolbar topUpEditToolbar;
    private TextView topUpEditTitle;
    private TextInputLayout topUpEditSelectedDateTextInputLayout;
    private TextInputEditText topUpEditSelectedDate;
    private View infoMessageView;
    private TextView infoMessageTitle;
    private ImageView infoMessageIcon;
    private TextView infoMessageDescription;
    private Button infoMessageButton;
    private View paymentDetailsContainer;
    private TextView paymentAmount;
    private TextView outstandingAmount;
    private TextView suggestedAmountTitle;
    private TextView suggestedAmount;
    private TextView suggestedAmountDescription;
    private TextView memberNames;
    private TextView memberNumber;
    private View amountsContainer;
    private View outstandingBalanceContainer;
    private View suggestedAmountContainer;
    private BottomButtonBar bottomButtonBar;

    public UpliftedPaymentFragment()
    {
        this.dateFormatterService = new Lazy<IDateFormatter>(() => ContainerBootstrap.Container.Resolve<IDateFormatter>());
        this.lookupParameterService = new Lazy<IParameterStore>(() => ContainerBootstrap.Container.Resolve<IParameterStore>());
    }

    /// <summary>
    /// Runtime constructor for wrapping an existing Java instance; it builds the same lazy
    /// services, otherwise both service fields would stay null on this path.
    /// </summary>
    public UpliftedPaymentFragment(nint handle, Android.Runtime.JniHandleOwnership transfer)
        : base(handle, transfer)
    {
        this.dateFormatterService = new Lazy<IDateFormatter>(() => ContainerBootstrap.Container.Resolve<IDateFormatter>());
        this.lookupParameterService = new Lazy<IParameterStore>(() => ContainerBootstrap.Container.Resolve<IParameterStore>());
    }

    protected override string SelectedTabIndexKey => "NavigationIndex";
    
    public override View? OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup? container, Android.OS.Bundle? savedInstanceState)
    {
        // Passing false for attachToRoot leaves attaching the view to the container.
        View? view = inflater.Inflate(Resource.Layout.fragment_payments_topup_edit, container, false);
        // When inflation gives no view, controls are not looked up and null is returned as is.
        if (view == null)
        {
            return view;
        }

        this.InitializeControls(view);
        return view;
    }

    /// <summary>
    /// As async void, any exception after the await cannot reach a caller, and the steps after the
    /// alert run only once it completes.
    /// </summary>
    public override async void OnResume()
    {
        base.OnResume();

        // Subscribed on every resume and removed in OnPause, so each resume and pause pair leaves
        // at most one handler attached.
        this.topUpEditToolbar.NavigationClick += this.ToolbarNavigation;
        this.infoMessageButton.Click += this.InfoMessageButtonOnClick;

        // Fills an empty member-names view with the title text before the spanned text is applied
        // below.
        if (string.IsNullOrEmpty(this.memberNames.Text))
        {
            this.memberNames.Text = this.GetString(Resource.String.payments_cant_make_changes_title);
        }

        // Sets the same title text with one span rule built from the generic name label string in
        // bold typeface.
        SpannableTextExtensions.SetTextWithSpans(this.memberNames, this.GetString(Resource.String.payments_cant_make_changes_title), new List<SpannableTextExtensions.SpanRule>
        {
            new (this.GetString(Resource.String.generic_name_label), null, TypefaceStyle.Bold)
        });

        await this.ViewModel.ShowDirectDebitDoneAlertAsync();

        _ = this.ViewModel.SelectedDate;
        // The picker takes its initial value from SetDatePickerDefault and uses the ISO format.
        // Its last two arguments are PaymentDate and, only when CoveredUntilDate is set, the day
        // after it: covered until the 10th gives the 11th. When CoveredUntilDate is not set, null
        // is passed.
        DatePickerBinding.AttachDatePickerWithFormat(this.topUpEditSelectedDate, this.SetDatePickerDefault, DateFormat2.Iso, false, this.ViewModel.PaymentDate, this.ViewModel.CoveredUntilDate != null ? this.ViewModel.CoveredUntilDate?.AddDays(1) : null);
    }

    /// <summary>
    /// Undoes what OnResume attached, then hands over to the base pause.
    /// </summary>
    public override void OnPause()
    {
        this.HideKeyboard();

        // Both view models are null-checked, so pausing before the view model or its card view
        // model exists does not throw.
        this.ViewModel?.CreditCardViewModel?.CancelExpiryTimer();
        if (this.topUpEditSelectedDate != null)
        {
            // Detaches the picker from the date field only when that field was found.
            DatePickerBinding.DetachDatePicker(this.topUpEditSelectedDate);
        }

        // Removes the handlers added in OnResume; both views must still exist here, as no null
        // check is made.
        this.topUpEditToolbar.NavigationClick -= this.ToolbarNavigation;
        this.infoMessageButton.Click -= this.InfoMessageButtonOnClick;
        SpannableTextExtensions.RemoveClickableSpans(this.memberNames);
        base.OnPause();
    }

    public override void OnViewCreated(View view, Android.OS.Bundle? savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);
        // Restores the payment model only on recreation. A missing or empty string is skipped, and
        // a null deserialization result is ignored.
        if (savedInstanceState != null)
        {
            string? topupData = savedInstanceState.GetString(TopupOneOff);

            if (!string.IsNullOrEmpty(topupData))
            {
                PaymentSummary? deserializeTopup = JsonConvert.DeserializeObject<PaymentSummary>(topupData);

                if (deserializeTopup != null)
                {
                    this.ViewModel.ApplyPaymentModel(deserializeTopup);
                }
            }
        }

        if (this.bottomButtonBar != null)
        {
            // The bottom button runs ReviewCommand with a null parameter.
            this.bottomButtonBar.PrimaryClick = new ActionCommand(() => this.ViewModel.ReviewCommand.Execute(null), false);
        }

        if (this.Activity is MainActivity mainActivity)
        {
            // The intent parameter is read and removed at once, so a later recreation of this
            // fragment does not apply the same amount again. Only a boxed decimal is applied; any
            // other type or null is ignored.
            object? amount = this.lookupParameterService.Value.GetAndRemoveParameter<object>(this.Activity.Intent!);
            if (amount is decimal)
            {
                var outstandingAmount = (decimal)amount;
                this.ViewModel.ApplyNavigationAmount(outstandingAmount);
            }

            mainActivity.SetSupportActionBar(this.topUpEditToolbar);
        }
    }

    /// <summary>
    /// Sets up the toolbar and restores the date, navigation flag and amount, but only when hosted
    /// by MainActivity.
    /// </summary>
    public override void OnActivityCreated(Android.OS.Bundle? savedInstanceState)
    {
        base.OnActivityCreated(savedInstanceState);

        if (this.Activity is MainActivity mainActivity)
        {
            mainActivity.SetSupportActionBar(this.topUpEditToolbar);
            this.topUpEditToolbar.SetNavigationIcon(Resource.Drawable.ic_close);
            this.topUpEditToolbar.SetNavigationContentDescription(Resource.String.generic_close_button_text);
            this.topUpEditToolbar.SetTitle(Resource.String.generic_button_topup);
            if (savedInstanceState != null)
            {
                // The date was saved with ToString in the current culture and is parsed the same
                // way. If parsing fails, selectedDate stays DateTime.MinValue and that value is
                // still assigned.
                DateTime.TryParse(savedInstanceState.GetString(TopupSelectedDate), out DateTime selectedDate);
                this.ViewModel.SelectedDate = selectedDate;
                this.ViewModel.HasNavigationParameters = savedInstanceState.GetBoolean(TopupHasNavigationParam);
                if (this.ViewModel.HasNavigationParameters)
                {
                    // The amount is read only when the flag is set, matching the condition under
                    // which it was written.
                    this.ViewModel.PaymentAmount = savedInstanceState.GetString(TopupTotalAmount);
                }
            }
        }
    }

    public override void OnSaveInstanceState(Android.OS.Bundle outState)
    {
        // The whole payment model goes into the bundle as JSON, which OnViewCreated feeds to
        // ApplyPaymentModel.
        outState.PutString(TopupOneOff, JsonConvert.SerializeObject(this.ViewModel.OneOffPaymentModel));

        outState.PutString(TopupSelectedDate, this.ViewModel.SelectedDate.ToString());
        outState.PutBoolean(TopupHasNavigationParam, this.ViewModel.HasNavigationParameters);
        if (this.ViewModel.HasNavigationParameters)
        {
            outState.PutString(TopupTotalAmount, this.ViewModel.PaymentAmount);
        }

        base.OnSaveInstanceState(outState);
    }

    /// <summary>
    /// Registers the links between view-model properties and views. Visibility and highlight
    /// changes run callbacks, while text pairs bind directly.
    /// </summary>
    protected override void AttachBindings()
    {
        base.AttachBindings();
        // Two-way date link: a DateTime shows as an ISO string. A null or unparseable string maps
        // back to DateTime.MinValue, so the source never receives null.
        this.RegisterBinding<DateTime, string>(BindingExtensions.BindPropertyPair(this, () => this.ViewModel.SelectedDate, () => this.topUpEditSelectedDate.Text, ListStyle.Fourth, default(DateTime), default(DateTime))
            .ConvertSourceToTarget(date => this.dateFormatterService.Value.FormatDate(date, DateFormat2.Iso))
            .ConvertTargetToSource(dateString => dateString == null ? DateTime.MinValue : this.dateFormatterService.Value.ToDateTime(dateString, DateFormat2.Iso) ?? DateTime.MinValue));
        this.RegisterBinding<bool, bool>(BindingExtensions.BindProperty(this, () => this.ViewModel.ShowInfoMessage, ListStyle.First, false, false)
            .WhenSourceChanges(() => this.infoMessageView.Visibility = this.ViewModel.ShowInfoMessage ? ViewStates.Visible : ViewStates.Gone));
        this.RegisterBinding<bool, bool>(BindingExtensions.BindProperty(this, () => this.ViewModel.HighlightInfoMessage, ListStyle.First, false, false)
            .WhenSourceChanges(this.HighlightInfoMessageBox));
        this.RegisterBinding<string, string>(BindingExtensions.BindPropertyPair(this, () => this.ViewModel.InfoMessageTitle, () => this.infoMessageTitle.Text, ListStyle.Third, null, null));
        this.RegisterBinding<string, string>(BindingExtensions.BindPropertyPair(this, () => this.ViewModel.InfoMessageDescription, () => this.infoMessageDescription.Text, ListStyle.Third, null, null));
        this.RegisterBinding<string, string>(BindingExtensions.BindPropertyPair(this, () => this.ViewModel.OutstandingAmount, () => this.outstandingAmount.Text, ListStyle.Third, null, null));
        this.RegisterBinding<string, string>(BindingExtensions.BindPropertyPair(this, () => this.ViewModel.SuggestedAmount, () => this.suggestedAmount.Text, ListStyle.Third, null, null));
        // Each amount flag sets its own container's visibility and then recomputes the shared
        // amounts container, which depends on both flags.
        this.RegisterBinding<bool, bool>(BindingExtensions.BindProperty(this, () => this.ViewModel.HasOutstandingAmount, ListStyle.First, false, false).WhenSourceChanges(() =>
        {
            this.outstandingBalanceContainer.Visibility = this.ViewModel.HasOutstandingAmount ? ViewStates.Visible : ViewStates.Gone;
            this.ShowHideInfoMessage();
        }));
        this.RegisterBinding<bool, bool>(BindingExtensions.BindProperty(this, () => this.ViewModel.HasSuggestedAmount, ListStyle.First, false, false).WhenSourceChanges(() =>
        {
            this.suggestedAmountContainer.Visibility = this.ViewModel.HasSuggestedAmount ? ViewStates.Visible : ViewStates.Gone;
            this.ShowHideInfoMessage();
        }));
        this.RegisterBinding<string, string>(BindingExtensions.BindPropertyPair(this, () => this.ViewModel.SuggestedAmountTitle, () => this.suggestedAmountTitle.Text, ListStyle.Third, null, null));
        this.RegisterBinding<string, string>(BindingExtensions.BindPropertyPair(this, () => this.ViewModel.SuggestedAmountDescription, () => this.suggestedAmountDescription.Text, ListStyle.Third, null, null));
        this.RegisterBinding<string, string>(BindingExtensions.BindPropertyPair(this, () => this.ViewModel.PaymentAmount, () => this.paymentAmount.Text, ListStyle.Third, null, null));
        this.RegisterBinding<string, string>(BindingExtensions.BindPropertyPair(this, () => this.ViewModel.PayButtonText, () => this.bottomButtonBar.PrimaryText, ListStyle.Third, null, null));
        // A null or empty accessibility text becomes an empty content description.
        this.RegisterBinding<string, string>(BindingExtensions.BindPropertyPair(this, () => this.ViewModel.PaymentDetailsAccessibilityText, () => this.paymentDetailsContainer.ContentDescription, ListStyle.First, null, null)
            .ConvertSourceToTarget(mask => string.IsNullOrEmpty(mask) ? string.Empty : mask));
        // Switching between navigation and scheduled mode changes the title and hides or shows the
        // date input and member number.
        this.RegisterBinding<bool, bool>(BindingExtensions.BindProperty(this, () => this.ViewModel.HasNavigationParameters, ListStyle.First, false, false)
            .WhenSourceChanges(this.UpdateDateMemberNumberLayout));
    }

    /// <summary>
    /// Disposes each view wrapper and clears its field, so nothing holds a view after this. The
    /// base release runs last.
    /// </summary>
    protected override void ReleaseAndroidReferences()
    {
        this.topUpEditToolbar?.Dispose();
        this.topUpEditToolbar = null!;

        this.topUpEditTitle?.Dispose();
        this.topUpEditTitle = null!;

        this.topUpEditSelectedDate?.Dispose();
        this.topUpEditSelectedDate = null!;

        this.topUpEditSelectedDateTextInputLayout?.Dispose();
        this.topUpEditSelectedDateTextInputLayout = null!;

        this.infoMessageView?.Dispose();
        this.infoMessageView = null!;

        this.infoMessageTitle?.Dispose();
        this.infoMessageTitle = null!;

        this.infoMessageDescription?.Dispose();
        this.infoMessageDescription = null!;

        this.infoMessageIcon?.Dispose();
        this.infoMessageIcon = null!;

        this.infoMessageButton?.Dispose();
        this.infoMessageButton = null!;

        this.paymentDetailsContainer?.Dispose();
        this.paymentDetailsContainer = null!;

        this.paymentAmount?.Dispose();
        this.paymentAmount = null!;

        this.outstandingAmount?.Dispose();
        this.outstandingAmount = null!;

        this.suggestedAmountTitle?.Dispose();
        this.suggestedAmountTitle = null!;

        this.suggestedAmount?.Dispose();
        this.suggestedAmount = null!;

        this.suggestedAmountDescription?.Dispose();
        this.suggestedAmountDescription = null!;

        this.amountsContainer?.Dispose();
        this.amountsContainer = null!;

        this.outstandingBalanceContainer?.Dispose();
        this.outstandingBalanceContainer = null!;

        this.suggestedAmountContainer?.Dispose();
        this.suggestedAmountContainer = null!;

        this.bottomButtonBar?.Dispose();
        this.bottomButtonBar = null!;

        // Clickable spans are removed while the member-names view is still alive, before it is
        // disposed.
        if (this.memberNames != null)
        {
            SpannableTextExtensions.RemoveClickableSpans(this.memberNames);
        }

        this.memberNames?.Dispose();
        this.memberNames = null!;

        this.memberNumber?.Dispose();
        this.memberNumber = null!;

        base.ReleaseAndroidReferences();
    }

    /// <summary>
    /// Left empty, so field validation results change nothing on this screen.
    /// </summary>
    protected override void OnFieldValidated(string viewModelName, string? validationMessage, bool isValid, ref bool isFormValid)
    {
    }

    protected override void SetAdapter()
    {
        // The pager pages are built from the view model's bank account and credit card view
        // models.
        this.PagerAdapter = new CardPagerAdapter(this, this.ViewModel.BankAccountViewModel, this.ViewModel.CreditCardViewModel);
    }

    private void ToolbarNavigation(object? sender, AndroidX.AppCompat.Widget.Toolbar.NavigationClickEventArgs e)
    {
        this.ViewModel.BackCommand.Execute(null);
    }

    /// <summary>
    /// Shows the amounts container when at least one amount is present. For example, outstanding
    /// true and suggested false gives Visible, and both false gives Gone.
    /// </summary>
    private void ShowHideInfoMessage()
    {
        this.amountsContainer.Visibility = this.ViewModel.HasOutstandingAmount || this.ViewModel.HasSuggestedAmount ? ViewStates.Visible : ViewStates.Gone;
    }

    /// <summary>
    /// Sets the screen name and runs BindViews before the lookups. The null-forgiving operator only
    /// silences warnings, so an id missing from the layout leaves its field null.
    /// </summary>
    private void InitializeControls(View view)
    {
        this.ScreenName = StringTable2.Text068;
        this.BindViews(view);

        this.topUpEditToolbar = view?.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.topUpEditToolbar)!;
        this.bottomButtonBar = view?.FindViewById<BottomButtonBar>(Resource.Id.topUpButton)!;
        this.topUpEditTitle = view?.FindViewById<TextView>(Resource.Id.topUpEditTitle)!;
        this.topUpEditSelectedDateTextInputLayout = view?.FindViewById<TextInputLayout>(Resource.Id.topUpEditSelectedDateTextInputLayout)!;
        this.topUpEditSelectedDate = view?.FindViewById<TextInputEditText>(Resource.Id.topUpEditSelectedDate)!;
        this.infoMessageView = view?.FindViewById<View>(Resource.Id.topUpEditInfoIconView)!;
        this.infoMessageTitle = view?.FindViewById<TextView>(Resource.Id.topUpEditInfoMessageTitle)!;
        this.infoMessageIcon = view?.FindViewById<ImageView>(Resource.Id.topUpEditInfoMessageIcon)!;
        this.infoMessageDescription = view?.FindViewById<TextView>(Resource.Id.topUpEditInfoMessageDescription)!;
        this.infoMessageButton = view?.FindViewById<Button>(Resource.Id.topUpEditInfoMessageButton)!;
        this.paymentDetailsContainer = view?.FindViewById<View>(Resource.Id.topUpEditPaymentDetailsContainer)!;
        this.paymentAmount = view?.FindViewById<TextView>(Resource.Id.topUpEditPaymentAmount)!;
        this.outstandingAmount = view?.FindViewById<TextView>(Resource.Id.topUpEditOutstandingAmount)!;
        this.outstandingBalanceContainer = view?.FindViewById<View>(Resource.Id.outstandingBalanceContainer)!;
        this.amountsContainer = view?.FindViewById<View>(Resource.Id.topUpEditAmountsContainer)!;
        this.suggestedAmountTitle = view?.FindViewById<TextView>(Resource.Id.topUpEditSuggestedAmountTitle)!;
        this.suggestedAmount = view?.FindViewById<TextView>(Resource.Id.topUpEditSuggestedAmount)!;
        this.suggestedAmountDescription = view?.FindViewById<TextView>(Resource.Id.topUpEditSuggestedAmountDescription)!;
        this.memberNumber = view?.FindViewById<TextView>(Resource.Id.topUpEditMemberNumber)!;
        this.suggestedAmountContainer = view?.FindViewById<View>(Resource.Id.topUpEditSuggestedAmountContainer)!;
        this.memberNames = view?.FindViewById<TextView>(Resource.Id.topUpEditMemberNames)!;
    }

    /// <summary>
    /// Records the tap before resetting the selected date through the view model command.
    /// </summary>
    private void InfoMessageButtonOnClick(object? sender, EventArgs e)
    {
        this.ViewModel.TrackArrearsPaymentTapped();
        this.ViewModel.ResetSelectedDateCommand.Execute(null);
    }

    private void HideKeyboard()
    {
        // Uses the focused view's window token, falling back to the decor view's, so the keyboard
        // can be hidden even when nothing has focus; an attached activity is required.
        var window = this.Activity!.Window;
        var windowToken = window?.CurrentFocus?.WindowToken ?? window?.DecorView?.WindowToken;
        var imm = Android.Runtime.Extensions.JavaCast<Android.Views.InputMethods.InputMethodManager>(this.Activity!.GetSystemService(Android.Content.Context.InputMethodService)!);
        imm.HideSoftInputFromWindow(windowToken, Android.Views.InputMethods.HideSoftInputFlags.None);
    }

    /// <summary>
    /// Gives the date picker its starting value from the view model's current selected date.
    /// </summary>
    private DateTime? SetDatePickerDefault()
    {
        return this.ViewModel.SelectedDate;
    }

    private void HighlightInfoMessageBox()
    {
        // Highlighted uses the navy title colour and the ic_info icon; otherwise it uses the
        // darkest aqua colour and the ic_info_filled icon.
        this.infoMessageTitle.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(this.Context!, this.ViewModel.HighlightInfoMessage ? Resource.Color.color_bravavel_navy : Resource.Color.color_bravavel_darkest_aqua)));
        this.infoMessageIcon.SetImageDrawable(this.Context!.GetDrawable(this.ViewModel.HighlightInfoMessage ? Resource.Drawable.ic_info : Resource.Drawable.ic_info_filled));
    }

    private void UpdateDateMemberNumberLayout()
    {
        // With navigation parameters, the title uses the search-date hint and the date input and
        // member number are hidden. Without them, the scheduled-date title shows and both are
        // visible.
        this.topUpEditTitle.Text = this.ViewModel.HasNavigationParameters ? this.GetString(Resource.String.payments_search_date_hint) : this.GetString(Resource.String.payments_topup_date_scheduled_date);
        this.topUpEditSelectedDateTextInputLayout!.Visibility = this.memberNumber!.Visibility = this.ViewModel.HasNavigationParameters ? ViewStates.Gone : ViewStates.Visible;
    }
}
