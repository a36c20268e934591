/*
 * A base activity that hosts a multi-page form in a ViewPager, with a toolbar and a back/next
 * button bar below it. Subclasses supply the page count, the fragment and view model for each
 * position, and the action to run when the form finishes, and FormPagerAdapter calls back into the
 * activity through IFragmentPageSource to get them. OnCreate builds the layout and adapter and
 * restores saved state. Button clicks and the hardware back key all go through MovePage, which
 * lets a subclass take over the move, hides the keyboard, and then either changes page or finishes
 * the form. Each page selection refreshes the button labels, their visibility and the title from
 * the current fragment.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using Google.Android.Material.AppBar;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace App.Claims
{
    public abstract partial class FormHostActivity<T> : ViewModelActivity<T>, IFragmentPageSource, View.IOnClickListener where T : ViewModelBase<T>
    {
        /// <summary>
        /// Keys written in OnSaveInstanceState and read back in OnCreate, so the same key must be
        /// used on both sides.
        /// </summary>
        private const string FormHostTitleBundleKey = "formhost.title";
        private const string FormHostButtonBarBundleKey = "formhost.buttonbar";
        private const string FormHostPageIndexBundleKey = "formhost.index";
        private AppBarLayout appBarLayout;
        private Button nextButton;
        /// <summary>
        /// Created in OnCreate and set to null again by ReleaseAndroidReferences.
        /// </summary>
        private FormPagerAdapter pagerAdapter;
        private Button backButton;
        private Toolbar toolbar;
        private ViewPager viewPager;
        private View buttonBarContainer;
        /// <summary>
        /// MovePage treats position Count - 1 as the last page, where "next" calls OnFinishForm
        /// instead of moving.
        /// </summary>
        public abstract int Count { get; }

        protected FormHostActivity()
        {
        }

        protected FormHostActivity(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        /// <summary>
        /// Defines the user interface using the specified id.
        /// </summary>
        public virtual int LayoutId => Resource.Layout.act_container;

        /// <summary>
        /// Gets a value indicating whether show button bar.
        /// </summary>
        public virtual bool ShowButtonBar => true;
        /// <summary>
        /// Each view property looks its view up on first access and caches it in a field, so it
        /// must only be read after SetContentView. After ReleaseAndroidReferences clears a field,
        /// the next access looks the view up again.
        /// </summary>
        public AppBarLayout AppBarHost => appBarLayout ?? (appBarLayout = FindViewById<AppBarLayout>(Resource.Id.activityContainer_appBarLayout));
        public Toolbar ToolbarView => toolbar ?? (toolbar = FindViewById<Toolbar>(Resource.Id.activityContainer_toolbar));
        public ViewPager Pager => viewPager ?? (viewPager = FindViewById<ViewPager>(Resource.Id.activityContainer_viewPager));
        public Button NextButton => nextButton ?? (nextButton = FindViewById<Button>(Resource.Id.activityContainerButtonBar_next));
        public Button BackButton => backButton ?? (backButton = FindViewById<Button>(Resource.Id.activityContainerButtonBar_back));
        public View ButtonBar => buttonBarContainer ?? (buttonBarContainer = FindViewById<View>(Resource.Id.activityContainerButtonBar_container));
        public FormPagerAdapter PagerAdapter => this.pagerAdapter;

        /// <returns>The status bar height.</returns>
        public int StatusBarHeight
        {
            get
            {
                var statusBarHeight = 0;
                // The platform dimension is found by name, and GetIdentifier returns 0 when it is
                // missing, in which case the height stays 0.
                var resourceId = this.Resources.GetIdentifier("status_bar_height", "dimen", "android");
                if (resourceId > 0)
                {
                    statusBarHeight = this.Resources.GetDimensionPixelSize(resourceId);
                }

                return statusBarHeight;
            }
        }

        /// <summary>
        /// Builds pager based on the position
        /// </summary>
        /// <param name="position">Page position</param>
        /// <returns>Fragment</returns>
        public abstract Fragment Build(int position);

        /// <summary>
        /// Models for pages to build.
        /// </summary>
        /// <returns>view model for the page</returns>
        /// <param name="position">current position of the page</param>
        public abstract MessengerViewModel ViewModelForPage(int position);

        /// <summary>
        /// Called when finishes for.
        /// </summary>
        protected abstract void OnFinishForm();

        public override void OnBackPressed()
        {
            // The hardware back key steps to the previous page. Only on page 0 does it fall
            // through to the default behaviour, which leaves the activity.
            if (this.Pager.CurrentItem > 0)
            {
                this.MovePage(false);
                return;
            }

            base.OnBackPressed();
        }

        /// <summary>
        /// Handles activity Creation
        /// </summary>
        /// <param name="savedInstanceState">bundle for saving the current view state</param>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // This must run before any of the lazy view properties is read, because they resolve
            // their views from this layout.
            this.SetContentView(this.LayoutId);

            this.SetSupportActionBar(this.ToolbarView);
            this.ToolbarView.SetNavigationOnClickListener(this);

            // Adding LayoutFullscreen and LayoutStable lets the content lay out behind the status
            // bar with stable insets.
            var decoreView = this.Window.DecorView;
            var uiOptions = (SystemUiFlags)decoreView.SystemUiVisibility;
            // Combining with |= keeps the flags that are already set and adds LayoutFullscreen
            // and LayoutStable.
            uiOptions |= SystemUiFlags.LayoutFullscreen;
            uiOptions |= SystemUiFlags.LayoutStable;

            decoreView.SystemUiVisibility = (StatusBarVisibility)uiOptions;

            // The adapter keeps this activity only through a weak reference to
            // IFragmentPageSource.
            this.pagerAdapter = new FormPagerAdapter(this.SupportFragmentManager, this);

            this.Pager.Adapter = this.pagerAdapter;
            this.MoveToBackFromFirstPage();
            // On a fresh start, page 0 has no previous page, so the back button is hidden. On a
            // restore, the title, bar visibility and page index come from the bundle, defaulting
            // to a visible bar and page 0. UpdateNavigationButtonState is called directly because
            // the PageSelected handler is only attached in OnResume. A non-null but empty bundle
            // takes neither branch.
            if (savedInstanceState == null)
            {
                this.BackButton.Visibility = ViewStates.Invisible;
                this.ButtonBar.Visibility = this.ShowButtonBar ? ViewStates.Visible : ViewStates.Gone;
                this.Pager.CurrentItem = 0;
            }
            else if (!savedInstanceState.IsEmpty)
            {
                this.ButtonBar.Visibility = savedInstanceState.GetBoolean(FormHostButtonBarBundleKey, true) ? ViewStates.Visible : ViewStates.Gone;
                this.Title = savedInstanceState.GetString(FormHostTitleBundleKey);
                this.Pager.CurrentItem = savedInstanceState.GetInt(FormHostPageIndexBundleKey, 0);
                this.UpdateNavigationButtonState(this.Pager.CurrentItem);
            }
        }

        /// <summary>
        /// Saves the state of the instance.
        /// </summary>
        /// <param name="outState">Out state.</param>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutString(FormHostTitleBundleKey, this.Title);
            // The bar's actual visibility is stored rather than ShowButtonBar, because
            // UpdateNavigationButtonState can hide the bar when a fragment gives empty button
            // titles.
            outState.PutBoolean(FormHostButtonBarBundleKey, this.ButtonBar.Visibility == ViewStates.Visible);
            outState.PutInt(FormHostPageIndexBundleKey, this.Pager.CurrentItem);
        }

        /// <summary>
        /// Called when resuming
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            // Handlers are attached here and detached in OnPause, so they only run while the
            // activity is in the foreground. Keeping the two sides balanced stops repeated resumes
            // from stacking duplicate subscriptions.
            this.BackButton.Click += this.OnBackButtonViewClicked;
            this.NextButton.Click += this.OnNextButtonViewClicked;
            this.Pager.PageSelected += this.OnViewPagerViewPageSelected;
        }

        /// <summary>
        /// On Pausing
        /// </summary>
        protected override void OnPause()
        {
            this.Pager.PageSelected -= this.OnViewPagerViewPageSelected;
            this.BackButton.Click -= this.OnBackButtonViewClicked;
            this.NextButton.Click -= this.OnNextButtonViewClicked;
            base.OnPause();
        }

        /// <summary>
        /// Hides the keyboard.
        /// </summary>
        private void HideKeyboard()
        {
            // When no view has focus, there is nothing holding the soft keyboard, so the call is
            // skipped.
            var view = this.CurrentFocus;
            if (view != null)
            {
                var inputMethodManager = (InputMethodManager)this.GetSystemService(InputMethodService);
                inputMethodManager.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.None);
            }
        }

        protected override void ReleaseAndroidReferences()
        {
            if (this.viewPager != null)
            {
                // The adapter is detached from the pager before either one is disposed. Every
                // field is set to null so that the lazy properties look up fresh views and a
                // second call skips objects that are already disposed.
                this.viewPager.Adapter = null;
                this.viewPager.Dispose();
                this.viewPager = null;
            }

            if (this.pagerAdapter != null)
            {
                this.pagerAdapter.Dispose();
                this.pagerAdapter = null;
            }

            if (this.appBarLayout != null)
            {
                this.appBarLayout.Dispose();
                this.appBarLayout = null;
            }

            if (this.nextButton != null)
            {
                this.nextButton.Dispose();
                this.nextButton = null;
            }

            if (this.backButton != null)
            {
                this.backButton.Dispose();
                this.backButton = null;
            }

            if (this.toolbar != null)
            {
                this.toolbar.Dispose();
                this.toolbar = null;
            }

            if (this.buttonBarContainer != null)
            {
                this.buttonBarContainer.Dispose();
                this.buttonBarContainer = null;
            }

            base.ReleaseAndroidReferences();
        }

        /// <summary>
        /// Called when the form host will change pages via back or next
        /// </summary>
        /// <param name="position">page we are coming from</param>
        /// <param name="forward">If set to <c>true</c> forward.</param>
        /// <param name="updatedPosition">set to <c>true</c> to prevent default navigation</param>
        protected virtual void OnBeforePageChange(int position, bool forward, ref bool updatedPosition)
        {
        }


        /// <summary>
        /// Called when the form host does change pages via back or next
        /// </summary>
        /// <param name="position">page we have navigation to</param>
        /// <param name="forward">If set to <c>true</c> forward.</param>
        protected virtual void OnAfterPageChange(int position, bool forward)
        {
        }

        /// <summary>
        /// Helper method to Handle directional pager movement
        /// </summary>
        /// <param name="forward"><c>true</c> to navigate forward in the pager, <c>false</c> to navigate back.</param>
        protected void MovePage(bool forward)
        {
            // If OnBeforePageChange sets updatePosition to true, the subclass has handled
            // navigation, so nothing else happens and the keyboard stays open. For example, with
            // Count 3, moving forward from position 2 calls OnFinishForm without changing page or
            // calling OnAfterPageChange, and moving back from position 0 does nothing.
            var updatePosition = false;
            var position = this.Pager.CurrentItem;
            this.OnBeforePageChange(position, forward, ref updatePosition);

            if (updatePosition)
            {
                return;
            }

            this.HideKeyboard();

            if (forward)
            {
                if (position < this.Count - 1)
                {
                    // The pre-increment makes both the pager and the hook receive the new index,
                    // so moving forward from page 0 selects page 1 and passes 1 to
                    // OnAfterPageChange.
                    this.Pager.SetCurrentItem(++position, true);
                    this.OnAfterPageChange(position, true);
                }
                else
                {
                    this.OnFinishForm();
                }
            }
            else if (position > 0)
            {
                this.Pager.SetCurrentItem(--position, true);
                this.OnAfterPageChange(position, false);
            }
        }

        /// <summary>
        /// Handle the specified v.
        /// </summary>
        /// <param name="v">V.</param>
        public void OnClick(View v)
        {
            // A click on the toolbar navigation icon leaves the form from any page, without
            // stepping back through the pages.
            PermissionAwareActivity.GoBackOnUiThread();
        }

        #region Events
        private void OnNextButtonViewClicked(object sender, EventArgs e)
        {
            // Validation only runs when the view model is a ViewModelBase<T>. A failed check
            // blocks the move, including the finish on the last page.
            if (this.ViewModel is ViewModelBase<T> viewModel)
            {
                if (!viewModel.Validate(this.Pager.CurrentItem))
                {
                    return;
                }
            }

            this.MovePage(true);
        }

        private void OnBackButtonViewClicked(object sender, EventArgs e)
        {
            // On page 0, the fragment from GetItem(0), built by Build(0), decides the outcome. If
            // it implements INavigationButtonTitles and is either not added or has a non-empty
            // previous title, the activity goes back. Otherwise MovePage(false) runs, which at
            // position 0 only calls OnBeforePageChange and hides the keyboard.
            if (this.Pager.CurrentItem == 0)
            {
                Fragment fragment = this.PagerAdapter.GetItem(0);
                if (fragment is INavigationButtonTitles form && (!fragment.IsAdded || !string.IsNullOrEmpty(form.GetPreviousButtonTitle())))
                {
                    PermissionAwareActivity.GoBackOnUiThread();
                    return;
                }
            }

            this.MovePage(false);
        }

        private void OnViewPagerViewPageSelected(object sender, ViewPager.PageSelectedEventArgs e)
        {
            // The event carries the newly selected position, which sets the default button state.
            this.UpdateNavigationButtonState(e.Position);
        }

        /// <summary>
        /// The position decides the defaults first: back is hidden on page 0, and next reads "done"
        /// on the last page (with Count 4, page 3 shows done and page 2 shows next). After that, an
        /// added fragment implementing INavigationButtonTitles overrides both labels. An empty
        /// previous title hides the back button, and two empty titles hide the whole bar.
        /// </summary>
        private void UpdateNavigationButtonState(int page = 0)
        {
            // Previous
            if (page <= 0)
            {
                this.BackButton.Visibility = ViewStates.Invisible;
                this.MoveToBackFromFirstPage();
            }
            else
            {
                this.BackButton.Visibility = ViewStates.Visible;
                // On later pages the close icon is set even when the activity is an
                // IconNavigablePage, which only affects the first page.
                this.ToolbarView.SetNavigationIcon(Resource.Drawable.ic_close_light);
                this.ToolbarView.SetNavigationContentDescription(Resource.String.accessibility_close);
            }

            // Next
            NextButton.Text = page >= this.Count - 1 ? GetString(Resource.String.act_claimform_done) : GetString(Resource.String.act_claimform_next);

            // The fragment is taken from Pager.CurrentItem, not from the page argument.
            // InstantiateItem returns the existing fragment for that position and also gives a
            // PageHolder its view model if it has none.
            var fragment = (Fragment)this.PagerAdapter.InstantiateItem(this.Pager, this.Pager.CurrentItem);
            if (fragment != null && fragment.IsAdded)
            {
                if (fragment is INavigationButtonTitles form)
                {
                    this.NextButton.Text = form.GetNextButtonTitle();
                    this.BackButton.Text = form.GetPreviousButtonTitle();
                    this.BackButton.Visibility = string.IsNullOrEmpty(this.BackButton.Text) ? ViewStates.Invisible : ViewStates.Visible;
                    this.ButtonBar.Visibility = string.IsNullOrEmpty(this.BackButton.Text) && string.IsNullOrEmpty(this.NextButton.Text) ? ViewStates.Gone : ViewStates.Visible;
                }
            }

            // The title only changes when the fragment both provides one and is added; otherwise
            // the previous title stays.
            if (!(fragment is ITitleProvider titleFragment) || !fragment.IsAdded)
            {
                return;
            }

            this.Title = titleFragment.GetTitle();
        }

        /// <summary>
        /// Use the toolbar navigation icon instead of the back button for the first page
        /// </summary>
        private void MoveToBackFromFirstPage()
        {
            // Activities implementing IconNavigablePage show no navigation icon on the first page.
            // All others show the close icon along with its accessibility description.
            if (this is IconNavigablePage)
            {
                this.ToolbarView.NavigationIcon = null;
                return;
            }

            this.ToolbarView.SetNavigationIcon(Resource.Drawable.ic_close_light);
            this.ToolbarView.SetNavigationContentDescription(Resource.String.accessibility_close);
        }
        #endregion
    }
}
