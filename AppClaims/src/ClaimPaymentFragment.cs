/*
 * Drives a claim form step with two yes/no questions and a cost field, keeping its views in sync
 * with an OrthodonticClaimViewModel through bindings. OnCreateView looks up the views into fields,
 * and AttachBindings links the radio groups and cost text to HasPaidInFull, IsThisFinalClaim and
 * FinalCost, with source-change callbacks that show the follow-up views only for certain answers.
 * OnResume and OnPause attach and detach the click, text and currency-filter handlers as a pair,
 * and OnFieldValidated routes each validation result to the matching error view.
 * ReleaseAndroidReferences disposes and clears every view field.
 */
namespace App.Claims;

using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using Google.Android.Material.TextField;
using Java.Lang;
using System;
using System.Globalization;

/// <summary>
/// ClaimPaymentFragment
/// </summary>
public class ClaimPaymentFragment : FormStepFragment<OrthodonticClaimViewModel>
{
    /// <summary>
    /// Span that colours the leading currency symbol in the cost text;
    /// GetInputAmountSpannableString reuses this one instance for every string it builds.
    /// </summary>
    private readonly Lazy<ForegroundColorSpan> lazyForegroundColorSpan = new Lazy<ForegroundColorSpan>(new ForegroundColorSpan(new Android.Graphics.Color(ContextCompat.GetColor(Application.Context, 2131099741))));
    /// <summary>
    /// Fixed culture whose currency symbol is stripped from typed input and put back in front of
    /// the displayed amount, so the shown symbol does not follow the device locale.
    /// </summary>
    private readonly CultureInfo cultureInfo = CultureInfo.GetCultureInfo("en-AU");
    private TextView? humanSubmitTextView;
    private TextView? humanSubmitExceptionTextView;
    private TextView? humanSubmitValidationTextView;
    private BindableRadioGroup? humanSubmitMyBravavelRadioGroup;
    private AppCompatRadioButton? isleepSubmitRadioButtonYes;
    private AppCompatRadioButton? isleepSubmitRadioButtonNo;
    private View? humanSubmitBackgroundView;
    private TextView? finalQuoteTextView;
    private TextView? finalQuoteTextValidationTextView;
    private BindableRadioGroup? finalQuoteRadioMyBravavelGroup;
    private AppCompatRadioButton? finalQuoteRadioButtonYes;
    private AppCompatRadioButton? finalQuoteRadioButtonNo;
    private View? finalQuoteBackgroundView;
    private TextView? finalQuoteEdit;
    private TextInputLayout? finalQuoteEditLayout;
    private TextInputEditText? finalQuoteEditTextEditText;
    /// <summary>
    /// Re-entrancy guard for FinalQuoteEditText_AfterTextChanged, which rewrites the same field it
    /// listens to.
    /// </summary>
    private bool isTextChanged;

    /// <summary>
    /// Initializes a new instance of the <see cref="ClaimPaymentFragment"/> class.
    /// </summary>
    public ClaimPaymentFragment()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ClaimPaymentFragment"/> class.
    /// </summary>
    /// <param name="handle">handle</param>
    /// <param name="transfer">transfer</param>
    public ClaimPaymentFragment(IntPtr handle, JniHandleOwnership transfer)
        : base(handle, transfer)
    {
    }

    /// <inheritdoc/>
    public override View OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
    {
        // Every lookup uses the null-conditional operator, so if inflation gives no view each
        // field stays null and later null-forgiving uses would throw.
        var view = inflater.Inflate(Resource.Layout.OrthodonticQuestionsStepLayout, container, false);
        this.humanSubmitMyBravavelRadioGroup = view?.FindViewById<BindableRadioGroup>(Resource.Id.paid_in_full_radio_group);
        this.isleepSubmitRadioButtonYes = view?.FindViewById<AppCompatRadioButton>(Resource.Id.paid_in_full_yes_radio_button);
        this.isleepSubmitRadioButtonNo = view?.FindViewById<AppCompatRadioButton>(Resource.Id.paid_in_full_no_radio_button);
        this.humanSubmitTextView = view?.FindViewById<TextView>(Resource.Id.paid_in_full_yes_radio_button_text);
        this.humanSubmitExceptionTextView = view?.FindViewById<TextView>(Resource.Id.paid_in_full_no_radio_button_text);
        this.humanSubmitValidationTextView = view?.FindViewById<TextView>(Resource.Id.paid_in_full_error);
        this.humanSubmitBackgroundView = view?.FindViewById<View>(Resource.Id.divider1);
        this.finalQuoteTextView = view?.FindViewById<TextView>(Resource.Id.final_claim_question);
        this.finalQuoteTextValidationTextView = view?.FindViewById<TextView>(Resource.Id.final_claim_error);
        this.finalQuoteRadioMyBravavelGroup = view?.FindViewById<BindableRadioGroup>(Resource.Id.final_claim_radio_group);
        this.finalQuoteRadioButtonYes = view?.FindViewById<AppCompatRadioButton>(Resource.Id.final_claim_yes_radio_button);
        this.finalQuoteRadioButtonNo = view?.FindViewById<AppCompatRadioButton>(Resource.Id.final_claim_no_radio_button);
        this.finalQuoteBackgroundView = view?.FindViewById<View>(Resource.Id.divider2);
        this.finalQuoteEdit = view?.FindViewById<TextView>(Resource.Id.total_cost_question);
        this.finalQuoteEditLayout = view?.FindViewById<TextInputLayout>(Resource.Id.total_cost_input_layout);
        this.finalQuoteEditTextEditText = view?.FindViewById<TextInputEditText>(Resource.Id.total_cost_input_edit_text);
        return view!;
    }

    /// <inheritdoc/>
    public override void OnActivityCreated(Bundle? savedState)
    {
        base.OnActivityCreated(savedState);
        // The footer text comes from a string resource id set once the activity exists.
        this.FooterText = this.GetString(2131952856);
    }

    /// <inheritdoc/>
    public override void OnResume()
    {
        base.OnResume();
        if (this.finalQuoteEditTextEditText != null)
        {
            // The filter is added here and removed in OnPause so it is attached only while the
            // fragment is resumed.
            DatePickerBinding.AddCurrencyFilter(this.finalQuoteEditTextEditText);
        }

        // Handlers are subscribed on resume and unsubscribed on pause; keeping this pairing stops
        // a second resume from adding duplicate handlers.
        this.humanSubmitTextView!.Click += this.ClickableText_Click;
        this.humanSubmitExceptionTextView!.Click += this.ClickableText_Click;
        // Every edit reformats the cost text, so the currency symbol stays in front while the user
        // types.
        this.finalQuoteEditTextEditText!.AfterTextChanged += this.FinalQuoteEditText_AfterTextChanged;
    }

    /// <inheritdoc/>
    public override void OnPause()
    {
        if (this.finalQuoteEditTextEditText != null)
        {
            DatePickerBinding.RemoveCurrencyFilter(this.finalQuoteEditTextEditText);
        }

        // Mirrors the subscriptions in OnResume, removing the same delegates before the base class
        // pauses.
        this.humanSubmitTextView!.Click -= this.ClickableText_Click;
        this.humanSubmitExceptionTextView!.Click -= this.ClickableText_Click;
        this.finalQuoteEditTextEditText!.AfterTextChanged -= this.FinalQuoteEditText_AfterTextChanged;
        base.OnPause();
    }

    /// <inheritdoc/>
    protected override void AttachBindings()
    {
        base.AttachBindings();
        // Two-way binding between HasPaidInFull (a nullable bool) and the radio group's checked
        // id, updating the source on checked-change events.
        this.RegisterBinding(BindingFactory.SetBinding(this, () => this.ViewModel.HasPaidInFull, () => this.humanSubmitMyBravavelRadioGroup!.CheckedId, ListStyle.Fourth, default(bool?), default(bool?))
                   .ObserveTargetEvent<RadioGroup.CheckedChangeEventArgs>(StringTable3.Get(1684))
                   .ConvertSourceToTarget(new Func<bool?, int>(value =>
                   {
                       // Source to target: true selects the Yes button id and false the No button
                       // id, while null gives 0, meaning no button checked.
                       if (value.HasValue)
                       {
                           return value.Value ? this.isleepSubmitRadioButtonYes!.Id : this.isleepSubmitRadioButtonNo!.Id;
                       }

                       return 0;
                   }))
                   .ConvertTargetToSource(new Func<int, bool?>(checkedId =>
                   {
                       // Target to source: id 0 maps back to null, the Yes id to true, and any
                       // other id to false.
                       if (checkedId != 0)
                       {
                           return checkedId == this.isleepSubmitRadioButtonYes!.Id;
                       }

                       return default(bool?);
                   })));

        // Same nullable-bool to checked-id mapping as above, applied to IsThisFinalClaim and its
        // own pair of buttons.
        this.RegisterBinding(BindingFactory.SetBinding(this, () => this.ViewModel.IsThisFinalClaim, () => this.finalQuoteRadioMyBravavelGroup!.CheckedId, ListStyle.Fourth, default(bool?), default(bool?))
                  .ObserveTargetEvent<RadioGroup.CheckedChangeEventArgs>(StringTable3.Get(1684))
                  .ConvertSourceToTarget(new Func<bool?, int>(value =>
                  {
                      if (value.HasValue)
                      {
                          return value.Value ? this.finalQuoteRadioButtonYes!.Id : this.finalQuoteRadioButtonNo!.Id;
                      }

                      return 0;
                  }))
                  .ConvertTargetToSource(new Func<int, bool?>(checkedId =>
                  {
                      if (checkedId != 0)
                      {
                          return checkedId == this.finalQuoteRadioButtonYes!.Id;
                      }

                      return default(bool?);
                  })));

        // A null or zero FinalCost shows an empty amount, which still gets the currency prefix;
        // for example 0 shows only the symbol and prefix. The reverse direction hands the raw
        // text, symbol included, to ToNullableDecimal.
        this.RegisterBinding(BindingFactory.SetBinding(this, () => this.ViewModel.FinalCost, () => this.finalQuoteEditTextEditText!.TextFormatted, ListStyle.Fourth, default(decimal?), default(decimal?))
            .ConvertSourceToTarget(new Func<decimal?, ICharSequence>(value => this.GetInputAmountSpannableString(value.HasValue && value.Value != 0m ? DecimalExtensions.ToCurrencyText(value.Value) : string.Empty)!))
            .ConvertTargetToSource(new Func<ICharSequence, decimal?>(value => StringConversionExtensions.ToNullableDecimal(value?.ToString() ?? string.Empty))));

        // Both answers feed the same visibility check, so a change to either one re-evaluates the
        // follow-up views.
        this.RegisterBinding(BindingFactory.SetBinding(this, () => this.ViewModel.HasPaidInFull, ListStyle.First, default(bool?), default(bool?))
            .WhenSourceChanges(new Action(CheckCanEnableEditTextInputHasPaidInFull)));

        this.RegisterBinding(BindingFactory.SetBinding(this, () => this.ViewModel.IsThisFinalClaim, ListStyle.First, default(bool?), default(bool?))
            .WhenSourceChanges(new Action(CheckCanEnableEditTextInputHasPaidInFull)));

        // Applies the visibility flags: the first controls the final-claim question block, the
        // second the cost question and input.
        void EditTextInputHasPaidInFull(bool isExpectedToShowText, bool isExpectedToShowEditableText)
        {
            this.humanSubmitBackgroundView!.Visibility = ViewStateExtensions.ToGoneIfFalse(isExpectedToShowText);
            this.finalQuoteTextView!.Visibility = ViewStateExtensions.ToGoneIfFalse(isExpectedToShowText);
            this.finalQuoteRadioMyBravavelGroup!.Visibility = ViewStateExtensions.ToGoneIfFalse(isExpectedToShowText);
            // The final-claim error is hidden together with its question, but it is not shown
            // again here when the question reappears; OnFieldValidated handles that.
            if (!isExpectedToShowText)
            {
                this.finalQuoteTextValidationTextView!.Visibility = ViewStates.Gone;
            }

            this.finalQuoteBackgroundView!.Visibility = ViewStateExtensions.ToGoneIfFalse(isExpectedToShowEditableText);
            this.finalQuoteEdit!.Visibility = ViewStateExtensions.ToGoneIfFalse(isExpectedToShowEditableText);
            this.finalQuoteEditLayout!.Visibility = ViewStateExtensions.ToGoneIfFalse(isExpectedToShowEditableText);
        }

        void CheckCanEnableEditTextInputHasPaidInFull()
        {
            // Only an explicit false shows the follow-up; null, meaning not answered yet, hides it
            // like true. For example HasPaidInFull false and IsThisFinalClaim true shows both
            // blocks, while HasPaidInFull false and IsThisFinalClaim null shows only the
            // final-claim question.
            var isExpectedToShowText = this.ViewModel.HasPaidInFull == false;
            var isExpectedToShowEditableText = isExpectedToShowText && this.ViewModel.IsThisFinalClaim == true;
            EditTextInputHasPaidInFull(isExpectedToShowText, isExpectedToShowEditableText);
        }
    }

    /// <inheritdoc/>
    protected override void OnFieldValidated(
        string propertyName,
        string validationMessage,
        bool isFieldDirty,
        ref bool isDataValid)
    {
        switch (propertyName)
        {
            // Writes the message, shows the error view only when the data is invalid, and hands
            // the group to ScrollWhenLaidOut with the validity and dirty flags.
            case nameof(this.ViewModel.HasPaidInFull):
                this.humanSubmitValidationTextView!.Text = validationMessage;
                this.humanSubmitValidationTextView!.Visibility = ViewStateExtensions.ToGoneIfTrue(isDataValid);
                this.ScrollWhenLaidOut(isDataValid, isFieldDirty, this.humanSubmitMyBravavelRadioGroup!);
                break;
            case nameof(this.ViewModel.IsThisFinalClaim):
                this.finalQuoteTextValidationTextView!.Text = validationMessage;
                // The error is shown or hidden only while the question is visible, so a hidden
                // question never brings up its error text.
                if (this.finalQuoteRadioMyBravavelGroup!.Visibility == ViewStates.Visible)
                {
                    this.finalQuoteTextValidationTextView!.Visibility = ViewStateExtensions.ToGoneIfTrue(isDataValid);
                }

                this.ScrollWhenLaidOut(isDataValid, isFieldDirty, this.finalQuoteRadioMyBravavelGroup);
                break;
            case nameof(this.ViewModel.FinalCost):
                // The cost error uses the input layout's own Error text instead of a separate
                // view.
                this.finalQuoteEditLayout!.Error = validationMessage;
                this.ScrollWhenLaidOut(isDataValid, isFieldDirty, this.finalQuoteEditLayout);
                // Focus moves to the cost input only when it is invalid and has been edited.
                if (!isDataValid && isFieldDirty)
                {
                    this.finalQuoteEditTextEditText!.RequestFocus();
                }

                break;
        }
    }

    /// <inheritdoc/>
    protected override void ReleaseAndroidReferences()
    {
        // Each Java-backed view wrapper is disposed and its field nulled before the base release
        // runs.
        this.isleepSubmitRadioButtonYes?.Dispose();
        this.isleepSubmitRadioButtonYes = null;
        this.isleepSubmitRadioButtonNo?.Dispose();
        this.isleepSubmitRadioButtonNo = null;
        this.finalQuoteRadioButtonNo?.Dispose();
        this.finalQuoteRadioButtonNo = null;
        this.finalQuoteRadioButtonYes?.Dispose();
        this.finalQuoteRadioButtonYes = null;
        this.humanSubmitMyBravavelRadioGroup?.Dispose();
        this.humanSubmitMyBravavelRadioGroup = null;
        this.humanSubmitTextView?.Dispose();
        this.humanSubmitTextView = null;
        this.humanSubmitExceptionTextView?.Dispose();
        this.humanSubmitExceptionTextView = null;
        this.humanSubmitValidationTextView?.Dispose();
        this.humanSubmitValidationTextView = null;
        this.finalQuoteRadioMyBravavelGroup?.Dispose();
        this.finalQuoteRadioMyBravavelGroup = null;
        this.finalQuoteTextView?.Dispose();
        this.finalQuoteTextView = null;
        this.finalQuoteTextValidationTextView?.Dispose();
        this.finalQuoteTextValidationTextView = null;
        this.humanSubmitBackgroundView?.Dispose();
        this.humanSubmitBackgroundView = null;
        this.finalQuoteBackgroundView?.Dispose();
        this.finalQuoteBackgroundView = null;
        this.finalQuoteEditLayout?.Dispose();
        this.finalQuoteEditLayout = null;
        this.finalQuoteEditTextEditText?.Dispose();
        this.finalQuoteEditTextEditText = null;
        this.finalQuoteEdit?.Dispose();
        this.finalQuoteEdit = null;
        base.ReleaseAndroidReferences();
    }

    private void FinalQuoteEditText_AfterTextChanged(object? sender, AfterTextChangedEventArgs? e)
    {
        // Setting TextFormatted below raises AfterTextChanged again; this early return ends that
        // nested call.
        if (this.isTextChanged)
        {
            return;
        }

        this.isTextChanged = true;
        // Removes every currency symbol and trims the text so the symbol is not doubled. For
        // example "$ 12" becomes "12", which is rebuilt as the symbol, the prefix string and "12".
        var inputAmountText = e?.Editable?.ToString()?.Replace(this.cultureInfo.NumberFormat.CurrencySymbol, string.Empty);
        inputAmountText = inputAmountText?.Trim();
        this.finalQuoteEditTextEditText!.TextFormatted = this.GetInputAmountSpannableString(inputAmountText);
        // Replacing the text would otherwise leave the cursor out of place, so it is moved to the
        // end.
        this.finalQuoteEditTextEditText.SetSelection(this.finalQuoteEditTextEditText.Text?.Length ?? 0);
        this.isTextChanged = false;
    }

    /// <summary>
    /// Lets a tap on either label text check its radio button: the first label selects Yes, and any
    /// other sender selects No.
    /// </summary>
    private void ClickableText_Click(object? sender, EventArgs? e)
    {
        if (this.humanSubmitMyBravavelRadioGroup == null)
        {
            return;
        }

        this.humanSubmitMyBravavelRadioGroup.CheckedId = sender == this.humanSubmitTextView
            ? this.isleepSubmitRadioButtonYes!.Id
            : this.isleepSubmitRadioButtonNo!.Id;
    }

    /// <summary>
    /// Builds the displayed amount. If the value already holds the currency symbol, the prefix
    /// string is put in front of each occurrence; otherwise the symbol and prefix are put in front
    /// of the value, and a null value gives the symbol and prefix alone.
    /// </summary>
    private ICharSequence? GetInputAmountSpannableString(string? value)
    {
        string currencySymbol = this.cultureInfo.NumberFormat.CurrencySymbol;

        var input = value?.Contains(currencySymbol) == true
            ? new SpannableString(value.Replace(currencySymbol, StringTable3.Get(2483) + currencySymbol))
            : new SpannableString(currencySymbol + StringTable3.Get(2483) + value);

        // Colours the first currencySymbol.Length characters, which is the symbol when it comes
        // first, for example index 0 to 1 for "$".
        input.SetSpan(this.lazyForegroundColorSpan.Value, 0, currencySymbol.Length, SpanTypes.ExclusiveExclusive);
        return input;
    }
}
