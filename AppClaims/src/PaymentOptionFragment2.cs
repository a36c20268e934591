/*
 * Shows a payment-option screen: the schedule's amount, date and frequency, the account used, a
 * payment-method icon, a direct-debit section and a dismissable banner with a pay-now action.
 * OnCreateView inflates the layout and caches its views in FindViews, and AttachBindings links
 * those views to the PaymentOptionViewModel so that view-model changes drive text, visibility and
 * icons. Click handlers are attached in OnResume and detached in OnPause. OnSaveInstanceState
 * writes a snapshot of the view-model, which OnActivityCreated reads back when the fragment is
 * recreated. ReleaseAndroidReferences disposes every cached view wrapper.
 */
namespace App.Claims
{
    using System;
    using AndroidX.ConstraintLayout.Widget;
    using AndroidX.Core.Content;
    using AndroidX.Core.Widget;
    using Android.Animation;
    using Android.Content.Res;
    using Android.Graphics;
    using Android.OS;
    using Android.Views;
    using Android.Views.Animations;
    using Android.Widget;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;
    using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

    public class PaymentOptionFragment2 : ViewModelFragment2<PaymentOptionViewModel>
    {
        private const string PaymentAmountKey = "payment.option.amount";

        private const string PaymentDateKey = "payment.option.date";

        private const string PaymentFrequencyKey = "payment.option.frequency";

        private const string AccountDetailKey = "payment.option.accountdetail";

        private const string HasDirectDebitKey = "payment.option.hasdirectdebit";

        private const string PaymentTypeKey = "payment.option.paymenttype";

        private const string CreditCardTypeKey = "payment.option.creditcardtype";

        private Toolbar toolbar;

        private TextView paymentFrequencyText;

        private TextView paymentAmountText;

        private TextView paymentDateLabelText;

        private TextView paymentDateText;

        private TextView accountDetailText;

        private TextView accountDetailSubText;

        private ConstraintLayout directDebitLayout;

        private LinearLayout setUpDirectDebitLayout;

        private TextView directDebitLinkText;

        private ConstraintLayout paymentMethodLayout;

        private ImageView paymentMethodIcon;

        /// <summary>
        /// Container shared by the ordinary banner and the pending-payment banner;
        /// UpdateBannerStyle decides which look it takes.
        /// </summary>
        private View bannerView;

        private ImageView bannerIcon;

        private TextView bannerTitleText;

        private TextView bannerBodyText;

        private Button payNowButton;

        private Button dismissBannerButton;

        private View manageDirectDebitView;

        private View oneOffPaymentView;

        /// <summary>
        /// Public parameterless constructor, which Android needs in order to recreate the fragment
        /// after process death or a configuration change.
        /// </summary>
        public PaymentOptionFragment2()
        {
        }

        /// <summary>
        /// Used by the Xamarin runtime when it wraps a Java-side instance that already exists.
        /// </summary>
        public PaymentOptionFragment2(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Handlers are attached here and removed in OnPause, so each handler is subscribed at most
        /// once while the fragment is in the foreground.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            this.toolbar.NavigationClick += this.OnToolbarNavigationClick;
            this.payNowButton.Click += this.OnPayNowClick;
            this.dismissBannerButton.Click += this.OnDismissBannerClick;
        }

        /// <summary>
        /// Detaches exactly the handlers that OnResume attached, before the base pause runs.
        /// </summary>
        public override void OnPause()
        {
            this.toolbar.NavigationClick -= this.OnToolbarNavigationClick;
            this.payNowButton.Click -= this.OnPayNowClick;
            this.dismissBannerButton.Click -= this.OnDismissBannerClick;
            base.OnPause();
        }

        /// <summary>
        /// The layout is inflated with attachToRoot false, because the fragment manager adds the
        /// view to the container itself.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(2131558774, container, false);
            ScreenName = StringTable.Text073;
            // FindViews must run before SetUpToolbar, which dereferences the toolbar field it
            // fills. FindViews also reads ViewModel commands, so the view-model must already exist
            // when the view is created.
            this.FindViews(view);
            this.SetUpToolbar();
            return view;
        }

        /// <summary>
        /// Writes a snapshot of the view-model's displayed values so they can be restored in
        /// OnActivityCreated. The keys come from ResourceStrings rather than the constants declared
        /// above.
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            outState.PutString(ResourceStrings.GetString(18613), ViewModel.PaymentAmount);
            outState.PutString(ResourceStrings.GetString(18915), ViewModel.PaymentDate);
            outState.PutString(ResourceStrings.GetString(18890), ViewModel.PaymentFrequencyDisplayText);
            outState.PutString(ResourceStrings.GetString(18857), ViewModel.AccountDetailLabel);
            outState.PutBoolean(ResourceStrings.GetString(18690), ViewModel.HasDirectDebitSetup);

            // A missing payment type is written as the integer 5, because a Bundle cannot hold
            // null for an int. For example, PaymentType null gives 5, and PayPal gives its enum
            // value.
            System.Nullable<PaymentOptionType> paymentType = ViewModel.PaymentType;
            outState.PutInt(ResourceStrings.GetString(18933), paymentType.HasValue ? (int)paymentType.GetValueOrDefault() : 5);

            // Missing card types are handled the same way, with null written as 5.
            System.Nullable<CardType> cardType = ViewModel.CreditCardType;
            outState.PutInt(ResourceStrings.GetString(19026), cardType.HasValue ? (int)cardType.GetValueOrDefault() : 5);

            base.OnSaveInstanceState(outState);
        }

        /// <summary>
        /// Setup and restore only run when the host is a MainActivity. Any other host, or none,
        /// returns before the toolbar becomes the action bar and before any state is restored.
        /// </summary>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            MainActivity activity = base.Activity as MainActivity;

            if (activity == null)
            {
                return;
            }

            activity.SetSupportActionBar(this.toolbar);
            // SetUpToolbar runs again after SetSupportActionBar, so the icon, description and
            // title are set after the toolbar has become the action bar.
            this.SetUpToolbar();

            // A null bundle means a fresh start, so the view-model keeps whatever values it
            // already holds.
            if (savedInstanceState == null)
            {
                return;
            }

            // Any missing string entry falls back to an empty string rather than null.
            this.ViewModel.PaymentAmount = savedInstanceState.GetString(ResourceStrings.GetString(19061), string.Empty);
            this.ViewModel.PaymentDate = savedInstanceState.GetString(ResourceStrings.GetString(19119), string.Empty);
            this.ViewModel.PaymentFrequencyDisplayText = savedInstanceState.GetString(ResourceStrings.GetString(19251), string.Empty);
            this.ViewModel.AccountDetailLabel = savedInstanceState.GetString(ResourceStrings.GetString(19222), string.Empty);
            this.ViewModel.HasDirectDebitSetup = savedInstanceState.GetBoolean(ResourceStrings.GetString(19085));
            // The stored int is cast back to the nullable enum, so the value is always non-null
            // after restore.
            this.ViewModel.PaymentType = (PaymentOptionType?)savedInstanceState.GetInt(ResourceStrings.GetString(19137));
            this.ViewModel.CreditCardType = (CardType?)savedInstanceState.GetInt(ResourceStrings.GetString(19272));
        }

        /// <summary>
        /// Registers every view-model-to-view link through AddBinding. Plain text fields bind
        /// directly. Boolean flags go through converters to ViewStates or strings. PaymentType,
        /// CreditCardType, PaymentOption and the two banner flags call handler methods whenever
        /// they change.
        /// </summary>
        protected override void AttachBindings()
        {
            base.AttachBindings();

            this.AddBinding(BindingFactory.SetBinding(this, () => this.ViewModel.PaymentFrequencyDisplayText, () => this.paymentFrequencyText.Text, BindingMode.OneWay, null, null));
            this.AddBinding(BindingFactory.SetBinding(this, () => this.ViewModel.PaymentDateLabel, () => this.paymentDateLabelText.Text, BindingMode.OneWay, null, null));
            this.AddBinding(BindingFactory.SetBinding(this, () => this.ViewModel.PaymentDate, () => this.paymentDateText.Text, BindingMode.OneWay, null, null));
            this.AddBinding(BindingFactory.SetBinding(this, () => this.ViewModel.AccountDetailLabel, () => this.accountDetailText.Text, BindingMode.OneWay, null, null));
            this.AddBinding(BindingFactory.SetBinding(this, () => this.ViewModel.DirectDebitLinkLabel, () => this.directDebitLinkText.Text, BindingMode.OneWay, null, null));
            this.AddBinding(BindingFactory.SetBinding(this, () => this.ViewModel.PaymentAmount, () => this.paymentAmountText.Text, BindingMode.Default, null, null));

            // The set-up row and the direct-debit layout use opposite converters on the same flag.
            // With HasDirectDebitSetup true the direct-debit layout shows and the set-up row is
            // Gone, and with it false the reverse.
            this.AddBinding(BindingFactory.SetBinding(this, () => this.ViewModel.HasDirectDebitSetup, () => this.setUpDirectDebitLayout.Visibility, BindingMode.Default, false, false)
                .ConvertSourceToTarget(hasDirectDebit => hasDirectDebit ? ViewStates.Gone : ViewStates.Visible));
            // The same flag also picks the link text through GetDirectDebitLinkText.
            this.AddBinding(BindingFactory.SetBinding(this, () => this.ViewModel.HasDirectDebitSetup, () => this.directDebitLinkText.Text, BindingMode.Default, false, false)
                .ConvertSourceToTarget(this.GetDirectDebitLinkText));
            this.AddBinding(BindingFactory.SetBinding(this, () => this.ViewModel.HasDirectDebitSetup, () => this.directDebitLayout.Visibility, BindingMode.Default, false, false)
                .ConvertSourceToTarget(hasDirectDebit => hasDirectDebit ? ViewStates.Visible : ViewStates.Gone));

            this.AddBinding(BindingFactory2.CreateBinding(this, () => this.ViewModel.CardAccessibilityLabel, () => this.paymentMethodLayout.ContentDescription, BindingMode.Default, null, null));
            this.AddBinding(BindingFactory2.CreateBinding(this, () => this.ViewModel.DirectDebitAccessibilityLabel, () => this.directDebitLayout.ContentDescription, BindingMode.Default, null, null));
            // Both the payment type and the card type trigger UpdatePaymentMethodIcon, because the
            // card-type branch depends on both values.
            this.AddBinding(BindingFactory2.SetBinding(this, () => this.ViewModel.PaymentType, BindingMode.Default, null, null).WhenSourceChanges(this.UpdatePaymentMethodIcon));
            this.AddBinding(BindingFactory2.SetBinding(this, () => this.ViewModel.CreditCardType, BindingMode.Default, null, null).WhenSourceChanges(this.UpdatePaymentMethodIcon));
            // A change in PaymentOption re-runs UpdatePaymentOptionVisibility, which hides the
            // amount and frequency for agent-branch payments.
            this.AddBinding(BindingFactory2.SetBinding(this, () => this.ViewModel.PaymentOption, BindingMode.Default, PaymentOption.Unknown, PaymentOption.Unknown).WhenSourceChanges(this.UpdatePaymentOptionVisibility));

            // A true HideDirectDebitButton removes the manage-direct-debit row from the layout
            // entirely; it is not just made invisible.
            this.AddBinding(BindingFactory.SetBinding(this, () => this.ViewModel.HideDirectDebitButton, () => this.manageDirectDebitView.Visibility, BindingMode.Default, false, false)
                .ConvertSourceToTarget(hideButton => hideButton ? ViewStates.Gone : ViewStates.Visible));

            // Either banner flag changing re-runs the shared style, visibility and animation
            // logic.
            this.AddBinding(BindingFactory.SetBinding(this, () => this.ViewModel.BannerVisibility, BindingMode.Default, false, false).WhenSourceChanges(this.OnBannerVisibilityChanged));
            this.AddBinding(BindingFactory.SetBinding(this, () => this.ViewModel.PendingPaymentBannerVisibility, BindingMode.Default, false, false).WhenSourceChanges(this.OnPendingPaymentBannerVisibilityChanged));
            this.AddBinding(BindingFactory.SetBinding(this, () => this.ViewModel.BannerMessageTitle, () => this.bannerTitleText.Text, BindingMode.OneWay, null, null));
            this.AddBinding(BindingFactory.SetBinding(this, () => this.ViewModel.BannerMessageBody, () => this.bannerBodyText.Text, BindingMode.OneWay, null, null));
        }

        /// <summary>
        /// Each cached view wrapper is disposed and its field set to null, so the managed side
        /// holds no Java peers after the view is torn down. The null-conditional calls tolerate
        /// views that were never found. The base release runs last.
        /// </summary>
        protected override void ReleaseAndroidReferences()
        {
            this.toolbar?.Dispose();
            this.toolbar = null;
            this.directDebitLayout?.Dispose();
            this.directDebitLayout = null;
            this.directDebitLinkText?.Dispose();
            this.directDebitLinkText = null;
            this.paymentAmountText?.Dispose();
            this.paymentAmountText = null;
            this.setUpDirectDebitLayout?.Dispose();
            this.setUpDirectDebitLayout = null;
            this.accountDetailText?.Dispose();
            this.accountDetailText = null;
            this.paymentDateText?.Dispose();
            this.paymentDateText = null;
            this.paymentDateLabelText?.Dispose();
            this.paymentDateLabelText = null;
            this.paymentFrequencyText?.Dispose();
            this.paymentFrequencyText = null;
            this.accountDetailSubText?.Dispose();
            this.accountDetailSubText = null;
            this.paymentMethodLayout?.Dispose();
            this.paymentMethodLayout = null;
            this.paymentMethodIcon?.Dispose();
            this.paymentMethodIcon = null;
            this.bannerView?.Dispose();
            this.bannerView = null;
            this.bannerIcon?.Dispose();
            this.bannerIcon = null;
            this.bannerBodyText?.Dispose();
            this.bannerBodyText = null;
            this.bannerTitleText?.Dispose();
            this.bannerTitleText = null;
            this.payNowButton?.Dispose();
            this.payNowButton = null;
            this.dismissBannerButton?.Dispose();
            this.dismissBannerButton = null;
            this.manageDirectDebitView?.Dispose();
            this.manageDirectDebitView = null;
            this.oneOffPaymentView?.Dispose();
            this.oneOffPaymentView = null;
            base.ReleaseAndroidReferences();
        }

        /// <summary>
        /// Sets the navigation icon, its accessibility description and the title from resource ids.
        /// It may run twice per creation, once from OnCreateView and once from OnActivityCreated.
        /// </summary>
        private void SetUpToolbar()
        {
            this.toolbar.SetNavigationIcon(2131231066);
            this.toolbar.SetNavigationContentDescription(2131951714);
            this.toolbar.SetTitle(2131953253);
        }

        /// <summary>
        /// Back navigation is delegated to the activity's OnBackPressed. If the fragment is
        /// detached, Activity is null and nothing happens.
        /// </summary>
        private void OnToolbarNavigationClick(object sender, Toolbar.NavigationClickEventArgs e)
        {
            var activity = (Android.App.Activity)base.Activity;

            if (activity == null)
            {
                return;
            }

            activity.OnBackPressed();
        }

        /// <summary>
        /// Looks up each child view by resource id and caches it in a field. Most lookups yield
        /// null when the view argument is null. The two clickable rows are wired to view-model
        /// commands here instead of through click handlers.
        /// </summary>
        private void FindViews(View view)
        {
            this.toolbar = view != null ? view.FindViewById<Toolbar>(2131362017) : null;
            this.paymentAmountText = view != null ? view.FindViewById<TextView>(2131363345) : null;
            this.paymentDateLabelText = view != null ? view.FindViewById<TextView>(2131363342) : null;
            this.paymentDateText = view != null ? view.FindViewById<TextView>(2131363343) : null;
            this.accountDetailText = view != null ? view.FindViewById<TextView>(2131362425) : null;
            this.paymentFrequencyText = view != null ? view.FindViewById<TextView>(2131363346) : null;
            this.directDebitLayout = view != null ? view.FindViewById<ConstraintLayout>(2131362428) : null;
            this.directDebitLinkText = view != null ? view.FindViewById<TextView>(2131362990) : null;
            this.setUpDirectDebitLayout = view != null ? view.FindViewById<LinearLayout>(2131363763) : null;
            this.accountDetailSubText = view != null ? view.FindViewById<TextView>(2131362426) : null;
            this.paymentMethodLayout = view != null ? view.FindViewById<ConstraintLayout>(2131362180) : null;
            this.paymentMethodIcon = view != null ? view.FindViewById<ImageView>(2131362427) : null;

            this.bannerView = view.FindViewById<View>(2131362078);
            this.bannerTitleText = view.FindViewById<TextView>(2131361991);
            this.bannerIcon = view.FindViewById<ImageView>(2131361989);
            this.bannerBodyText = view.FindViewById<TextView>(2131361990);
            this.payNowButton = view.FindViewById<Button>(2131362983);
            this.dismissBannerButton = view.FindViewById<Button>(2131362441);

            this.manageDirectDebitView = view != null ? view.FindViewById<LinearLayout>(2131362989) : null;
            this.oneOffPaymentView = view != null ? view.FindViewById<LinearLayout>(2131363207) : null;
            // Both rows are bound under the same ResourceStrings key, with a different command for
            // each row.
            BindingFactory2.SetCommand(this.manageDirectDebitView, ResourceStrings.GetString(19347), this.ViewModel.ManageDirectDebitCommand);
            BindingFactory2.SetCommand(this.oneOffPaymentView, ResourceStrings.GetString(19347), this.ViewModel.OneOffLayoutPaymentCommand);

            // The icon is searched inside the set-up row, not the whole layout, so a missing row
            // leaves it null.
            ImageView setUpDirectDebitIcon = this.setUpDirectDebitLayout?.FindViewById<ImageView>(2131363761);

            // The tint is applied only when the icon exists and the fragment has a Context, which
            // ContextCompat.GetColor needs.
            if (setUpDirectDebitIcon != null && this.Context != null)
            {
                ImageViewCompat.SetImageTintList(setUpDirectDebitIcon, ColorStateList.ValueOf(new Color(ContextCompat.GetColor(this.Context, 2131100799))));
            }
        }

        /// <summary>
        /// A pending-payment banner takes precedence: it hides the pay-now button and uses its own
        /// icon and title colour. Otherwise the button is shown with the other icon and colour.
        /// Colours are only applied when a Context is available.
        /// </summary>
        private void UpdateBannerStyle()
        {
            if (this.ViewModel.PendingPaymentBannerVisibility)
            {
                this.payNowButton.Visibility = ViewStates.Gone;
                this.bannerIcon.SetImageResource(2131231058);

                if (this.Context != null)
                {
                    this.bannerTitleText.SetTextColor(new Color(ContextCompat.GetColor(this.Context, 2131099732)));
                }
            }
            else
            {
                this.payNowButton.Visibility = ViewStates.Visible;
                this.bannerIcon.SetImageResource(2131231062);

                if (this.Context != null)
                {
                    this.bannerTitleText.SetTextColor(new Color(ContextCompat.GetColor(this.Context, 2131099729)));
                }
            }
        }

        /// <summary>
        /// Picks the drawable in two levels. PayPal has its own icon. PaymentCard then switches on
        /// the card type, with Amex, Visa and MasterCard each having an icon and any other value,
        /// null included, falling back to a generic card icon. Any other payment type, including
        /// null, gets a default icon.
        /// </summary>
        private void UpdatePaymentMethodIcon()
        {
            // Without a Context no drawable can be loaded, so the current icon stays as it is.
            if (this.Context == null)
            {
                return;
            }

            int drawableId;

            switch (this.ViewModel.PaymentType)
            {
                case PaymentOptionType.PayPal:
                    drawableId = 2131231164;
                    break;
                case PaymentOptionType.PaymentCard:
                    switch (this.ViewModel.CreditCardType)
                    {
                        case CardType.Amex:
                            drawableId = 2131231063;
                            break;
                        case CardType.VisaCard:
                            drawableId = 2131231694;
                            break;
                        case CardType.MasterCard:
                            drawableId = 2131231370;
                            break;
                        default:
                            drawableId = 2131231107;
                            break;
                    }

                    break;
                default:
                    drawableId = 2131230873;
                    break;
            }

            this.paymentMethodIcon.SetImageDrawable(this.Context.GetDrawable(drawableId));
        }

        /// <summary>
        /// Runs the view-model's dismiss command first, then builds the banner animation.
        /// </summary>
        private void OnDismissBannerClick(object sender, System.EventArgs e)
        {
            this.ViewModel.DismissCommand.Execute(null);
            this.AnimateBanner();
        }

        private void OnPayNowClick(object sender, System.EventArgs e)
        {
            this.ViewModel.PayNowCommand.Execute(null);
        }

        /// <summary>
        /// Builds a hide animation and a show animation for the banner, each 150 ms long with no
        /// start delay. Pivots are set to the top-left corner. Hide moves the banner from its
        /// current top to minus its measured height while fading alpha from 1 to 0. Show reverses
        /// both moves, using a decelerating curve.
        /// </summary>
        private void AnimateBanner()
        {
            // MeasuredHeight is 0 before the first layout pass. In that case the slide covers no
            // distance and only the fade changes.
            int height = this.bannerView.MeasuredHeight;
            int top = this.bannerView.Top;
            this.bannerView.PivotY = 0f;
            this.bannerView.PivotX = 0f;

            PropertyValuesHolder slideOut = PropertyValuesHolder.OfFloat(ResourceStrings.GetString(22176), new float[] { top, -height });
            PropertyValuesHolder fadeOut = PropertyValuesHolder.OfFloat(ResourceStrings.GetString(22182), new float[] { 1f, 0f });
            PropertyValuesHolder slideIn = PropertyValuesHolder.OfFloat(ResourceStrings.GetString(22176), new float[] { -height, top });
            PropertyValuesHolder fadeIn = PropertyValuesHolder.OfFloat(ResourceStrings.GetString(22182), new float[] { 0f, 1f });

            // If any holder could not be created, no animator is built.
            if (fadeOut == null || slideOut == null || slideIn == null || fadeIn == null)
            {
                return;
            }

            ObjectAnimator hideAnimator = ObjectAnimator.OfPropertyValuesHolder(this.bannerView, slideOut, fadeOut);
            hideAnimator.SetDuration(150L);
            hideAnimator.StartDelay = 0L;
            hideAnimator.SetInterpolator(new LinearInterpolator());

            ObjectAnimator showAnimator = ObjectAnimator.OfPropertyValuesHolder(this.bannerView, slideIn, fadeIn);
            showAnimator.SetDuration(150L);
            showAnimator.StartDelay = 0L;
            showAnimator.SetInterpolator(new DecelerateInterpolator());
        }

        /// <summary>
        /// Returns one of two localized strings: one when no direct debit exists, the other when it
        /// does.
        /// </summary>
        private string GetDirectDebitLinkText(bool hasDirectDebitSetup)
        {
            if (!hasDirectDebitSetup)
            {
                return this.GetString(2131953459);
            }

            return this.GetString(2131952687);
        }

        /// <summary>
        /// Only the frequency and amount are affected. With PaymentOption AgentBranch both are
        /// Gone, and with any other value, Unknown included, both are Visible.
        /// </summary>
        private void UpdatePaymentOptionVisibility()
        {
            bool isAgentBranch = this.ViewModel.PaymentOption == PaymentOption.AgentBranch;
            this.paymentFrequencyText.Visibility = isAgentBranch ? ViewStates.Gone : ViewStates.Visible;
            this.paymentAmountText.Visibility = isAgentBranch ? ViewStates.Gone : ViewStates.Visible;
        }

        /// <summary>
        /// The banner stays visible while either flag is true and is removed only when both are
        /// false. The style is refreshed before the visibility changes, so the banner reappears
        /// with the right icon and button.
        /// </summary>
        private void OnBannerVisibilityChanged()
        {
            this.UpdateBannerStyle();
            this.bannerView.Visibility = !this.ViewModel.BannerVisibility && !this.ViewModel.PendingPaymentBannerVisibility
                ? ViewStates.Gone
                : ViewStates.Visible;
            this.AnimateBanner();
        }

        /// <summary>
        /// Uses the same visibility rule as OnBannerVisibilityChanged, so whichever flag fires, the
        /// result depends on both.
        /// </summary>
        private void OnPendingPaymentBannerVisibilityChanged()
        {
            this.UpdateBannerStyle();
            this.bannerView.Visibility = !this.ViewModel.PendingPaymentBannerVisibility && !this.ViewModel.BannerVisibility
                ? ViewStates.Gone
                : ViewStates.Visible;
            this.AnimateBanner();
        }
    }
}
