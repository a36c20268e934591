/*
 * Base class for payment form fragments built on a validatable model. FindViews fills the
 * protected view fields from an inflated layout, and ReleaseAndroidReferences disposes and clears
 * them; between those calls the fields may be null. Two adapter helpers build spinner item views
 * from a ScheduledPaymentAmount and reuse recycled views. A keyboard helper hides the soft input.
 * The per-field validation hook is overridden to do nothing.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Autofac;
using Google.Android.Material.TextField;

namespace App.Claims
{
    public class PaymentFormBase<T> : FormFragment<T>
        where T : ValidatableModel<T>
    {
        /// <summary>
        /// Resolves the date formatter from the container only when Value is first read.
        /// </summary>
        protected readonly Lazy<IDateFormatter> ViewModelLazy;
        /// <summary>
        /// Assigned by FindViews and set back to null by ReleaseAndroidReferences, so subclasses
        /// must check for null outside that window.
        /// </summary>
        protected AppCompatSpinner FrequencySpinner;
        protected TextInputEditText AmountInput;
        protected TextView TitleLabel;
        protected View DividerView;
        protected TextView FrequencyLabel;
        protected TextView AmountLabel;
        protected BottomButtonBar PaymentTypeSelector;

        protected PaymentFormBase()
        {
            ViewModelLazy = new Lazy<IDateFormatter>(() =>
            ContainerBootstrap.Container.Resolve<IDateFormatter>());
        }

        /// <summary>
        /// Runtime constructor for a Java peer; it sets up the same lazy formatter as the default
        /// constructor.
        /// </summary>
        protected PaymentFormBase(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            ViewModelLazy = new Lazy<IDateFormatter>(() =>
          ContainerBootstrap.Container.Resolve<IDateFormatter>());
        }

        protected void HideKeyboard()
        {
            var currentFocus = Activity?.Window?.CurrentFocus;

            // The focused view's window token is preferred; with nothing focused, the decor view's
            // token is used.
            var windowToken = currentFocus?.WindowToken ??
                              Activity?.Window?.DecorView.WindowToken;

            // Returns without hiding when there is no activity or the service is not an
            // InputMethodManager.
            if (Activity?.GetSystemService(Context.InputMethodService) is not InputMethodManager inputMethodManager)
            {
                return;
            }

            inputMethodManager.HideSoftInputFromWindow(windowToken, HideSoftInputFlags.None);
        }

        /// <summary>
        /// A new item view is inflated only when none is recycled; the text is set on every call,
        /// so a recycled convertView shows the item at its new position.
        /// </summary>
        protected View? CreateFrequencyItemView(int position, ScheduledPaymentAmount? paymentFrequency, View? convertView)
        {
            if (convertView == null)
            {
                // The fragment's root view is passed only so layout params resolve; attachToRoot
                // is false so the adapter owns placement.
                convertView = LayoutInflater.Inflate(Resource.Layout.payment_method_selection_multiple_action_tap_spinner_item, (ViewGroup?)View, false);
            }

            var textView = convertView?.FindViewById<CheckedTextView>(Resource.Id.claims_payment_frequency_multi_item_value);
            if (textView != null)
            {
                // A missing item or frequency sets the text to null, clearing any name left on a
                // recycled view.
                textView.Text = paymentFrequency?.PaymentFrequency != null
                ? PaymentFrequencyExtensions.GetPaymentFrequencyName(paymentFrequency.PaymentFrequency.Value) : null;
            }

            return convertView;
        }

        /// <summary>
        /// Same recycling rule as CreateFrequencyItemView: the frequency and amount text are set
        /// on every call, whether the view is freshly inflated or recycled.
        /// </summary>
        protected View? CreatePaymentItemView(int position, ScheduledPaymentAmount? paymentFrequency, View? convertView)
        {
            if (convertView == null)
            {
                convertView = LayoutInflater.Inflate(Resource.Layout.payment_method_selection_selected_item, (ViewGroup?)View, false);
            }

            var paymentFrequencyTextView = convertView?.FindViewById<TextView>(Resource.Id.claims_payment_frequency_selected_item_value);

            if (paymentFrequencyTextView != null)
            {
                paymentFrequencyTextView.Text = paymentFrequency?.PaymentFrequency != null
                ? PaymentFrequencyExtensions.GetPaymentFrequencyName(paymentFrequency.PaymentFrequency.Value) : null;
            }

            var amountTextView = convertView?.FindViewById<TextView>(Resource.Id.claims_amount_selected_item_value);

            // Amount text is set only when an amount exists; otherwise the view's current text
            // stays.
            if (amountTextView != null && paymentFrequency != null && paymentFrequency.Amount.HasValue)
            {
                // The amount is formatted with dollar units, for example a value of 50 is passed
                // through ToClaimUnitText as a Dollar amount.
                amountTextView.Text = DecimalExtensions.ToClaimUnitText(paymentFrequency.Amount.Value, Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.UnitType.Dollar);
            }

            return convertView;
        }

        /// <summary>
        /// Each lookup yields null when the view is null or the ID is absent from the layout.
        /// </summary>
        protected void FindViews(View view)
        {
            FrequencySpinner = view?.FindViewById<AppCompatSpinner>(Resource.Id.payment_method_selection_payment_frequency_spinner);
            AmountInput = view?.FindViewById<TextInputEditText>(Resource.Id.payment_method_selection_payment_frequency_amount);
            TitleLabel = view?.FindViewById<TextView>(Resource.Id.payment_method_selection_payment_frequency_amount_unit);
            DividerView = view?.FindViewById<View>(Resource.Id.payment_method_selection_pay_day_of_month_divider_line);
            FrequencyLabel = view?.FindViewById<TextView>(Resource.Id.payment_method_selection_pay_day_of_month_selector);
            AmountLabel = view?.FindViewById<TextView>(Resource.Id.payment_method_selection_payment_frequency_amount_text_view);
            PaymentTypeSelector = view?.FindViewById<BottomButtonBar>(Resource.Id.bottom_button_bar);
        }

        /// <summary>
        /// Each view is disposed and nulled so no native references outlive the fragment's view.
        /// </summary>
        protected override void ReleaseAndroidReferences()
        {
            if (PaymentTypeSelector is not null)
            {
                PaymentTypeSelector.Dispose();
            }

            PaymentTypeSelector = null;

            if (AmountInput is not null)
            {
                AmountInput.Dispose();
            }

            AmountInput = null;

            if (TitleLabel is not null)
            {
                TitleLabel.Dispose();
            }

            TitleLabel = null;

            if (DividerView is not null)
            {
                DividerView.Dispose();
            }

            DividerView = null;

            if (FrequencyLabel is not null)
            {
                FrequencyLabel.Dispose();
            }

            FrequencyLabel = null;

            if (AmountLabel is not null)
            {
                AmountLabel.Dispose();
            }

            AmountLabel = null;

            if (FrequencySpinner is not null)
            {
                // The adapter is detached before disposal so the spinner no longer holds it.
                FrequencySpinner.Adapter = null;
                FrequencySpinner.Dispose();
                FrequencySpinner = null;
            }

            base.ReleaseAndroidReferences();
        }

        /// <summary>
        /// Left empty, so per-field results are ignored here and allFieldsValid is passed back
        /// unchanged.
        /// </summary>
        protected override void OnFieldValidated(string? fieldKey, string? stringValue, bool isValid, ref bool allFieldsValid)
        {
        }
    }
}
