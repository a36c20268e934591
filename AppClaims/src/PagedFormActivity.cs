/*
 * A multi-page form activity whose ViewPager gets its page count, fragments and view models back
 * from the activity itself, which it passes to FormPagerAdapter as IFragmentPager. The Next and
 * Previous buttons, the toolbar icon and the back key all lead to MovePage, or to a back press.
 * MovePage lets the derived class cancel the move, then either steps the pager or calls
 * OnFinishForm past the last page. OnViewPagerPageSelected rebuilds the button labels, their
 * visibility and the title after each page change and after state is restored. Button and page
 * handlers are live only between OnResume and OnPause.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using Google.Android.Material.AppBar;
using Bravavel.Mobile.GarvaRel.Droid;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace App.Claims
{
    /// <summary>
    /// Derived classes supply Count, Build, ViewModelForPage and OnFinishForm; the activity also
    /// serves as the toolbar's navigation click listener.
    /// </summary>
    public abstract class PagedFormActivity<TViewModel> : ReattachableViewModelActivity<TViewModel>, IFragmentPager, Android.Views.View.IOnClickListener where TViewModel : ValidatableModel<TViewModel>
    {
        /// <summary>
        /// Bundle keys that OnSaveInstanceState writes and OnCreate reads back.
        /// </summary>
        private const string ViewStateTitleKey = "formhost.title";

        private const string ViewStateButtonBarKey = "formhost.buttonbar";

        private const string ViewStateIndexKey = "formhost.index";

        /// <summary>
        /// View fields are filled on first access by the control properties and set back to null in
        /// ReleaseAndroidReferences.
        /// </summary>
        private AppBarLayout _appBarLayout;

        private Button _next;
        private FormPagerAdapter _pagerAdapter;
        private Button _previous;
        private Toolbar _toolbar;
        private ViewPager _viewPager;
        private View _viewButtonBar;

        /// <summary>
        /// The adapter reads this on every call; MovePage and OnViewPagerPageSelected also use it
        /// to detect the last page.
        /// </summary>
        public abstract int Count { get; }

        /// <summary>
        /// Reached through the adapter's GetItem, which clamps the position into 0..Count-1 first.
        /// </summary>
        public abstract Fragment Build(int position);

        /// <summary>
        /// The adapter assigns this only to a ViewModelHolderFragment whose BoundViewModel is still
        /// null when the page is instantiated.
        /// </summary>
        public abstract MessengerViewModelBase ViewModelForPage(int position);

        /// <summary>
        /// Called by MovePage when moving forward from the last page, and only if
        /// OnBeforePageChange did not cancel.
        /// </summary>
        protected abstract void OnFinishForm();

        /// <summary>
        /// Default values returned by the virtual LayoutId and ShowButtonBar; derived classes
        /// override those properties rather than these fields.
        /// </summary>
        private readonly int _layoutId = Resource.Layout.form_host_screen;
        private readonly bool _showButtonBar = true;

        protected PagedFormActivity()
        {
        }

        protected PagedFormActivity(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        #region Controls

        /// <summary>
        /// Each accessor calls FindViewById once and caches the view; a null result is not cached,
        /// so the lookup repeats on the next access.
        /// </summary>
        public AppBarLayout AppBar => _appBarLayout ?? (_appBarLayout = FindViewById<AppBarLayout>(Resource.Id.formhost_appbar));

        public Toolbar Toolbar => _toolbar ?? (_toolbar = FindViewById<Toolbar>(Resource.Id.formhost_toolbar));

        public ViewPager ViewPager => _viewPager ?? (_viewPager = FindViewById<ViewPager>(Resource.Id.formhost_viewpager));

        public Button NextButton => _next ?? (_next = FindViewById<Button>(Resource.Id.formhost_forward));

        public Button PreviousButton => _previous ?? (_previous = FindViewById<Button>(Resource.Id.formhost_back));

        public View ButtonBar => _viewButtonBar ?? (_viewButtonBar = FindViewById<View>(Resource.Id.bottom_button_bar));

        #endregion

        #region Properties

        /// <summary>
        /// Gets the layout id for the form.
        /// </summary>
        public virtual int LayoutId => _layoutId;

        /// <summary>
        /// Gets a value indicating whether the button bar should be shown.
        /// </summary>
        public virtual bool ShowButtonBar => _showButtonBar;

        /// <summary>
        /// Gets the pager adapter.
        /// </summary>
        public FormPagerAdapter PagerAdapter => _pagerAdapter;

        /// <summary>
        /// Gets the bar height.
        /// </summary>
        public int StatusBarHeight
        {
            // Returns the pixel size of the "action_bar_size" attribute, or 0 when GetIdentifier
            // gives no positive id.
            get
            {
                int size = 0;
                int resourceId;
                switch(resourceId = Resources.GetIdentifier("action_bar_size", "attr", "android"))
                {
                    case var foundId when foundId > 0:
                        size = Resources.GetDimensionPixelSize(resourceId);
                        break;
                }

                return size;
            }
        }
        #endregion

        #region Back Events

        /// <summary>
        /// The back key steps back one page while past the first page; if OnBeforePageChange
        /// cancels, nothing happens. On page 0 the default back behavior runs.
        /// </summary>
        public override void OnBackPressed()
        {
            if (ViewPager.CurrentItem > 0)
            {
                MovePage(false);
            }
            else
            {
                base.OnBackPressed();
            }
        }

        #endregion

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The layout must be set before any control property is read, since they all call
            // FindViewById; toolbar navigation clicks then arrive at OnClick.
            SetContentView(this.LayoutId);
            SetSupportActionBar(Toolbar);
            this.Toolbar.SetNavigationOnClickListener(this);

            var view = this.Window.DecorView;
            var systemUiFlags = (Android.Views.SystemUiFlags)view.SystemUiVisibility;

            // Clearing these two flags stops the content from being laid out behind the status
            // bar.
            systemUiFlags &= ~Android.Views.SystemUiFlags.LayoutFullscreen;
            systemUiFlags &= ~Android.Views.SystemUiFlags.LayoutStable;

            view.SystemUiVisibility = (Android.Views.StatusBarVisibility)systemUiFlags;

            // The adapter holds this activity only weakly; if it is gone, the adapter reports 0
            // pages and GetItem returns null.
            _pagerAdapter = new FormPagerAdapter(SupportFragmentManager, this);
            ViewPager.Adapter = _pagerAdapter;
            initIcon();

            // On a fresh start, show the first page with Previous hidden and the button bar set by
            // ShowButtonBar.
            if (savedInstanceState == null)
            {
                PreviousButton.Visibility = ViewStates.Invisible;
                ButtonBar.Visibility = ShowButtonBar ? ViewStates.Visible : ViewStates.Gone;
                ViewPager.CurrentItem = 0;
                return;
            }

            // An empty bundle restores nothing, and the page selection logic does not run, so the
            // buttons keep their layout defaults.
            if (savedInstanceState.IsEmpty)
            {
                return;
            }

            // A missing key falls back to a visible bar and page 0. OnViewPagerPageSelected is
            // called directly because the PageSelected handler is attached only in OnResume.
            ButtonBar.Visibility = savedInstanceState.GetBoolean(ViewStateButtonBarKey, true) ? ViewStates.Visible : ViewStates.Gone;
            Title = savedInstanceState.GetString(ViewStateTitleKey);
            ViewPager.CurrentItem = savedInstanceState.GetInt(ViewStateIndexKey, 0);

            OnViewPagerPageSelected(ViewPager.CurrentItem);
        }

        /// <summary>
        /// Saves the page index, the bar visibility and the current Title, which may have come from
        /// an ITitleProvider page.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutInt(ViewStateIndexKey, ViewPager.CurrentItem);
            outState.PutBoolean(ViewStateButtonBarKey, ButtonBar.Visibility == ViewStates.Visible);
            outState.PutString(ViewStateTitleKey, Title);
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Each subscription here has a matching removal in OnPause; moving only one of them
            // would stack handlers and make a click fire more than once.
            PreviousButton.Click += FormHostNavigationPrevious_OnClick;
            NextButton.Click += FormHostNavigationNext_OnClick;
            ViewPager.PageSelected += FormHostViewPager_OnPageSelected;
        }

        protected override void OnPause()
        {
            ViewPager.PageSelected -= FormHostViewPager_OnPageSelected;

            PreviousButton.Click -= FormHostNavigationPrevious_OnClick;
            NextButton.Click -= FormHostNavigationNext_OnClick;

            base.OnPause();
        }

        /// <summary>
        /// The pager's adapter is cleared before the pager is disposed. Each field is nulled, so a
        /// later property access looks the view up again.
        /// </summary>
        protected override void ReleaseAndroidReferences()
        {
            if (_viewPager != null)
            {
                _viewPager.Adapter = null;
                _viewPager.Dispose();
                _viewPager = null;
            }

            if (_pagerAdapter != null)
            {
                _pagerAdapter.Dispose();
                _pagerAdapter = null;
            }

            if (_appBarLayout != null)
            {
                _appBarLayout.Dispose();
                _appBarLayout = null;
            }

            if (_next != null)
            {
                _next.Dispose();
                _next = null;
            }

            if (_previous != null)
            {
                _previous.Dispose();
                _previous = null;
            }

            if (_toolbar != null)
            {
                _toolbar.Dispose();
                _toolbar = null;
            }

            if (_viewButtonBar != null)
            {
                _viewButtonBar.Dispose();
                _viewButtonBar = null;
            }

            base.ReleaseAndroidReferences();
        }

        /// <summary>
        /// Called before the ViewPager changes form. The derived class should validate the current form.
        /// </summary>
        /// <param name="index">The index of the current form.</param>
        /// <param name="forward">if set to <c>true</c> then going forward a form; otherwise <c>false</c>.</param>
        /// <param name="cancel">If the pager shouldn't change, set this to <code>true</code>.</param>
        protected virtual void OnBeforePageChange(int index, bool forward, ref bool cancel)
        { 
            // Derived classes can override. Not necessary to call base.
        }

        /// <summary>
        /// Called after the ViewPager changed form to the specified from.
        /// </summary>
        /// <param name="index">The form that was changed to.</param>
        /// <param name="forward">if set to <c>true</c> then going forward a form; otherwise <c>false</c>.</param>
        protected virtual void OnAfterPageChange(int index, bool forward)
        { 
            // Derived classes can override. Not necessary to call base.
        }

        /// <summary>
        /// With Count 3, moving forward from index 1 selects 2 and calls OnAfterPageChange(2,
        /// true); moving forward from 2 calls OnFinishForm. Moving back from 0 only runs the hook
        /// and hides the keyboard.
        /// </summary>
        protected void MovePage(bool forward)
        {
            var index = ViewPager.CurrentItem;
            var cancel = false;

            OnBeforePageChange(index, forward, ref cancel);

            if (cancel)
            {
                return;
            }

            HideKeyboard();

            if (forward)
            {
                if (index < (Count - 1))
                {// There are more forms on the page
                    // The pre-increment means OnAfterPageChange receives the new index, not the
                    // old one.
                    ViewPager.SetCurrentItem(++index, true);
                    OnAfterPageChange(index, true);
                }
                else
                {// This is the last form, so finish
                    OnFinishForm();
                }
            }
            else if (index > 0)
            {// Not at the first form on the page, so navigate to previous
                ViewPager.SetCurrentItem(--index, true);
                OnAfterPageChange(index, false);
            }
        }

        #region Navigation

        /// <summary>
        /// Handles the toolbar navigation click by performing a back press.
        /// </summary>
        /// <param name="v">The sender.</param>
        public void OnClick(View v)
        {
            // The toolbar icon does not move pages itself; it asks
            // PermissionAwareActivity.BackPressOnUiThread for a back press, which OnBackPressed
            // then handles.
            PermissionAwareActivity.BackPressOnUiThread();
        }

        void FormHostNavigationNext_OnClick(object sender, EventArgs e)
        {
            // When a view model exists and rejects the current page index, Next does nothing; with
            // no view model there is no check. MovePage can still cancel afterwards.
            if (ViewModel != null && !ViewModel.Validate(ViewPager.CurrentItem))
            {
                return;
            }

            MovePage(true);
        }

        void FormHostNavigationPrevious_OnClick(object sender, EventArgs e)
        {
            // On page 0, a first page that implements IWizardButtonTitles turns Previous into a
            // back press if it is not yet added or has a non-empty previous title. Otherwise
            // MovePage(false) runs, which at index 0 only calls the hook and hides the keyboard.
            if (ViewPager.CurrentItem == 0)
            {
                Fragment fragment = PagerAdapter.GetItem(0);

                if (fragment is IWizardButtonTitles titles &&
                    (!fragment.IsAdded || !string.IsNullOrEmpty(titles.GetPreviousButtonTitle())))
                {
                    PermissionAwareActivity.BackPressOnUiThread();
                    return;
                }
            }

            MovePage(false);
        }

        #endregion

        /// <summary>
        /// Fires the page change event.
        /// </summary>
        void FormHostViewPager_OnPageSelected(object sender, ViewPager.PageSelectedEventArgs e)
        {
            // Passes the newly selected position to the shared update logic.
            OnViewPagerPageSelected(e.Position);
        }

        /// <summary>
        /// The first pass sets defaults from the position; with Count 4, position 3 shows the
        /// finish text and position 0 hides Previous. An added fragment can then replace both
        /// labels and the title.
        /// </summary>
        void OnViewPagerPageSelected(int position)
        {
            if (position > 0)
            {
                PreviousButton.Visibility = ViewStates.Visible;
                this.Toolbar.SetNavigationIcon(Resource.Drawable.ic_arrow_back_black_24dp);
                this.Toolbar.SetNavigationContentDescription(Resource.String.close_hint);
            }
            else
            {
                PreviousButton.Visibility = ViewStates.Invisible;
                initIcon();
            }

            if (position >= (Count - 1))
            {
                NextButton.Text = GetString(Resource.String.formhost_finish);
            }
            else
            {
                NextButton.Text = GetString(Resource.String.formhost_next);
            }

            // InstantiateItem uses the pager's CurrentItem, not position, and also gives a holder
            // fragment its view model if it has none.
            var current = (Fragment)PagerAdapter.InstantiateItem(ViewPager, ViewPager.CurrentItem);

            if (current != null && current.IsAdded && current is IWizardButtonTitles host)
            {
                NextButton.Text = host.GetNextButtonTitle();
                PreviousButton.Text = host.GetPreviousButtonTitle();
                // An empty previous title hides Previous; when both titles are empty, the whole
                // button bar is hidden.
                PreviousButton.Visibility = string.IsNullOrEmpty(PreviousButton.Text) ? ViewStates.Invisible : ViewStates.Visible;
                ButtonBar.Visibility = string.IsNullOrEmpty(PreviousButton.Text) &&
                                       string.IsNullOrEmpty(NextButton.Text) ? ViewStates.Gone : ViewStates.Visible;
            }

            if (current is ITitleProvider page && current.IsAdded)
            {
                Title = page.GetTitle();
            }
        }

        void initIcon()
        {
            // Top-level pages show no navigation icon; all others show a back arrow described by
            // close_hint.
            if (this is ITopLevelPage)
            {
                Toolbar.NavigationIcon = null;
                return;
            }

            this.Toolbar.SetNavigationIcon(Resource.Drawable.ic_arrow_back_black_24dp);
            this.Toolbar.SetNavigationContentDescription(Resource.String.close_hint);
        }

        void HideKeyboard()
        {
            // The soft keyboard is hidden only when a view has focus, since its window token is
            // needed.
            var focus = CurrentFocus;
            if (focus != null)
            {
                ((InputMethodManager)GetSystemService(Android.Content.Context.InputMethodService)).HideSoftInputFromWindow(focus.WindowToken, HideSoftInputFlags.None);
            }
        }
    }
}
