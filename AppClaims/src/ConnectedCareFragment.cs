/*
 * Shows a connected care promo screen that the user can dismiss. OnCreateView inflates the layout
 * and caches its child views, and OnViewCreated makes the toolbar the activity's action bar, fills
 * in the text and icon from the view model, and records a view. Click handlers are attached in
 * OnResume and removed in OnPause, so they respond only while the screen is resumed. Every way out
 * (OK, learn more, toolbar navigation, back press) gives a view model command an OptOutPrompt
 * holding the checkbox state and a callback that pops this screen. The view model decides whether
 * and when that callback runs.
 */
#nullable disable
namespace App.Claims
{
    using global::System;
    using global::System.Threading.Tasks;
    using global::Android.App;
    using global::Android.OS;
    using global::Android.Runtime;
    using global::Android.Views;
    using global::Android.Widget;
    using global::AndroidX.AppCompat.App;
    using global::AndroidX.AppCompat.Widget;
    using global::AndroidX.Fragment.App;
    using global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;

    public class ConnectedCareFragment : DismissibleFragmentBase<DomesticGpPromoViewModel>, IBackPressHandler, IFragmentOverlayPolicy
    {
        private BottomButtonBar toolbarView;
        private global::AndroidX.AppCompat.Widget.Toolbar toolbar;
        private CheckBox dontShowAgainCheckBox;
        private TextView promoDisplayTextTextView;
        private ImageView connectedCareIconImageView;

        public ConnectedCareFragment()
            : base()
        {
        }

        /// <summary>
        /// The Android runtime uses this constructor to wrap an existing Java peer, and transfer
        /// says who owns the handle.
        /// </summary>
        public ConnectedCareFragment(IntPtr reference, JniHandleOwnership transfer)
            : base(reference, transfer)
        {
        }

        /// <summary>
        /// The screen may appear over a HomeMenuFragment only; this returns false for every other
        /// fragment beneath it.
        /// </summary>
        public bool CanShowFragmentOver(global::AndroidX.Fragment.App.Fragment fragment, Activity context)
        {
            return fragment is HomeMenuFragment;
        }

        /// <inheritdoc/>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment manager adds the returned view to the
            // container itself.
            var view = inflater.Inflate(Resource.Layout.FragmentConnectedCareEducational, container, false);

            // The null-conditional lookups leave a field null if the view or the id is missing,
            // which is why later code checks some of these fields before using them.
            this.toolbar = view?.FindViewById<global::AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            this.dontShowAgainCheckBox = view?.FindViewById<CheckBox>(Resource.Id.DontShowThisMessageCheckBox);
            this.toolbarView = view?.FindViewById<BottomButtonBar>(Resource.Id.fragmentConnectedCareEducational_toolbar);
            this.promoDisplayTextTextView = view?.FindViewById<TextView>(Resource.Id.PromoDisplayTextTextView);
            this.connectedCareIconImageView = view?.FindViewById<ImageView>(Resource.Id.ConnectedCareIconImageView);

            return view;
        }

        /// <inheritdoc/>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            FragmentActivity activity;
            base.OnViewCreated(view, savedInstanceState);

            activity = this.RequireActivity();
            this.SetupActionBar(activity);

            if (this.promoDisplayTextTextView != null)
            {
                this.promoDisplayTextTextView.Text = this.ViewModel.PromoDisplayText;
            }

            if (this.connectedCareIconImageView is not null)
            {
                var connectedCareType = this.ViewModel.ConnectedCareType;
                // For example, InternationalGp gets ConnectedCareGlobe, and every other type gets
                // ConnectedCareGlobeRedCross.
                var showInternationalIcon = (connectedCareType == ConnectedCareType.InternationalGp);

                this.connectedCareIconImageView.SetImageResource(showInternationalIcon ? Resource.Drawable.ConnectedCareGlobe : Resource.Drawable.ConnectedCareGlobeRedCross);
            }

            // This runs each time the view is created, so a recreated view records another view.
            this.ViewModel.TrackPromoView();
        }

        public override void OnResume()
        {
            base.OnResume();
            // Binding here and unbinding in OnPause pairs each += with a -=, so the navigation
            // handler is never attached twice across resume cycles.
            this.BindView();
        }

        public override void OnPause()
        {
            this.UnbindView();
            base.OnPause();
        }

        public void BackPressed()
        {
            // Back press goes through the same close command as toolbar navigation. A missing
            // checkbox counts as unchecked, so false is sent.
            this.ViewModel.CloseCommand.Execute(new OptOutPrompt(this.dontShowAgainCheckBox?.Checked ?? false, this.PopBackStackAsync));
        }

        protected override void ReleaseAndroidReferences()
        {
            base.ReleaseAndroidReferences();
            // The support action bar is cleared before the toolbar is disposed, so the activity no
            // longer holds the toolbar afterward.
            if (this.Activity is AppCompatActivity activity)
            {
                activity.SetSupportActionBar(null);
            }

            this.toolbarView?.Dispose();
            this.toolbarView = null;

            this.toolbar?.Dispose();
            this.toolbar = null;

            this.dontShowAgainCheckBox?.Dispose();
            this.dontShowAgainCheckBox = null;
        }

        private void SetupActionBar(FragmentActivity activity)
        {
            if (activity is AppCompatActivity appCompatActivity)
            {
                if (this.toolbar is not null)
                {
                    this.toolbar.SetNavigationIcon(Resource.Drawable.icon_hamburger_menu);
                }

                if (this.toolbar is not null)
                {
                    this.toolbar.NavigationContentDescription = appCompatActivity.GetString(Resource.String.label_close);
                }

                if (this.toolbar is not null)
                {
                    this.toolbar.Title = this.GetString(Resource.String.connected_care_title);
                }

                // The toolbar becomes the activity's action bar here, and ReleaseAndroidReferences
                // clears that again.
                appCompatActivity.SetSupportActionBar(this.toolbar);
            }
        }

        private void BindView()
        {
            this.toolbarView.PrimaryClick = new ActionCommand(this.OnOkClicked, false);
            this.toolbarView.SecondaryClick = new ActionCommand(this.OnLearnMoreClicked, false);
            this.toolbar.NavigationClick += this.OnToolbarNavigationClick;
        }

        private void UnbindView()
        {
            this.toolbarView.PrimaryClick = null;
            this.toolbarView.SecondaryClick = null;
            this.toolbar.NavigationClick -= this.OnToolbarNavigationClick;
        }

        private void OnOkClicked()
        {
            // OK, learn more and close each build the prompt from the checkbox state at the moment
            // of the click, not at the time the view was created.
            this.ViewModel.OkCommand.Execute(new OptOutPrompt(this.dontShowAgainCheckBox?.Checked ?? false, this.PopBackStackAsync));
        }

        private void OnLearnMoreClicked()
        {
            this.ViewModel.LearnMoreCommand.Execute(new OptOutPrompt(this.dontShowAgainCheckBox?.Checked ?? false, this.PopBackStackAsync));
        }

        private void OnToolbarNavigationClick(object sender, EventArgs e)
        {
            this.ViewModel.CloseCommand.Execute(new OptOutPrompt(this.dontShowAgainCheckBox?.Checked ?? false, this.PopBackStackAsync));
        }

        private Task PopBackStackAsync()
        {
            // Pops only the top entry on the back stack, which is this screen's. This is a no-op
            // once the fragment is detached, because Activity is then null.
            this.Activity?.SupportFragmentManager.PopBackStack();

            // The pop is only scheduled by the fragment manager, so the returned task is already
            // complete and does not wait for the pop to finish.
            return Task.CompletedTask;
        }
    }
}
