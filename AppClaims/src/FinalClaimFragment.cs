/*
 * Runs a claim form step where the user picks a type of hospitalization, answers whether this is
 * the final claim and enters a final cost, all kept in two-way sync with FinalClaimViewModel.
 * OnCreateView looks up the views, and OnResume and OnPause attach and detach the click, text and
 * currency-filter handlers as a pair. AttachBindings maps the view model's nullable booleans to
 * radio button ids and its decimal cost to formatted text. A change to either answer reruns
 * OnRadioButtonHospitalizationClicked, which shows the later questions step by step.
 * ReleaseAndroidReferences disposes and clears every view field.
 */
using System;
using System.Globalization;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using Google.Android.Material.TextField;
using RadioGroup = Android.Widget.RadioGroup;

namespace App.Claims
{
    public class FinalClaimFragment : ViewModelFragment3<FinalClaimViewModel>
    {
        private TextView claimTypeDayCase;
        private TextView claimTypeHospital;
        private TextView typeOfCareLabelTV;
        private SelectionRadioGroup typeOfHospitalizationRadioGrp;
        private AppCompatRadioButton radioDrHospital;
        private AppCompatRadioButton radioGpHospital;
        private View typeOfHospitalizationErrorIV;
        private TextView typeOfHospitalizationErrorTV;
        private SelectionRadioGroup finalClaimRadioGroup;
        private AppCompatRadioButton yesTextViewFinalClaim;
        private AppCompatRadioButton noTextViewFinalClaim;
        private View finalClaimErrorIV;
        private TextView finalClaimErrorTV;
        private TextView finalCostLabelTV;
        private TextInputLayout costErrorContainer;
        private TextInputEditText finalCostET;
        /// <summary>
        /// Supplies the currency symbol that is stripped from typed text and put back at the start
        /// by GetFormattedCurrencyValue. The culture name comes from a resource string.
        /// </summary>
        private readonly CultureInfo cultureInfo = CultureInfo.GetCultureInfo(ResourceStrings.GetString(25891));
        /// <summary>
        /// One span instance, shared by every formatted value, colours the currency symbol at the
        /// start of the cost text.
        /// </summary>
        private readonly Lazy<ForegroundColorSpan> poundSymbolSpan = new(new ForegroundColorSpan(new Color(ContextCompat.GetColor(Android.App.Application.Context, 2131099741))));
        /// <summary>
        /// Guards against re-entry, because assigning TextFormatted inside AfterTextChanged raises
        /// AfterTextChanged again. Without it, reformatting would recurse with no end.
        /// </summary>
        private bool isChanging;

        public FinalClaimFragment()
        {
            // Required empty constructor
        }

        /// <summary>
        /// Constructor the Android runtime uses when it wraps an existing Java instance of the
        /// fragment.
        /// </summary>
        public FinalClaimFragment(IntPtr handle, JniHandleOwnership transfer)
            : base (handle, transfer)
        {
        }

        /// <inheritdoc/>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // The view is inflated with attachToRoot false, so the container attaches it itself.
            View view = inflater.Inflate(2131558763, container, false);

            // Every lookup uses ?., so a null inflation leaves the fields null here rather than
            // throwing.
            typeOfHospitalizationRadioGrp = view?.FindViewById<SelectionRadioGroup>(2131363301);

            radioDrHospital = view?.FindViewById<AppCompatRadioButton>(2131363302);
            radioGpHospital = view?.FindViewById<AppCompatRadioButton>(2131363298);
            claimTypeHospital = view?.FindViewById<TextView>(2131363303);
            claimTypeDayCase = view?.FindViewById<TextView>(2131363299);
            typeOfCareLabelTV = view?.FindViewById<TextView>(2131362578);
            typeOfHospitalizationErrorIV = view?.FindViewById<View>(2131362444);
            typeOfHospitalizationErrorTV = view?.FindViewById<TextView>(2131363297);
            finalClaimRadioGroup = view?.FindViewById<SelectionRadioGroup>(2131362579);
            yesTextViewFinalClaim = view?.FindViewById<AppCompatRadioButton>(2131362581);
            noTextViewFinalClaim = view?.FindViewById<AppCompatRadioButton>(2131362577);
            finalClaimErrorIV = view?.FindViewById<View>(2131362445);
            finalClaimErrorTV = view?.FindViewById<TextView>(2131362574);
            finalCostLabelTV = view?.FindViewById<TextView>(2131363936);
            costErrorContainer = view?.FindViewById<TextInputLayout>(2131363935);
            finalCostET = view?.FindViewById<TextInputEditText>(2131363934);

            return view;
        }

        /// <inheritdoc/>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            // The title is set here, once the hosting activity exists.
            ToolbarTitle = GetString(2131952895);
        }

        /// <inheritdoc/>
        public override void OnResume()
        {
            base.OnResume();

            if (finalCostET is not null)
            {
                // This is added on resume and removed in OnPause, so the filter is never applied
                // twice to the same field.
                DatePickerBinding.AddCurrencyFilter(finalCostET);
            }

            // Each subscription here is matched by a removal in OnPause. Without that removal,
            // every resume would add another handler and each click or edit would run it several
            // times.
            claimTypeHospital.Click += OnOptionButtonClicked;
            claimTypeDayCase.Click += OnOptionButtonClicked;
            finalCostET.AfterTextChanged += OnFinalCostETTextChanged;
        }

        /// <inheritdoc/>
        public override void OnPause()
        {
            if (finalCostET is not null)
            {
                DatePickerBinding.RemoveCurrencyFilter(finalCostET);
            }

            claimTypeHospital.Click -= OnOptionButtonClicked;
            claimTypeDayCase.Click -= OnOptionButtonClicked;
            finalCostET.AfterTextChanged -= OnFinalCostETTextChanged;
            // The base pause runs only after every handler is detached.
            base.OnPause();
        }

        /// <inheritdoc/>
        protected override void AttachBindings()
        {
            base.AttachBindings();

            // Maps HasPaidInFull to the selected id of the hospitalization group: null becomes 0,
            // meaning no selection, and the reverse uses GetHasPaidInFull. The target event named
            // by the resource string is observed so user selections flow back to the view model.
            this.AddBinding(BindingFactory2.CreateBinding<bool?, int>(this, () => ViewModel.HasPaidInFull, () => typeOfHospitalizationRadioGrp.SelectedButtonId, BindingMode.TwoWay, default, default)
                .ObserveTargetEvent<RadioGroup.CheckedChangeEventArgs>(ResourceStrings.GetString(25924))
                .ConvertSourceToTarget(GetIdFromHasPaidInFull)
                .ConvertTargetToSource(GetHasPaidInFull));

            // Maps IsThisFinalClaim to the yes/no group in the same way, with 0 standing for no
            // answer.
            this.AddBinding(BindingFactory2.CreateBinding<bool?, int>(this, () => ViewModel.IsThisFinalClaim, () => finalClaimRadioGroup.SelectedButtonId, BindingMode.TwoWay, default, default)
                .ObserveTargetEvent<RadioGroup.CheckedChangeEventArgs>(ResourceStrings.GetString(25924))
                .ConvertSourceToTarget(GetIdFromIsThisFinalClaim)
                .ConvertTargetToSource(GetIsThisFinalClaim));

            // The cost is shown as symbol-prefixed text. Edits are parsed back with
            // ParseCurrencyOrNull, and a null sequence is treated as an empty string.
            this.AddBinding(BindingFactory2.CreateBinding<decimal?, Java.Lang.ICharSequence>(this, () => ViewModel.FinalCost, () => finalCostET.TextFormatted, BindingMode.TwoWay, default, default)
                .ConvertSourceToTarget(GetIdFromFormattedFinalCost)
                .ConvertTargetToSource(value => TextParsingExtensions.ParseCurrencyOrNull(value?.ToString() ?? string.Empty)));

            // Both answers drive the same visibility refresh, so changing either one recomputes
            // every dependent view.
            this.AddBinding(BindingFactory2.CreateSourceBinding<bool?>(this, () => ViewModel.HasPaidInFull, BindingMode.OneWay, default, default)
                .WhenSourceChanges(OnRadioButtonHospitalizationClicked));

            this.AddBinding(BindingFactory2.CreateSourceBinding<bool?>(this, () => ViewModel.IsThisFinalClaim, BindingMode.OneWay, default, default)
                .WhenSourceChanges(OnRadioButtonHospitalizationClicked));
        }

        /// <inheritdoc/>
        protected override void OnFieldValidated(string fieldName, string displayMessage, bool isValid, ref bool shouldShowWarning)
        {
            // The field name is matched against resource strings, and only the matching group's
            // error views are updated.
            if (fieldName == ResourceStrings.GetString(25942))
            {
                typeOfHospitalizationErrorTV.Text = displayMessage;
                typeOfHospitalizationErrorTV.Visibility = ViewStateExtensions.ToVisibilityGoneWhenTrue(shouldShowWarning);
                SetValidationVisibility(shouldShowWarning, isValid, typeOfHospitalizationRadioGrp);
            }
            else if (fieldName == ResourceStrings.GetString(26022))
            {
                finalClaimErrorTV.Text = displayMessage;
                // The error text changes visibility only while the final-claim question is shown,
                // so a hidden question never reveals its error.
                if (finalClaimRadioGroup.Visibility == ViewStates.Visible)
                {
                    finalClaimErrorTV.Visibility = ViewStateExtensions.ToVisibilityGoneWhenTrue(shouldShowWarning);
                }

                SetValidationVisibility(shouldShowWarning, isValid, finalClaimRadioGroup);
            }
            else if (fieldName == ResourceStrings.GetString(26039))
            {
                costErrorContainer.Error = displayMessage;
                SetValidationVisibility(shouldShowWarning, isValid, costErrorContainer);

                // The cost field gets focus only when no warning is shown and the value is valid.
                if (!shouldShowWarning && isValid)
                {
                    finalCostET.RequestFocus();
                }
            }
        }

        /// <inheritdoc/>
        protected override void ReleaseAndroidReferences()
        {
            // Each view is disposed and its field cleared, so no Java peer is kept after the views
            // go away. The base release runs last.
            radioDrHospital?.Dispose();
            radioDrHospital = default!;

            radioGpHospital?.Dispose();
            radioGpHospital = default!;

            typeOfHospitalizationRadioGrp?.Dispose();
            typeOfHospitalizationRadioGrp = default!;

            claimTypeHospital?.Dispose();
            claimTypeHospital = default!;

            claimTypeDayCase?.Dispose();
            claimTypeDayCase = default!;

            typeOfHospitalizationErrorTV?.Dispose();
            typeOfHospitalizationErrorTV = default!;

            yesTextViewFinalClaim?.Dispose();
            yesTextViewFinalClaim = default!;

            noTextViewFinalClaim?.Dispose();
            noTextViewFinalClaim = default!;

            finalClaimRadioGroup?.Dispose();
            finalClaimRadioGroup = default!;

            typeOfCareLabelTV?.Dispose();
            typeOfCareLabelTV = default!;

            typeOfHospitalizationErrorIV?.Dispose();
            typeOfHospitalizationErrorIV = default!;

            finalClaimErrorIV?.Dispose();
            finalClaimErrorIV = default!;

            finalClaimErrorTV?.Dispose();
            finalClaimErrorTV = default!;

            costErrorContainer?.Dispose();
            costErrorContainer = default!;

            finalCostET?.Dispose();
            finalCostET = default!;

            finalCostLabelTV?.Dispose();
            finalCostLabelTV = default!;

            base.ReleaseAndroidReferences();
        }

        /// <summary>
        /// Reformats the cost after every edit so the currency symbol stays at the front and the
        /// caret stays at the end.
        /// </summary>
        private void OnFinalCostETTextChanged(object sender, AfterTextChangedEventArgs e)
        {
            if (isChanging)
            {
                return;
            }
            else
            {
                isChanging = true;
            }

            // The symbol is stripped and the text trimmed so formatting starts from the bare
            // number. For example, with symbol S, "S 12.5" becomes "12.5".
            string dirty = e?.Editable?.ToString()?.Replace(cultureInfo.NumberFormat.CurrencySymbol, string.Empty);
            dirty = dirty?.Trim();

            // This assignment raises AfterTextChanged again. The isChanging flag makes that nested
            // call return at once.
            finalCostET.TextFormatted = GetFormattedCurrencyValue(dirty);
            // Replacing the text resets the selection, so the caret is moved back to the end of
            // the new text.
            finalCostET.SetSelection(finalCostET.Text?.Length ?? default);
            isChanging = false;
        }

        /// <summary>
        /// A null HasPaidInFull counts as paid, and a null IsThisFinalClaim counts as not final.
        /// For example, with HasPaidInFull null, everything after the first question is hidden.
        /// With false and IsThisFinalClaim null, the final-claim question shows but the cost does
        /// not. With false and true, both show.
        /// </summary>
        private void OnRadioButtonHospitalizationClicked()
        {
            bool isNotPaidInFull = !(ViewModel.HasPaidInFull ?? true);
            bool isfinalClaim = isNotPaidInFull && (ViewModel.IsThisFinalClaim ?? false);

            typeOfHospitalizationErrorIV.Visibility = ViewStateExtensions.ToVisibilityGoneWhenFalse(isNotPaidInFull);
            typeOfCareLabelTV.Visibility = ViewStateExtensions.ToVisibilityGoneWhenFalse(isNotPaidInFull);
            finalClaimRadioGroup.Visibility = ViewStateExtensions.ToVisibilityGoneWhenFalse(isNotPaidInFull);
            // When the question is hidden its error text is hidden too. Otherwise OnFieldValidated
            // decides whether the error shows.
            if (!isNotPaidInFull)
            {
                finalClaimErrorTV.Visibility = ViewStates.Gone;
            }

            finalClaimErrorIV.Visibility = ViewStateExtensions.ToVisibilityGoneWhenFalse(isfinalClaim);
            finalCostLabelTV.Visibility = ViewStateExtensions.ToVisibilityGoneWhenFalse(isfinalClaim);
            costErrorContainer.Visibility = ViewStateExtensions.ToVisibilityGoneWhenFalse(isfinalClaim);
        }

        private void OnOptionButtonClicked(object sender, EventArgs e)
        {
            if (typeOfHospitalizationRadioGrp is null)
            {
                return;
            }

            // The labels act as extra tap targets. claimTypeHospital selects radioDrHospital, and
            // any other sender selects radioGpHospital.
            typeOfHospitalizationRadioGrp.SelectedButtonId = sender == claimTypeHospital ? radioDrHospital.Id : radioGpHospital.Id;
        }

        private SpannableString GetFormattedCurrencyValue(string value)
        {
            var currencySymbol = cultureInfo.NumberFormat.CurrencySymbol;
            // If the symbol is already present, the resource string is inserted before each
            // occurrence of it. Otherwise the text is built as symbol, then resource string, then
            // value.
            SpannableString returnValue = value.Contains(currencySymbol)
                ? new SpannableString(value.Replace(currencySymbol, ResourceStrings.GetString(26045) + currencySymbol))
                : new SpannableString(currencySymbol + ResourceStrings.GetString(26045) + value);
            // The span covers the first currencySymbol.Length characters. ExclusiveExclusive keeps
            // text typed at its edges from taking on the colour.
            returnValue.SetSpan(poundSymbolSpan.Value, 0, currencySymbol.Length, SpanTypes.ExclusiveExclusive);
            return returnValue;
        }

        private bool? GetHasPaidInFull(int value)
        {
            // An id of 0 means nothing is selected and gives null. Any other id gives true only
            // for radioDrHospital, so radioGpHospital's id gives false.
            return value != 0 ? value == radioDrHospital.Id : null;
        }

        private int GetIdFromHasPaidInFull(bool? value)
        {
            // This is the inverse of GetHasPaidInFull: null gives 0, false gives radioGpHospital's
            // id and true gives radioDrHospital's id.
            return !value.HasValue
                ? 0
                : !value.Value ? radioGpHospital.Id : radioDrHospital.Id;
        }

        private bool? GetIsThisFinalClaim(int value)
        {
            // An id of 0 gives null. Otherwise the result is true only for the yes button's id.
            return value != 0 ? value == yesTextViewFinalClaim.Id : null;
        }

        private int GetIdFromIsThisFinalClaim(bool? value)
        {
            // Null gives 0, which clears the group. False selects the no button and true selects
            // the yes button.
            return !value.HasValue
                ? 0
                : !value.Value ? noTextViewFinalClaim.Id : yesTextViewFinalClaim.Id;
        }

        private Java.Lang.ICharSequence GetIdFromFormattedFinalCost(decimal? value)
        {
            // Null and zero both become an empty string, so the field shows only the symbol
            // prefix. For example, 0 becomes "" and then the symbol plus the resource string.
            var finalValue = value.HasValue && value != 0 ? CurrencyExtensions.ToCurrencyString(value.Value) : string.Empty;
            return GetFormattedCurrencyValue(finalValue);
        }
    }
}
