/*
 * An Android fragment that shows a member's payment details: amount, date, frequency, account
 * detail, a payment-type icon and a status banner. OnCreateView inflates the layout and
 * CreateReferences caches each view and wires the two CTA layouts to view-model commands.
 * AttachBindings then ties view-model properties to view text, visibility and content
 * descriptions, and calls helper methods when the payment type, card type or banner flags change.
 * Click handlers are added in OnResume and removed in OnPause. A small set of view-model values is
 * written to the saved-state bundle and read back in OnActivityCreated.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.Widget;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;
using Bravavel.Mobile.MyBravavel.Droid;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace App.Claims
{
    /// <summary>
    /// Displays the details for membership payment.
    /// </summary>
    public class PaymentOptionFragment : BaseFragment<PaymentPageViewModel>
    {
        /// <summary>
        /// Bundle keys for the view-model values that OnSaveInstanceState writes and
        /// OnActivityCreated reads back. Each key must match between the two methods, or the
        /// restored value falls back to the bundle default.
        /// </summary>
        private const string PaymentAmountMemberState = "payment.option.amount";
        private const string PaymentDateMemberState = "payment.option.date";
        private const string PaymentFrequencyMemberState = "payment.option.frequency";
        private const string AccountDetailMemberState = "payment.option.accountdetail";
        private const string HasDirectDebitMemberState = "payment.option.hasdirectdebit";
        private const string PaymentTypeMemberState = "payment.option.paymenttype";
        private const string CreditCardTypeMemberState = "payment.option.creditcardtype";
        /// <summary>
        /// View references filled in by CreateReferences and released in ReleaseAndroidReferences.
        /// Any of them can be null when its id is missing from the layout or after release, which
        /// is why the lifecycle methods check them before use.
        /// </summary>
        private Toolbar toolbar;
        private TextView paymentAmountTextView;
        private TextView paymentDateTextView;
        private TextView paymentFrequencyTextView;
        private TextView paymentTypeLabelTextView;
        private TextView paymentDirectDebitLabelTextView;
        private TextView paymentAccountDetailTextView;
        private ConstraintLayout paymentLayoutOrDirectDebitCta;
        private LinearLayout changeDirectDebitLinearLayout;
        private TextView changeDirectDebitLabelLinkTextView;
        private ConstraintLayout paymentCardTypeConstraintLayout;
        private ImageView paymentCardImageView;
        private View statusBannerView;
        private ImageView bannerIconImageView;
        private TextView bannerTitleTextView;
        private TextView bannerBodyTextView;
        private Button payNowButton;
        private Button closeBannerImageView;
        private View payNowCtaLayout;
        private View oneOffPaymentCtaLayout;

        public PaymentOptionFragment()
        {
        }

        public PaymentOptionFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Handlers are added here and removed in OnPause, so each resume/pause cycle leaves at
        /// most one subscription per view. Adding them anywhere else without a matching removal
        /// would make a single tap run the command more than once.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();

            if (this.toolbar != null)
            {
                this.toolbar.NavigationClick += this.ToolbarNavigationClick;
            }

            if (this.payNowButton != null)
            {
                this.payNowButton.Click += this.OnPayNowButtonClicked;
            }

            if (this.closeBannerImageView != null)
            {
                this.closeBannerImageView.Click += this.OnCloseBannerImageViewClicked;
            }
        }

        /// <summary>
        /// Handlers are removed before base.OnPause runs, mirroring the order in OnResume. The null
        /// checks cover views that CreateReferences did not find.
        /// </summary>
        public override void OnPause()
        {
            if (this.toolbar != null)
            {
                this.toolbar.NavigationClick -= this.ToolbarNavigationClick;
            }

            if (this.closeBannerImageView != null)
            {
                this.closeBannerImageView.Click -= this.OnCloseBannerImageViewClicked;
            }

            if (this.payNowButton != null)
            {
                this.payNowButton.Click -= this.OnPayNowButtonClicked;
            }

            base.OnPause();
        }

        /// <summary>
        /// Views must be looked up before anything else, because InitialiseToolbar dereferences the
        /// toolbar field directly. The layout is inflated with attachToRoot false, so the returned
        /// view is what the fragment hosts.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.PaymentOptionFragment, container, false);

            this.CreateReferences(view);
            this.InitialiseToolbar();
            this.ScreenName = StringTable2.Text072;

            return view;
        }

        /// <summary>
        /// Only these seven values are persisted. A null PaymentType or CreditCardType is saved as
        /// Unknown because a bundle int cannot hold null.
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            outState.PutString(PaymentAmountMemberState, this.ViewModel.PaymentAmount);
            outState.PutString(PaymentDateMemberState, this.ViewModel.PaymentDate);
            outState.PutString(PaymentFrequencyMemberState, this.ViewModel.PaymentFrequencyDisplayText);
            outState.PutString(AccountDetailMemberState, this.ViewModel.AccountDetailLabel);
            outState.PutBoolean(HasDirectDebitMemberState, this.ViewModel.HasDirectDebitSetup);
            // Example: a null PaymentType is stored as (int)PaymentOptionType.Unknown and comes
            // back as Unknown rather than null. SetCardIcons sends Unknown to its default case,
            // which shows the same direct-debit logo as the null branch, so the icon does not
            // change.
            outState.PutInt(PaymentTypeMemberState, (int)(this.ViewModel.PaymentType ?? PaymentOptionType.Unknown));
            outState.PutInt(CreditCardTypeMemberState, (int)(this.ViewModel.CreditCardType ?? CardType.Unknown));

            base.OnSaveInstanceState(outState);
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // When the host is not MainActivity the method returns early. In that case the toolbar
            // is not made the action bar and saved values are not restored.
            if (this.Activity is not MainActivity mainActivity)
            {
                return;
            }

            mainActivity.SetSupportActionBar(this.toolbar);
            // InitialiseToolbar runs again after the toolbar becomes the activity's support action
            // bar, so the icon, description and title are applied once more after that call.
            this.InitialiseToolbar();

            // A null bundle means a fresh start, so the view model keeps its own values. On
            // recreation the strings default to empty and the boolean to false when a key is
            // absent.
            if (savedInstanceState != null)
            {
                this.ViewModel.PaymentAmount = savedInstanceState.GetString(PaymentAmountMemberState, string.Empty);
                this.ViewModel.PaymentDate = savedInstanceState.GetString(PaymentDateMemberState, string.Empty);
                this.ViewModel.PaymentFrequencyDisplayText = savedInstanceState.GetString(PaymentFrequencyMemberState, string.Empty);
                this.ViewModel.AccountDetailLabel = savedInstanceState.GetString(AccountDetailMemberState, string.Empty);
                this.ViewModel.HasDirectDebitSetup = savedInstanceState.GetBoolean(HasDirectDebitMemberState);
                // The stored ints are cast straight back to the enums, so the enum numbering must
                // stay the same between save and restore.
                this.ViewModel.PaymentType = (PaymentOptionType)savedInstanceState.GetInt(PaymentTypeMemberState);
                this.ViewModel.CreditCardType = (CardType)savedInstanceState.GetInt(CreditCardTypeMemberState);
            }
        }

        protected override void AttachBindings()
        {
            base.AttachBindings();

            // One-way bindings from view-model text to TextViews. BindPropertyPair's later
            // arguments are passed exactly as the surrounding bindings use them.
            this.RegisterBinding(BindingExtensions.BindPropertyPair(this, () => this.ViewModel.DirectDebitLinkLabel, () => this.changeDirectDebitLabelLinkTextView.Text, ListStyle.Third, null, null));
            this.RegisterBinding(BindingExtensions.BindPropertyPair(this, () => this.ViewModel.PaymentAmount, () => this.paymentAmountTextView.Text, ListStyle.First, null, null));
            this.RegisterBinding(BindingExtensions.BindPropertyPair(this, () => this.ViewModel.PaymentFrequencyDisplayText, () => this.paymentFrequencyTextView.Text, ListStyle.Third, null, null));
            this.RegisterBinding(BindingExtensions.BindPropertyPair(this, () => this.ViewModel.PaymentDate, () => this.paymentDateTextView.Text, ListStyle.Third, null, null));
            this.RegisterBinding(BindingExtensions.BindPropertyPair(this, () => this.ViewModel.PaymentDateLabel, () => this.paymentTypeLabelTextView.Text, ListStyle.Third, null, null));
            this.RegisterBinding(BindingExtensions.BindPropertyPair(this, () => this.ViewModel.AccountDetailLabel, () => this.paymentAccountDetailTextView.Text, ListStyle.Third, null, null));
            // HasDirectDebitSetup drives three targets at once. When it is true, the
            // change-direct-debit row is Gone and the payment/CTA layout is Visible. When it is
            // false, the reverse holds, so only one of the two is shown.
            this.RegisterBinding(BindingExtensions.BindPropertyPair(this, () => this.ViewModel.HasDirectDebitSetup, () => this.changeDirectDebitLinearLayout.Visibility, ListStyle.First, false, false).ConvertSourceToTarget(b => b ? ViewStates.Gone : ViewStates.Visible));
            // The same flag also picks the link text through UpdateDirectDebit: "change" wording
            // when set up, "set up" wording when not.
            this.RegisterBinding(BindingExtensions.BindPropertyPair(this, () => this.ViewModel.HasDirectDebitSetup, () => this.changeDirectDebitLabelLinkTextView.Text, ListStyle.First, false, false).ConvertSourceToTarget(this.UpdateDirectDebit));
            this.RegisterBinding(BindingExtensions.BindPropertyPair(this, () => this.ViewModel.HasDirectDebitSetup, () => this.paymentLayoutOrDirectDebitCta.Visibility, ListStyle.First, false, false).ConvertSourceToTarget(b => b ? ViewStates.Visible : ViewStates.Gone));

            // A change of PaymentOption only triggers UpdatePaymentLabels, which reads the option
            // from the view model itself.
            this.RegisterBinding(BindingFactory.CreateBinding(this, () => this.ViewModel.PaymentOption, ListStyle.First, PaymentOption.Unknown, PaymentOption.Unknown).WhenSourceChanges(this.UpdatePaymentLabels));

            this.RegisterBinding(BindingFactory.CreateBindingPair(this, () => this.ViewModel.DirectDebitAccessibilityLabel, () => this.paymentLayoutOrDirectDebitCta.ContentDescription, ListStyle.First, null, null));
            this.RegisterBinding(BindingFactory.CreateBindingPair(this, () => this.ViewModel.CardAccessibilityLabel, () => this.paymentCardTypeConstraintLayout.ContentDescription, ListStyle.First, null, null));
            // The icon depends on both PaymentType and CreditCardType, so a change to either one
            // reruns SetCardIcons.
            this.RegisterBinding(BindingFactory.CreateBinding(this, () => this.ViewModel.CreditCardType, ListStyle.First, null, null).WhenSourceChanges(this.SetCardIcons));
            this.RegisterBinding(BindingFactory.CreateBinding(this, () => this.ViewModel.PaymentType, ListStyle.First, null, null).WhenSourceChanges(this.SetCardIcons));

            // When HideDirectDebitButton is true, the pay-now CTA layout is Gone.
            this.RegisterBinding(BindingExtensions.BindPropertyPair(this, () => this.ViewModel.HideDirectDebitButton, () => this.payNowCtaLayout.Visibility, ListStyle.First, false, false).ConvertSourceToTarget(b => b ? ViewStates.Gone : ViewStates.Visible));

            // Both banner flags feed the one banner view. Each handler recomputes visibility from
            // both flags, so a change to either one gives the same result.
            this.RegisterBinding(BindingExtensions.BindProperty(this, () => this.ViewModel.BannerVisibility, ListStyle.First, false, false).WhenSourceChanges(this.UpdateBanner));
            this.RegisterBinding(BindingExtensions.BindProperty(this, () => this.ViewModel.PendingPaymentBannerVisibility, ListStyle.First, false, false).WhenSourceChanges(this.UpdatePendingPaymentBanner));
            this.RegisterBinding(BindingExtensions.BindPropertyPair(this, () => this.ViewModel.BannerMessageTitle, () => this.bannerTitleTextView.Text, ListStyle.Third, null, null));
            this.RegisterBinding(BindingExtensions.BindPropertyPair(this, () => this.ViewModel.BannerMessageBody, () => this.bannerBodyTextView.Text, ListStyle.Third, null, null));
        }

        /// <summary>
        /// Each cached view is disposed and then set to null. After this runs, the null checks in
        /// OnPause and the ?. calls here skip views already released. Base cleanup runs last.
        /// </summary>
        protected override void ReleaseAndroidReferences()
        {
            this.toolbar?.Dispose();
            this.paymentLayoutOrDirectDebitCta?.Dispose();
            this.paymentDirectDebitLabelTextView?.Dispose();
            this.changeDirectDebitLabelLinkTextView?.Dispose();
            this.paymentAmountTextView?.Dispose();
            this.changeDirectDebitLinearLayout?.Dispose();
            this.paymentAccountDetailTextView?.Dispose();
            this.paymentDateTextView?.Dispose();
            this.paymentTypeLabelTextView?.Dispose();
            this.paymentFrequencyTextView?.Dispose();
            this.paymentCardTypeConstraintLayout?.Dispose();
            this.paymentCardImageView?.Dispose();
            this.statusBannerView?.Dispose();
            this.bannerTitleTextView?.Dispose();
            this.bannerBodyTextView?.Dispose();
            this.bannerIconImageView?.Dispose();
            this.payNowButton?.Dispose();
            this.closeBannerImageView?.Dispose();
            this.payNowCtaLayout?.Dispose();
            this.oneOffPaymentCtaLayout?.Dispose();

            this.toolbar = null;
            this.paymentLayoutOrDirectDebitCta = null;
            this.paymentDirectDebitLabelTextView = null;
            this.paymentAmountTextView = null;
            this.changeDirectDebitLinearLayout = null;
            this.paymentAccountDetailTextView = null;
            this.paymentDateTextView = null;
            this.paymentTypeLabelTextView = null;
            this.paymentFrequencyTextView = null;
            this.paymentCardTypeConstraintLayout = null;
            this.paymentCardImageView = null;
            this.statusBannerView = null;
            this.bannerTitleTextView = null;
            this.bannerBodyTextView = null;
            this.bannerIconImageView = null;
            this.payNowButton = null;
            this.closeBannerImageView = null;
            this.changeDirectDebitLabelLinkTextView = null;
            this.payNowCtaLayout = null;
            this.oneOffPaymentCtaLayout = null;

            base.ReleaseAndroidReferences();
        }

        /// <summary>
        /// Uses the toolbar without a null check, so a layout without Resource.Id.toolbar would
        /// throw here.
        /// </summary>
        private void InitialiseToolbar()
        {
            this.toolbar.SetNavigationIcon(Resource.Drawable.HamburgerMenu);
            this.toolbar.SetNavigationContentDescription(Resource.String.accessability_navigation_button);
            this.toolbar.SetTitle(Resource.String.payment_action_bar_title);
        }

        /// <summary>
        /// The toolbar navigation button hands off to the activity's back handling. If the fragment
        /// is detached and Activity is null, nothing happens.
        /// </summary>
        private void ToolbarNavigationClick(object sender, Toolbar.NavigationClickEventArgs e)
        {
            if (this.Activity is not Android.App.Activity activity)
            {
                return;
            }

            activity.OnBackPressed();
        }

        /// <summary>
        /// Caches every view the fragment uses. It must run before AttachBindings and before the
        /// event subscriptions in OnResume, since both read these fields.
        /// </summary>
        private void CreateReferences(View view)
        {
            this.toolbar = view?.FindViewById<Toolbar>(Resource.Id.toolbar);
            this.paymentAmountTextView = view?.FindViewById<TextView>(Resource.Id.paymentOptionAmountTextView);
            this.paymentDateTextView = view?.FindViewById<TextView>(Resource.Id.paymentOptionDateTextView);
            this.paymentTypeLabelTextView = view?.FindViewById<TextView>(Resource.Id.paymentOptionDateLabelTextView);
            this.paymentFrequencyTextView = view?.FindViewById<TextView>(Resource.Id.paymentOptionFrequencyTextView);
            this.paymentAccountDetailTextView = view?.FindViewById<TextView>(Resource.Id.accountDetailLabelTextView);
            this.paymentLayoutOrDirectDebitCta = view?.FindViewById<ConstraintLayout>(Resource.Id.paymentOptionOrDirectDebitCTA);
            this.paymentDirectDebitLabelTextView = view?.FindViewById<TextView>(Resource.Id.paymentOptionCardTypeLabel);
            this.changeDirectDebitLinearLayout = view?.FindViewById<LinearLayout>(Resource.Id.changeDirectDebitLinearLayout);
            this.paymentCardTypeConstraintLayout = view?.FindViewById<ConstraintLayout>(Resource.Id.paymentOptionCardTypeConstraintLayout);
            this.paymentCardImageView = view?.FindViewById<ImageView>(Resource.Id.paymentOptionCardTypeImageView);
            this.changeDirectDebitLabelLinkTextView = view?.FindViewById<TextView>(Resource.Id.paymentOptionDirectDebitLabelTextView);
            this.payNowCtaLayout = view.FindViewById<LinearLayout>(Resource.Id.payNowCtaLayout);
            this.oneOffPaymentCtaLayout = view.FindViewById<LinearLayout>(Resource.Id.oneOffPaymentCtaLayout);
            this.statusBannerView = view?.FindViewById<View>(Resource.Id.bannerView);
            this.bannerTitleTextView = view?.FindViewById<TextView>(Resource.Id.bannerTitleText);
            this.bannerBodyTextView = view?.FindViewById<TextView>(Resource.Id.bannerBodyText);
            this.bannerIconImageView = view?.FindViewById<ImageView>(Resource.Id.bannerIconImageView);
            this.payNowButton = view.FindViewById<Button>(Resource.Id.paymentPayNowButton);
            this.closeBannerImageView = view.FindViewById<Button>(Resource.Id.closePendingPaymentMessage);

            // The two CTA layouts take their clicks through BindingFactory.SetCommand rather than
            // the Click handlers added in OnResume, so they stay wired across pause and resume.
            BindingFactory.SetCommand(this.payNowCtaLayout, "Click", this.ViewModel.ManageDirectDebitCommand);
            BindingFactory.SetCommand(this.oneOffPaymentCtaLayout, "Click", this.ViewModel.OneOffLayoutPaymentCommand);

            // The corner image sits inside the change-direct-debit row, so it is looked up from
            // that row, not from the root view.
            var directDebitAmountCardCornerRadiusImageView = this.changeDirectDebitLinearLayout?.FindViewById<ImageView>(Resource.Id.paymentOptionOrDirectDebitCornerImageView);

            // The tint needs a Context to resolve the colour resource. Without one, or without the
            // image, the image keeps its default tint.
            if (directDebitAmountCardCornerRadiusImageView != null && this.Context != null)
            {
                ImageViewCompat.SetImageTintList(directDebitAmountCardCornerRadiusImageView, Android.Content.Res.ColorStateList.ValueOf(new Android.Graphics.Color(ContextCompat.GetColor(this.Context, Resource.Color.payment_card_purple))));
            }
        }

        /// <summary>
        /// Sets the banner's style from PendingPaymentBannerVisibility alone. Pending hides the
        /// pay-now button and uses the notification close icon with a pink title. Otherwise the
        /// pay-now button shows and the plain close icon is used with a dark blue title.
        /// </summary>
        private void SetBannerInformation()
        {
            if (this.ViewModel.PendingPaymentBannerVisibility)
            {
                this.payNowButton.Visibility = ViewStates.Gone;
                this.bannerIconImageView.SetImageResource(Resource.Drawable.ic_close_notification);

                // Text colour needs a Context to resolve the resource. When none is attached, the
                // title keeps its previous colour while the icon and button still change.
                if (this.Context != null)
                {
                    this.bannerTitleTextView.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(this.Context, Resource.Color.promoPink)));
                }
            }
            else
            {
                this.payNowButton.Visibility = ViewStates.Visible;
                this.bannerIconImageView.SetImageResource(Resource.Drawable.ic_close);

                if (this.Context != null)
                {
                    this.bannerTitleTextView.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(this.Context, Resource.Color.darkBlue)));
                }
            }
        }

        /// <summary>
        /// Chooses the payment icon from PaymentType, and from CreditCardType for cards. Without a
        /// Context no drawable can be loaded, so the current image is left as it is.
        /// </summary>
        private void SetCardIcons()
        {
            if (this.Context == null)
            {
                return;
            }

            if (this.ViewModel.PaymentType != null)
            {
                switch (this.ViewModel.PaymentType)
                {
                    // Bank accounts return at once with the direct-debit logo. Every other case
                    // breaks and falls out of the switch with the same effect.
                    case PaymentOptionType.BankAccount:
                        this.paymentCardImageView.SetImageDrawable(this.Context.GetDrawable(Resource.Drawable.direct_debit_logo));
                        return;
                    case PaymentOptionType.PaymentCard:
                        // Only Amex, Visa and MasterCard have their own artwork. BankCard,
                        // DinersClub, Unknown, null and any other value show the generic card
                        // image.
                        switch (this.ViewModel.CreditCardType)
                        {
                            case CardType.Amex:
                                this.paymentCardImageView.SetImageDrawable(this.Context.GetDrawable(Resource.Drawable.amex_card));
                                break;
                            case CardType.VisaCard:
                                this.paymentCardImageView.SetImageDrawable(this.Context.GetDrawable(Resource.Drawable.visa_card));
                                break;
                            case CardType.MasterCard:
                                this.paymentCardImageView.SetImageDrawable(this.Context.GetDrawable(Resource.Drawable.master_card));
                                break;
                            case CardType.BankCard:
                            case CardType.DinersClub:
                            default:
                                this.paymentCardImageView.SetImageDrawable(this.Context.GetDrawable(Resource.Drawable.card_default));
                                break;
                        }

                        break;
                    case PaymentOptionType.PayPal:
                        this.paymentCardImageView.SetImageDrawable(this.Context.GetDrawable(Resource.Drawable.ic_paypal));
                        break;
                    // AdjustmentBalance, Unknown and any other unlisted type share the
                    // direct-debit logo.
                    case PaymentOptionType.AdjustmentBalance:
                    default:
                        this.paymentCardImageView.SetImageDrawable(this.Context.GetDrawable(Resource.Drawable.direct_debit_logo));
                        break;
                }
            }
            else
            {
                // A null PaymentType, for example before data loads, also shows the direct-debit
                // logo.
                this.paymentCardImageView.SetImageDrawable(this.Context.GetDrawable(Resource.Drawable.direct_debit_logo));
            }
        }

        /// <summary>
        /// Runs the view model's pay-now command with no parameter.
        /// </summary>
        private void OnPayNowButtonClicked(object sender, EventArgs e) => this.ViewModel.PayNowCommand.Execute(null);

        /// <summary>
        /// The dismiss command runs before AnimateClose, so the view model's state changes first
        /// and the banner handling follows.
        /// </summary>
        private void OnCloseBannerImageViewClicked(object sender, EventArgs e)
        {
            this.ViewModel.DismissCommand.Execute(null);
            this.AnimateClose();
        }

        /// <summary>
        /// Builds two animators for the banner from its measured height and top position. The pivot
        /// is set to the top-left corner, so horizontal scaling shrinks toward the left edge.
        /// </summary>
        private void AnimateClose()
        {
            var height = this.statusBannerView.MeasuredHeight;

            var top = this.statusBannerView.Top;

            this.statusBannerView.PivotX = 0;
            this.statusBannerView.PivotY = 0;

            // Example: for a banner 120 px tall at top 40, the collapse moves translationY from 40
            // to -120 and scaleX from 1 to 0. The expand reverses both values.
            var translationYCollapse = Android.Animation.PropertyValuesHolder.OfFloat("translationY", top, -height);
            var scaleXCollapse = Android.Animation.PropertyValuesHolder.OfFloat("scaleX", 1f, 0f);

            var translationYExpand = Android.Animation.PropertyValuesHolder.OfFloat("translationY", -height, top);
            var scaleXExpand = Android.Animation.PropertyValuesHolder.OfFloat("scaleX", 0f, 1f);

            // OfFloat results are checked, and the method returns before any animator is built if
            // a holder is null.
            if (scaleXCollapse == null || translationYCollapse == null)
            {
                return;
            }

            if (translationYExpand == null || scaleXExpand == null)
            {
                return;
            }

            var collapser = Android.Animation.ObjectAnimator.OfPropertyValuesHolder(this.statusBannerView,
                translationYCollapse, scaleXCollapse);

            // The collapse takes 150 ms at a constant rate. The expand below also takes 150 ms but
            // slows toward its end.
            collapser.SetDuration(150);
            collapser.StartDelay = 0;
            collapser.SetInterpolator(new Android.Views.Animations.LinearInterpolator());

            var expander = Android.Animation.ObjectAnimator.OfPropertyValuesHolder(this.statusBannerView,
                translationYExpand, scaleXExpand);

            expander.SetDuration(150);
            expander.StartDelay = 0;
            expander.SetInterpolator(new Android.Views.Animations.DecelerateInterpolator());
        }

        /// <summary>
        /// Converter for the HasDirectDebitSetup binding. It turns the flag into localised link
        /// text from string resources.
        /// </summary>
        private string UpdateDirectDebit(bool isSetup)
        {
            if (isSetup)
            {
                return this.GetString(Resource.String.payment_change_your_direct_debit);
            }

            return this.GetString(Resource.String.payment_setup_your_direct_debit);
        }

        /// <summary>
        /// Paying at an agent branch has no regular amount or frequency to show, so both TextViews
        /// are hidden for that option and shown for every other.
        /// </summary>
        private void UpdatePaymentLabels()
        {
            var isPayingAgentBranch = this.ViewModel.PaymentOption == PaymentOption.AgentBranch;
            this.paymentFrequencyTextView.Visibility = isPayingAgentBranch ? ViewStates.Gone : ViewStates.Visible;
            this.paymentAmountTextView.Visibility = isPayingAgentBranch ? ViewStates.Gone : ViewStates.Visible;
        }

        /// <summary>
        /// Style is set first, then visibility. The banner shows if either the general flag or the
        /// pending-payment flag is true and is Gone only when both are false.
        /// </summary>
        private void UpdateBanner()
        {
            this.SetBannerInformation();

            this.statusBannerView.Visibility = this.ViewModel.BannerVisibility || this.ViewModel.PendingPaymentBannerVisibility ? ViewStates.Visible : ViewStates.Gone;

            this.AnimateClose();
        }

        /// <summary>
        /// Same steps as UpdateBanner with the flags in the other order. The OR gives the same
        /// result, so the banner's state does not depend on which flag changed.
        /// </summary>
        private void UpdatePendingPaymentBanner()
        {
            this.SetBannerInformation();

            this.statusBannerView.Visibility = this.ViewModel.PendingPaymentBannerVisibility || this.ViewModel.BannerVisibility ? ViewStates.Visible : ViewStates.Gone;

            this.AnimateClose();
        }
    }
}
