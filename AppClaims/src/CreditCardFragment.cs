/*
 * Shows the saved credit card inside one page of the payment pager. It inflates the card tab
 * layout, keeps references to its views, and binds the view model's masked number, card type and
 * accessibility text to the number text, card image and content description. The view model comes
 * from the constructor, or from the view model locator when the view is created without one. Card
 * state goes into the instance state bundle on save and is read back after the view is created.
 * The card is refreshed on each resume, and the kept views are disposed when Android references
 * are released.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Fragment.App;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;

namespace App.Claims
{
    public class CreditCardFragment : FormFragment<CreditCardViewModel2>
    {
        private const string CreditCardTypeKey = "payments.uplifted.creditcard.creditcardtype";

        private const string CardNumberMaskedKey = "payments.uplifted.creditcard.cardnumbermasked";

        private const string CardIdKey = "payments.uplifted.creditcard.cardid";

        private const string CardViewContentDescriptionKey = "payments.uplifted.creditcard.cardviewcontentdescription";

        private const string IsFromOneOffScreenKey = "creditcard.input.isfromoneoffscreen";

        private CreditCardViewModel2 viewModel;
        
        private LinearLayout cardLayout;

        private ImageView cardTypeImage;

        private TextView cardNumberText;

        private RelativeLayout cardContainer;

        private View cardView;

        public CreditCardFragment()
        {
        }

        public CreditCardFragment(CreditCardViewModel2 viewModel)
        {
            this.viewModel = viewModel;
        }

        public CreditCardFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected override CreditCardViewModel2 ViewModel => viewModel;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // A fragment built by the parameterless or JNI constructor has no view model yet, so
            // one is resolved here before BindCommand below reads ViewModel.
            if (viewModel == null)
            {
                viewModel = ViewModelLocator.Instance.Resolve<CreditCardViewModel2>();
            }

            View result = inflater.Inflate(Resource.Layout.UpliftedOneOffPaymentsCreditCardTabLayout, container, attachToRoot: false);
            cardNumberText = result?.FindViewById<TextView>(Resource.Id.card_number_text);
            cardLayout = result?.FindViewById<LinearLayout>(Resource.Id.card_image_layout);
            // Tapping anywhere in the card image layout runs the view model's command for
            // navigating to card input. The image and number views below are searched inside this
            // layout, not the whole page.
            BindingFactory.BindCommand(cardLayout, StringTable3.Get(12776), ViewModel.NavigateToCreditCardInputCommand);
            cardTypeImage = cardLayout?.FindViewById<ImageView>(Resource.Id.card_image);
            cardNumberText = cardLayout?.FindViewById<TextView>(Resource.Id.card_number_text);
            cardContainer = result?.FindViewById<RelativeLayout>(Resource.Id.credit_card_wrapper_view);
            cardView = result?.FindViewById<View>(Resource.Id.credit_card_accessibility_view);
            return result;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // Values are restored only when the fragment is being re-created. On a first creation
            // the bundle is null and the view model keeps its own values.
            if (savedInstanceState != null)
            {
                ViewModel.CreditCardType = (CardType)savedInstanceState.GetInt(StringTable3.Get(12691));
                ViewModel.CardViewAccessibilityText = savedInstanceState.GetString(StringTable3.Get(12596));
                ViewModel.CardNumberMasked = savedInstanceState.GetString(StringTable3.Get(12634));
                // The card id is stored as a string. A missing or empty value leaves
                // ViewModel.CardId unchanged; otherwise int.Parse converts it, so "42" becomes 42.
                string savedCardId = savedInstanceState.GetString(StringTable3.Get(12534));
                if (!string.IsNullOrEmpty(savedCardId))
                {
                    ViewModel.CardId = int.Parse(savedCardId);
                }

                ViewModel.IsFromOneOffScreen = savedInstanceState.GetBoolean(StringTable3.Get(12440));
            }
        }

        public override void OnPause()
        {
            // The soft keyboard is hidden before the base pause, so a keyboard opened on this page
            // is closed when the page leaves the foreground.
            HideKeyboard();
            base.OnPause();
        }

        public override void OnResume()
        {
            base.OnResume();
            // The refresh is started without being awaited, so OnResume returns before the card
            // data changes.
            ViewModel.RefreshCardAsync();
            // Requests a new layout pass of the card wrapper. This is skipped when the wrapper was
            // never found or has already been released.
            View view = cardContainer;
            if (view != null)
            {
                view.RequestLayout();
            }
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            // ViewModel is null if state is saved before OnCreateView resolved it. In that case
            // nothing card-specific is written, and only the base class saves state.
            if (ViewModel != null)
            {
                outState.PutString(StringTable3.Get(12340), ViewModel.CardViewAccessibilityText);
                Bundle bundle = outState;
                string key = StringTable3.Get(13301);
                CardType? creditCardType = ViewModel.CreditCardType;
                // A bundle int cannot hold null, so a missing card type is written as 5. A set
                // type is written as its enum's int value.
                bundle.PutInt(key, (!creditCardType.HasValue) ? 5 : ((int)creditCardType.GetValueOrDefault()));
                outState.PutString(StringTable3.Get(13217), ViewModel.CardNumberMasked);
                int? cardId = ViewModel.CardId;
                // The id is written only when it has a value, and it is written as a string.
                if (cardId.HasValue)
                {
                    outState.PutString(StringTable3.Get(13147), ViewModel.CardId.ToString());
                }

                outState.PutBoolean(StringTable3.Get(13119), ViewModel.IsFromOneOffScreen);
            }

            base.OnSaveInstanceState(outState);
        }

        protected override void AttachBindings()
        {
            // The masked number flows into the number text through FormatCardNumber, which turns
            // null or empty into a placeholder string.
            RegisterBinding<string, string>(BindingExtensions.BindPropertyPair<string, string>(this, () => ViewModel.CardNumberMasked, () => cardNumberText.Text, ListStyle.Third, null, null)
                .WithConverter(FormatCardNumber));
            // Card type and accessibility text are only watched on the source side. Each change
            // calls a method that updates its view directly.
            RegisterBinding<CardType?, CardType?>(BindingExtensions.BindProperty<CardType?>(this, () => ViewModel.CreditCardType, ListStyle.First, null, null)
                .WhenSourceChanges(UpdateCardImage));
            RegisterBinding<string, string>(BindingExtensions.BindProperty<string>(this, () => ViewModel.CardViewAccessibilityText, ListStyle.First, null, null)
                .WhenSourceChanges(UpdateCardViewContentDescription));
        }

        protected override void ReleaseAndroidReferences()
        {
            // Each kept view wrapper is disposed and its field cleared, so later callbacks find
            // null rather than a disposed object. The base release runs last.
            LinearLayout linearLayout = cardLayout;
            if (linearLayout != null)
            {
                linearLayout.Dispose();
            }

            cardLayout = null;
            ImageView imageView = cardTypeImage;
            if (imageView != null)
            {
                imageView.Dispose();
            }

            cardTypeImage = null;
            TextView textView = cardNumberText;
            if (textView != null)
            {
                textView.Dispose();
            }

            cardNumberText = null;
            RelativeLayout relativeLayout = cardContainer;
            if (relativeLayout != null)
            {
                relativeLayout.Dispose();
            }

            cardContainer = null;
            View view = cardView;
            if (view != null)
            {
                view.Dispose();
            }

            cardView = null;
            base.ReleaseAndroidReferences();
        }

        /// <summary>
        /// Does nothing, so validation results change no view here, and handled keeps the value
        /// passed in.
        /// </summary>
        protected override void OnFieldValidated(string fieldName, string errorMessage, bool isValid, ref bool handled)
        {
        }

        private void UpdateCardImage()
        {
            CardType? creditCardType = ViewModel.CreditCardType;
            if (creditCardType.HasValue)
            {
                CardType cardType = creditCardType.GetValueOrDefault();
                // Amex, Visa and MasterCard each set their own drawable and return. Any other
                // type, or no type at all, falls through to the generic credit card icon below.
                switch (cardType)
                {
                    case CardType.Amex:
                        cardTypeImage.SetImageDrawable(Context.GetDrawable(Resource.Drawable.ic_amex));
                        return;
                    case CardType.VisaCard:
                        cardTypeImage.SetImageDrawable(Context.GetDrawable(Resource.Drawable.visa));
                        return;
                    case CardType.MasterCard:
                        cardTypeImage.SetImageDrawable(Context.GetDrawable(Resource.Drawable.mastercard));
                        return;
                }
            }

            cardTypeImage.SetImageDrawable(Context.GetDrawable(Resource.Drawable.ic_credit_card));
        }

        private void UpdateCardViewContentDescription()
        {
            // Without the accessibility view or a text there is nothing to describe, so the
            // current content description is left as it is.
            if (cardView == null || ViewModel.CardViewAccessibilityText == null)
            {
                return;
            }

            // The view model text sits between two resource strings, with the same table string
            // inserted on both sides of it.
            string description = $"{GetString(2131952120)}{StringTable3.Get(13035)}{ViewModel.CardViewAccessibilityText}{StringTable3.Get(13035)}{GetString(2131953121)}";
            cardView.ContentDescription = description;
        }

        private void HideKeyboard()
        {
            IBinder iBinder;
            // The window token comes from the focused view, or from the decor view when nothing
            // has focus. Without an activity, both the token and the input manager are null, and
            // nothing is hidden.
            if (Activity == null)
            {
                iBinder = null;
            }
            else
            {
                Android.App.Activity activity = Activity;
                Window window = activity.Window;
                iBinder = window?.CurrentFocus?.WindowToken;
                if (iBinder == null)
                {
                    iBinder = window?.DecorView.WindowToken;
                }
            }
            IBinder windowToken = iBinder;
            // The input method service is looked up on the activity and converted across the Java
            // bridge with JavaCast.
            InputMethodManager inputMethodManager = (Activity == null) ? null : Activity.GetSystemService(StringTable3.Get(13002)).JavaCast<InputMethodManager>();
            if (inputMethodManager != null)
            {
                inputMethodManager.HideSoftInputFromWindow(windowToken, HideSoftInputFlags.None);
            }
        }

        private string FormatCardNumber(string cardNumber)
        {
            // Shows a resource placeholder text when no masked number is known. Any non-empty
            // value is shown unchanged.
            if (string.IsNullOrEmpty(cardNumber))
            {
                return GetString(2131951665);
            }

            return cardNumber;
        }
    }
}
