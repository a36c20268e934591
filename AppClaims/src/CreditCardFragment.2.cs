/*
 * The fragment shows one payment card: its masked number, or a new-card label when there is none,
 * a card-brand image and a spoken description, all bound to a CreditCardViewModel2. OnCreateView
 * gets a view model from the service locator if none was passed in, inflates the layout and wires
 * the card-type row to the view model's navigation command. OnSaveInstanceState writes the card
 * fields into the bundle under the key constants, and OnViewCreated reads them back into the view
 * model. OnResume starts loading card details, OnPause hides the soft keyboard, and
 * ReleaseAndroidReferences disposes and clears each cached view.
 */
namespace App.Claims
{
    using System;
    using System.Linq.Expressions;
    using Android.OS;
    using Android.Runtime;
    using Android.Views;
    using Android.Views.InputMethods;
    using Android.Widget;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;
    using Bravavel.Mobile.MyBravavel.Droid;

    /// <summary>
    /// Credit card fragment.
    /// </summary>
    public class CreditCardFragment : BindableFragment<CreditCardViewModel2>
    {
        /// <summary>
        /// Bundle keys for the saved card state. OnSaveInstanceState and OnViewCreated must use the
        /// same key for each value, or the value is lost when the fragment is recreated.
        /// </summary>
        private const string CreditCardTypeKey = "payments.uplifted.creditcard.creditcardtype";
        private const string CardNumberMaskedKey = "payments.uplifted.creditcard.cardnumbermasked";
        private const string CardIdKey = "payments.uplifted.creditcard.cardid";
        private const string CardViewContentDescriptionKey = "payments.uplifted.creditcard.cardviewcontentdescription";
        private const string IsFromOneOffScreenKey = "creditcard.input.isfromoneoffscreen";

        /// <summary>
        /// Set by the view-model constructor. When the fragment is built by the parameterless or
        /// JNI-handle constructor it stays null until OnCreateView resolves it.
        /// </summary>
        private CreditCardViewModel2 viewModel;

        private LinearLayout creditCardTypeButton;
        private ImageView cardTypeImage;
        private TextView cardNumberText;
        private RelativeLayout progressBarWrapper;
        private View creditCardInputLayout;

        /// <summary>
        /// Initializes a new instance of the <see cref="CreditCardFragment"/> class.
        /// </summary>
        public CreditCardFragment()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CreditCardFragment"/> class.
        /// </summary>
        /// <param name="viewModel">ViewModel for the corresponding view.</param>
        public CreditCardFragment(CreditCardViewModel2 viewModel)
        {
            this.viewModel = viewModel;
        }

        /// <inheritdoc/>
        public CreditCardFragment(nint handle, Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        /// <inheritdoc/>
        protected override CreditCardViewModel2 ViewModel
        {
            get
            {
                return this.viewModel;
            }
        }

        /// <inheritdoc/>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // This must run before the ViewModel property is used below, because a fragment built
            // without a view model would otherwise pass a null command source to SetCommand.
            if (this.viewModel == null)
            {
                this.viewModel = ServiceLocator.Current.Resolve<CreditCardViewModel2>();
            }

            var view = inflater.Inflate(Resource.Layout.payment_mycard_activity, container, false);
            this.cardNumberText = view?.FindViewById<TextView>(Resource.Id.energy_card_value);
            this.creditCardTypeButton = view?.FindViewById<LinearLayout>(Resource.Id.payment_select_credit_card_type_button);

            // Tapping the card-type row runs NavigateToCreditCardInputCommand.
            BindingFactory2.SetCommand(this.creditCardTypeButton, ResourceStrings.GetString(19306), this.ViewModel.NavigateToCreditCardInputCommand);
            // The image and number views are looked up inside the button, so both are null if the
            // button is not found in the layout.
            this.cardTypeImage = this.creditCardTypeButton?.FindViewById<ImageView>(Resource.Id.energy_card_master_card_img);
            this.cardNumberText = this.creditCardTypeButton?.FindViewById<TextView>(Resource.Id.energy_card_value);
            this.progressBarWrapper = view?.FindViewById<RelativeLayout>(Resource.Id.progressbarwrapper);
            this.creditCardInputLayout = view?.FindViewById<View>(Resource.Id.creditCardInputLayout);
            return view;
        }

        /// <inheritdoc/>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // The bundle is null on a first creation, so the view model keeps its own values. It
            // is only overwritten when the fragment is recreated.
            if (savedInstanceState != null)
            {
                // The type is always saved as an int, with 5 used when it is null. A null type
                // therefore comes back as the CardType whose value is 5, not as null.
                this.ViewModel.CreditCardType = (CardType)savedInstanceState.GetInt(CreditCardTypeKey);

                this.ViewModel.CardViewAccessibilityText = savedInstanceState.GetString(CardViewContentDescriptionKey);

                this.ViewModel.CardNumberMasked = savedInstanceState.GetString(CardNumberMaskedKey);

                // The id is only written when it is not null, so a missing key gives null here and
                // CardId is left unchanged. For example, a CardId of 42 is saved as "42" and
                // parsed back to 42.
                var idCheck = savedInstanceState.GetString(CardIdKey);
                if (!string.IsNullOrEmpty(idCheck))
                {
                    this.ViewModel.CardId = int.Parse(idCheck);
                }

                // GetBoolean returns false when the key is absent.
                this.ViewModel.IsFromOneOffScreen = savedInstanceState.GetBoolean(IsFromOneOffScreenKey);
            }
        }

        /// <inheritdoc/>
        public override void OnPause()
        {
            // The keyboard is hidden before the base pause runs, while the activity window can
            // still be reached.
            this.HideKeyboard();
            base.OnPause();
        }

        /// <inheritdoc/>
        public override void OnResume()
        {
            base.OnResume();
            // The call is not awaited, so OnResume returns before loading finishes. Loaded values
            // reach the views through the bindings.
            this.ViewModel.LoadCardDetailsAsync();

            this.progressBarWrapper?.RequestLayout();
        }

        /// <inheritdoc/>
        public override void OnSaveInstanceState(Bundle outState)
        {
            // State can be saved before OnCreateView has resolved a view model. In that case
            // nothing card-related is written.
            if (this.ViewModel != null)
            {
                outState.PutString(CardViewContentDescriptionKey, this.ViewModel.CardViewAccessibilityText);
                outState.PutInt(CreditCardTypeKey, (int?)this.ViewModel.CreditCardType ?? 5);
                outState.PutString(CardNumberMaskedKey, this.ViewModel.CardNumberMasked);
                if (this.ViewModel.CardId != null)
                {
                    outState.PutString(CardIdKey, this.ViewModel.CardId.ToString());
                }

                outState.PutBoolean(IsFromOneOffScreenKey, this.ViewModel.IsFromOneOffScreen);
            }

            base.OnSaveInstanceState(outState);
        }

        /// <inheritdoc/>
        protected override void AttachBindings()
        {
            // Before it is shown, the masked number passes through FormatCardNumber, so an empty
            // number shows the new-card label instead of blank text.
            this.SaveBinding(
                BindingFactory.SetBinding<string, string>(
                        this,
                        () => this.ViewModel.CardNumberMasked,
                        () => this.cardNumberText.Text,
                        BindingMode.Default,
                        null,
                        null)
                    .ConvertSourceToTarget(this.FormatCardNumber));

            // Any change to CreditCardType redraws the brand image.
            this.SaveBinding(
                BindingFactory.SetSourceBinding<CardType?>(
                        this,
                        () => this.ViewModel.CreditCardType,
                        BindingMode.OneWay,
                        default(CardType?),
                        default(CardType?))
                    .WhenSourceChanges(this.UpdateCardTypeImage));

            // Any change to the accessibility text rebuilds the content description of the input
            // layout.
            this.SaveBinding(
                BindingFactory.SetSourceBinding<string>(
                        this,
                        () => this.ViewModel.CardViewAccessibilityText,
                        BindingMode.OneWay,
                        null,
                        null)
                    .WhenSourceChanges(this.UpdateAccessibilityText));
        }

        /// <inheritdoc/>
        protected override void ReleaseAndroidReferences()
        {
            // Each view is disposed and then set to null. After this, code that checks for null,
            // such as UpdateAccessibilityText, skips the work instead of touching a released view.
            this.creditCardTypeButton?.Dispose();
            this.creditCardTypeButton = null;
            this.cardTypeImage?.Dispose();
            this.cardTypeImage = null;
            this.cardNumberText?.Dispose();
            this.cardNumberText = null;
            this.progressBarWrapper?.Dispose();
            this.progressBarWrapper = null;
            this.creditCardInputLayout?.Dispose();
            this.creditCardInputLayout = null;

            base.ReleaseAndroidReferences();
        }

        /// <inheritdoc/>
        protected override void OnFieldValidated(string fieldTokenLabel, string errorMessage, bool canHighlightInvalidFields, ref bool lastViewFocusActioned)
        {
        }

        /// <summary>
        /// Amex, Visa and MasterCard each set their own drawable and return early. A null type or
        /// any other type falls through to the placeholder image.
        /// </summary>
        private void UpdateCardTypeImage()
        {
            var cardType = this.ViewModel.CreditCardType;
            if (cardType.HasValue)
            {
                switch (cardType.GetValueOrDefault())
                {
                    case CardType.Amex:
                        this.cardTypeImage.SetImageDrawable(this.Context.GetDrawable(Resource.Drawable.Credit_Card_Amex));
                        return;
                    case CardType.VisaCard:
                        this.cardTypeImage.SetImageDrawable(this.Context.GetDrawable(Resource.Drawable.Visa_Card));
                        return;
                    case CardType.MasterCard:
                        this.cardTypeImage.SetImageDrawable(this.Context.GetDrawable(Resource.Drawable.Credit_Card_MasterCard));
                        return;
                }
            }

            this.cardTypeImage.SetImageDrawable(this.Context.GetDrawable(Resource.Drawable.Credit_Card_Placeholder));
        }

        private void UpdateAccessibilityText()
        {
            // When the layout is missing or the text is null, the method returns and the previous
            // description stays in place.
            if (this.creditCardInputLayout == null || this.ViewModel.CardViewAccessibilityText is null)
            {
                return;
            }

            // The description is the add-card label, the separator, the card text, the separator
            // again, and then the edit-card tag, in that order.
            var separator = ResourceStrings.GetString(22282);
            string accessibilityString = $"{this.GetString(Resource.String.payments_uplifted_creditcard_addcardlabel)}{separator}{this.ViewModel.CardViewAccessibilityText}{separator}{this.GetString(Resource.String.payments_uplifted_creditcard_editcardlabelaccessibilitytag)}";
            this.creditCardInputLayout.ContentDescription = accessibilityString;
        }

        private void HideKeyboard()
        {
            var window = this.Activity?.Window;
            // The token of the focused view is used if there is one. Otherwise the decor view's
            // token is used, so the keyboard can still be hidden when no view has focus.
            var windowToken = window?.CurrentFocus?.WindowToken ?? window?.DecorView.WindowToken;

            // GetSystemService returns a Java object, so JavaCast is needed to reach the
            // InputMethodManager API.
            var inputMethodManager = this.Activity?.GetSystemService(Android.Content.Context.InputMethodService).JavaCast<InputMethodManager>();
            inputMethodManager?.HideSoftInputFromWindow(windowToken, HideSoftInputFlags.None);
        }

        /// <summary>
        /// Null or "" becomes the new-card label. Any other string, such as a masked number, is
        /// returned unchanged.
        /// </summary>
        private string FormatCardNumber(string cardNumber)
        {
            if (string.IsNullOrEmpty(cardNumber))
            {
                return this.GetString(Resource.String.payments_uplifted_creditcard_newcardlabel);
            }

            return cardNumber;
        }
    }
}
