/*
 * Runs the account management screen as a fragment over its view model. OnCreateView inflates the
 * layout, caches the child views and fills in their fixed text. OnActivityCreated then installs
 * the toolbar and wires the three change rows and two buttons to the view model, so it must run
 * after those fields are set. A binding on ShowSuccessBanner shows the success card and scrolls to
 * it. The started action and banner flag are kept in the saved-state bundle across recreation, and
 * ReleaseAndroidReferences drops every cached view.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Bravavel.Mobile.MyBravavel.Core.Services.AccountManagement;
using Bravavel.Mobile.MyBravavel.Droid;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace App.Claims
{
    public class AccountManagementFragment : BaseFragment<AccountManagementViewModel>
    {
        /// <summary>
        /// Both keys are read and written with GetType().Name in front, so a subclass gets its own
        /// keys, and save and restore must build them the same way.
        /// </summary>
        private const string CurrentActionKeySuffix = "mybupa.account.management.current.action";
        private const string BannerDisplayedKeySuffix = "mybupa.account.management.success";

        /// <summary>
        /// The scroll container that OnViewModelShowSuccessBannerChanged scrolls to bring the
        /// success card into view.
        /// </summary>
        private ScrollView? layout;
        private Button? backButton;

        private Toolbar? toolbar;
        private View? changePasswordView;
        private View? changeEmailView;
        private View? changeMobileView;
        private View? successView;
        private Button? successContactUsButton;

        /// <summary>
        /// The layout is inflated without attaching it to container. If inflation gives null, every
        /// cached field stays null, and the later calls guarded by null-conditionals skip those
        /// views. SetupCurrentAccount assigns backButton, and SetupActiveAccountMethods assigns
        /// successView and successContactUsButton, so all three must run before OnActivityCreated
        /// binds those fields.
        /// </summary>
        public override View? OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_account_management, container, false);

            this.toolbar = view?.FindViewById<Toolbar>(Resource.Id.BZToolbar);
            this.changePasswordView = view?.FindViewById(Resource.Id.ChangePasswordLayout);
            this.changeEmailView = view?.FindViewById(Resource.Id.ChangeEmailLayout);
            this.changeMobileView = view?.FindViewById(Resource.Id.ChangeMobileNumberLayout);
            this.layout = view?.FindViewById<ScrollView>(Resource.Id.mainScroll);

            SetupCurrentAccount(view);
            SetupActiveAccountMethods(view);
            SetupAccountSettingsError(view);
            return view;
        }

        public override void OnActivityCreated(Bundle? savedInstanceState)
        {
            // ScreenName is assigned before base.OnActivityCreated so it is already in place when
            // the base call runs.
            this.ScreenName = StringTable2.Text056;
            base.OnActivityCreated(savedInstanceState);

            // The toolbar becomes the action bar only when the host is an AppCompatActivity;
            // otherwise the title, icon and description are left unset.
            if (Activity is AppCompatActivity appCompatActivity)
            {
                appCompatActivity.Title = GetString(Resource.String.mybupa_inbox_title);
                appCompatActivity.SetSupportActionBar(this.toolbar);

                this.toolbar?.SetNavigationIcon(Resource.Drawable.ToolbarCancel);
                this.toolbar?.SetNavigationContentDescription(Resource.String.accessibility_close);

                appCompatActivity.SupportActionBar?.SetDisplayShowTitleEnabled(true);
            }

            // All three rows call the same ChangeAccountManagement method, and only the
            // AccountManageAction argument tells the view model which row was tapped.
            BindingFactory.BindEventToAction<AccountManageAction>(this.changePasswordView, StringTable3.Get(9989), this.ViewModel.ChangeAccountManagement, AccountManageAction.UpdatePassword);
            BindingFactory.BindEventToAction<AccountManageAction>(this.changeEmailView, StringTable3.Get(9989), this.ViewModel.ChangeAccountManagement, AccountManageAction.UpdateEmail);
            BindingFactory.BindEventToAction<AccountManageAction>(this.changeMobileView, StringTable3.Get(9989), this.ViewModel.ChangeAccountManagement, AccountManageAction.UpdateMobile);
            // The back button and the success card's button both run NavigateToContactsCommand. A
            // null field, such as a missing card button, is passed as it stands.
            BindingFactory.BindEventToCommand(this.backButton, StringTable3.Get(9989), this.ViewModel.NavigateToContactsCommand);
            BindingFactory.BindEventToCommand(this.successContactUsButton, StringTable3.Get(9989), this.ViewModel.NavigateToContactsCommand);
        }

        public override void OnResume()
        {
            base.OnResume();
            // The handler is added here and removed in OnPause, so it is attached only while the
            // fragment is resumed and is never attached twice. AppResumedCommand runs on every
            // resume, with a null parameter.
            this.toolbar.NavigationClick += OnToolbarNavigationClick;
            this.ViewModel.AppResumedCommand.Execute(null);
        }

        public override void OnPause()
        {
            this.toolbar.NavigationClick -= OnToolbarNavigationClick;
            base.OnPause();
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // The nullable action is stored as an int, with -1 meaning no action. For example,
            // null is saved as -1, and an action whose enum value is 1 is saved as 1.
            outState.PutInt(GetType().Name + CurrentActionKeySuffix, this.ViewModel.StartedAction.HasValue ? (int)(this.ViewModel.StartedAction.Value) : -1);
            outState.PutBoolean(GetType().Name + BannerDisplayedKeySuffix, this.ViewModel.ShowSuccessBanner);
        }

        public override void OnViewStateRestored(Bundle? savedInstanceState)
        {
            base.OnViewStateRestored(savedInstanceState);
            if (savedInstanceState == null)
            {
                return;
            }

            // When a key is missing, the defaults are false and -1, which restore to no banner and
            // no action.
            var bannerDisplayed = savedInstanceState.GetBoolean(GetType().Name + BannerDisplayedKeySuffix, false);
            var actionInt = savedInstanceState.GetInt(GetType().Name + CurrentActionKeySuffix, -1);
            // Any negative value maps to null, and any other value is cast back to the enum. For
            // example, -1 gives null and 2 gives (AccountManageAction)2.
            AccountManageAction? action = actionInt < 0 ? default : (AccountManageAction?)actionInt;

            this.ViewModel.ApplyActionResult(action, bannerDisplayed);
        }

        protected override void AttachBindings()
        {
            base.AttachBindings();
            // Each change of ShowSuccessBanner calls OnViewModelShowSuccessBannerChanged, which
            // updates the card's visibility and scroll position.
            this.RegisterBinding<bool, bool>(BindingExtensions.BindProperty<bool>(this, () => this.ViewModel.ShowSuccessBanner, ListStyle.First, false, false)
                .WhenChanged(OnViewModelShowSuccessBannerChanged));
        }

        /// <summary>
        /// The action bar is cleared before the toolbar is disposed, so the activity stops holding
        /// it. Each field is then disposed and set to null, so later calls that check for null,
        /// such as the banner handler, skip the views.
        /// </summary>
        protected override void ReleaseAndroidReferences()
        {
            base.ReleaseAndroidReferences();

            if (this.Activity is AppCompatActivity activity)
            {
                activity.SetSupportActionBar(null);
            }

            this.toolbar?.Dispose();
            this.toolbar = null;

            this.backButton?.Dispose();
            this.backButton = null;

            this.changePasswordView?.Dispose();
            this.changePasswordView = null;

            this.changeEmailView?.Dispose();
            this.changeEmailView = null;

            this.changeMobileView?.Dispose();
            this.changeMobileView = null;

            this.successView?.Dispose();
            this.successView = null;

            this.successContactUsButton?.Dispose();
            this.successContactUsButton = null;

            this.layout?.Dispose();
            this.layout = null;
        }

        private void SetupCurrentAccount(View? parentView)
        {
            var accountLayout = parentView?.FindViewById<ViewGroup>(Resource.Id.CurrentAccountLayout);

            // The margin is applied only when the layout params support margins. It uses the small
            // side margin on all four sides, and 0 when the resources can't be reached.
            if (accountLayout?.LayoutParameters is ViewGroup.MarginLayoutParams param)
            {
                var marginHorizontal = parentView?.Context?.Resources?.GetDimensionPixelSize(Resource.Dimension.margin_side_small) ?? 0;
                param.SetMargins(marginHorizontal, marginHorizontal, marginHorizontal, marginHorizontal);
            }

            accountLayout?.SetBackgroundResource(Resource.Drawable.rounded_rect_background);

            var valueView = accountLayout?.FindViewById<TextView>(Resource.Id.BZTextView);
            // The lookup is scoped to the current-account layout, so this BackButton is a
            // different view from the one SetupActiveAccountMethods finds inside the card.
            this.backButton = accountLayout?.FindViewById<Button>(Resource.Id.BackButton);

            if (valueView != null)
            {
                valueView.Text = GetString(Resource.String.account_mange_current_account_heading);
            }

            if (this.backButton != null)
            {
                this.backButton.Text = GetString(Resource.String.account_manage_current_account_back_to_account);
            }
        }

        private void SetupActiveAccountMethods(View? parentview)
        {
            // The Card view acts as the success banner. If it is missing, the method returns
            // early, successContactUsButton stays null, and its later binding receives null.
            this.successView = parentview?.FindViewById(Resource.Id.Card);

            if (this.successView == null)
            {
                return;
            }

            if (this.successView?.LayoutParameters is ViewGroup.MarginLayoutParams param)
            {
                var marginHorizontal = parentview?.Context?.Resources?.GetDimensionPixelSize(Resource.Dimension.margin_side_small) ?? 0;
                // Unlike the current-account layout, the card keeps its existing top margin and
                // sets only the left, right and bottom margins.
                param.SetMargins(marginHorizontal, param.TopMargin, marginHorizontal, marginHorizontal);
            }

            this.successView?.SetBackgroundResource(Resource.Drawable.rounded_rect_background);

            var imageView = this.successView?.FindViewById<ImageView>(Resource.Id.lefticonimage);
            var headerView = this.successView?.FindViewById<TextView>(Resource.Id.titletextview);
            var valueView = this.successView?.FindViewById<TextView>(Resource.Id.BZTextView);

            if (imageView != null)
            {
                imageView.SetImageResource(Resource.Drawable.account_updated);
            }

            if (headerView != null)
            {
                headerView.Text = GetString(Resource.String.account_manage_account_mange_successview_heading);
            }

            if (valueView != null)
            {
                valueView.Text = GetString(Resource.String.account_manage_account_mange_successview_description);
            }

            this.successContactUsButton = this.successView?.FindViewById<Button>(Resource.Id.BackButton);

            if (this.successContactUsButton != null)
            {
                this.successContactUsButton.Text = GetString(Resource.String.account_manage_account_mange_successview_contact_us_button_text);
            }
        }

        private void SetupAccountSettingsError(View? parentView)
        {
            // Only the error text is filled in here; this method never changes the error view's
            // visibility.
            var viewgroup = parentView?.FindViewById<ViewGroup>(Resource.Id.BZAccountSettingsError);
            var errorTextView = viewgroup?.FindViewById<TextView>(Resource.Id.BZTextView);
            if (errorTextView != null)
            {
                errorTextView.Text = GetString(Resource.String.account_manage_account_manage_capability_generic_error);
            }
        }

        private void OnToolbarNavigationClick(object? sender, Toolbar.NavigationClickEventArgs e)
        {
            // The close icon leaves the screen through the activity's normal back handling.
            this.Activity?.OnBackPressed();
        }

        private void OnViewModelShowSuccessBannerChanged()
        {
            if (this.successView == null)
            {
                return;
            }

            // The card is Gone rather than Invisible when hidden, so it takes up no space in the
            // scroll content.
            this.successView.Visibility = this.ViewModel.ShowSuccessBanner ? ViewStates.Visible : ViewStates.Gone;

            if (this.ViewModel.ShowSuccessBanner)
            {
                // The card's window Y minus the scroll view's window Y, plus the current ScrollY,
                // gives the card's position inside the scroll content. For example, a card at
                // window Y 900 with the scroll view at 200 and ScrollY at 100 scrolls to 800.
                var location = new int[2];
                this.successView.GetLocationInWindow(location);
                var layoutLocation = new int[2];
                this.layout?.GetLocationInWindow(layoutLocation);
                // The window Y is turned into an offset in the scroll content; Math.Max keeps it
                // from going negative.
                this.layout?.SmoothScrollTo(0, (int)Math.Max(0f, location[1] - layoutLocation[1] + (this.layout?.ScrollY ?? 0)));
            }
        }
    }
}
