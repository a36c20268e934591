using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.ViewPager.Widget;
using System;
using System.Linq;
using Object = Java.Lang.Object;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace App.Claims
{
    /// <summary>
    /// A fragment hosting a paged form.
    /// </summary>
    /// <typeparam name="TViewModel">The type of the t view model.</typeparam>
    public abstract class PagedFormFragment<TViewModel> : ViewModelFragment2<TViewModel>, IFragmentPager, IFragmentFactory, View.IOnClickListener
        where TViewModel : ViewModelBase<TViewModel>
    {
        /// <summary>
        /// The tag
        /// </summary>
        private const string Tag = "formhost.index";

        /// <summary>
        /// The pager adapter
        /// </summary>
        private FormPagerAdapter2 pagerAdapter;

        /// <summary>
        /// The view pager
        /// </summary>
        private NonSwipableViewPager viewPager;

        /// <summary>
        /// The toolbar
        /// </summary>
        private Toolbar toolbar;

        /// <summary>
        /// The button next
        /// </summary>
        private Button buttonNext;

        /// <summary>
        /// The button previous
        /// </summary>
        private Button buttonPrevious;

        /// <summary>
        /// Initializes a new instance of the <see cref="PagedFormFragment{TViewModel}"/> class.
        /// </summary>
        protected PagedFormFragment()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PagedFormFragment{TViewModel}"/> class.
        /// </summary>
        /// <param name="handle">The handle.</param>
        /// <param name="transfer">The transfer.</param>
        protected PagedFormFragment(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        /// <summary>
        /// Gets the number pages.
        /// </summary>
        /// <value>
        /// The count.
        /// </value>
        public abstract int Count { get; }

        /// <summary>
        /// Builds the fragment for a particular index.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <returns>A fragment.</returns>
        public abstract AndroidX.Fragment.App.Fragment Build(int position);

        public abstract MessengerViewModelBase ViewModelForPage(int position);

        /// <summary>
        /// Gets the index of the page that is currently visible.
        /// </summary>
        /// <value>
        /// The index of the page that is currently visible.
        /// </value>
        public int CurrentPageIndex => this.viewPager?.CurrentItem ?? 0;

        /// <summary>
        /// Gets the toolbar.
        /// </summary>
        protected Toolbar Toolbar => this.toolbar;

        /// <summary>
        /// Called when [finish form].
        /// </summary>
        protected abstract void OnFinishForm();

        /// <inheritdoc/>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // A new adapter is created on every view creation, so page fragments are rebuilt or
            // restored through the child fragment manager.
            View view = inflater.Inflate(2131558573, container, false);
            this.toolbar = view.FindViewById<Toolbar>(2131362017);
            this.buttonNext = view.FindViewById<Button>(2131363165);
            this.buttonPrevious = view.FindViewById<Button>(2131363477);
            this.pagerAdapter = new FormPagerAdapter2(this.ChildFragmentManager, this);
            this.viewPager = view.FindViewById<NonSwipableViewPager>(2131362624);
            this.viewPager.Adapter = this.pagerAdapter;
            this.buttonPrevious.Visibility = ViewStates.Invisible;
            int pageIndex = 0;

            if (savedInstanceState != null)
            {
                // The saved page index is read back here; without a saved state the form starts at
                // page 0.
                pageIndex = savedInstanceState.GetInt(ResourceStrings.GetString(24543));
            }

            this.viewPager.SetCurrentItem(pageIndex, false);
            this.FocusRecentView();
            // Refreshes the previous button, the next button text and the toolbar icon for the
            // restored page, for example page 2 of 3 shows both buttons with the last-page text.
            this.UpdatePreviousButton(pageIndex);
            return view;
        }

        /// <inheritdoc />
        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutInt(ResourceStrings.GetString(24558), this.CurrentPageIndex);
        }

        /// <summary>
        /// Attempts to get the fragment of a specific type.
        /// </summary>
        /// <typeparam name="TFragment">The type of the t fragment.</typeparam>
        /// <param name="fragment">The fragment.</param>
        /// <returns>
        ///   <c>true</c> if a fragment of the specified type was found.
        /// </returns>
        protected bool FindFragment<TFragment>(out TFragment fragment)
            where TFragment : AndroidX.Fragment.App.Fragment
        {
            // Matches the exact runtime type only, so a subclass of TFragment is not found.
            fragment = this.ChildFragmentManager.Fragments.FirstOrDefault(f => f.GetType() == typeof(TFragment)) as TFragment;
            return fragment != null;
        }

        /// <inheritdoc/>
        public override void OnResume()
        {
            base.OnResume();
            // Handlers are attached in OnResume and removed in OnPause so a paused fragment never
            // reacts to clicks and handlers are not added twice.
            this.toolbar.SetNavigationOnClickListener(this);
            this.buttonNext.Click += this.OnButtonNext;
            this.buttonPrevious.Click += this.OnButtonPrevious;
        }

        /// <inheritdoc/>
        public override void OnPause()
        {
            this.toolbar.SetNavigationOnClickListener(null);
            this.buttonNext.Click -= this.OnButtonNext;
            this.buttonPrevious.Click -= this.OnButtonPrevious;
            base.OnPause();
        }

        /// <summary>
        /// Called when [click].
        /// </summary>
        /// <param name="v">The v.</param>
        public void OnClick(View v)
        {
            // The toolbar navigation button behaves like the system back button.
            this.Activity.OnBackPressed();
        }

        /// <summary>
        /// Called when [before page change].
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="forward">if set to <c>true</c> [forward].</param>
        /// <param name="cancel">if set to <c>true</c> [cancel].</param>
        protected virtual void OnBeforePageChange(int index, bool forward, ref bool cancel)
        {
        }

        /// <summary>
        /// Called when [page change].
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="forward">if set to <c>true</c> [forward].</param>
        protected virtual void OnAfterPageChange(int index, bool forward)
        {
        }

        /// <summary>
        /// Moves either backward and forward
        /// </summary>
        /// <param name="forward">
        /// if set to <c>true</c> [forward].
        /// </param>
        protected void NavigatePage(bool forward)
        {
            bool cancelNavigation = false;
            int currentPageIndex = this.viewPager.CurrentItem;
            // Subclasses can veto the move by setting cancel; nothing else happens then, not even
            // hiding the keyboard.
            this.OnBeforePageChange(currentPageIndex, forward, ref cancelNavigation);
            if (cancelNavigation)
            {
                return;
            }

            this.HideKeyboard();
            if (forward)
            {
                // On the last page a forward move finishes the form instead of changing page, for
                // example index 2 with Count 3.
                if (currentPageIndex < this.Count - 1)
                {
                    this.viewPager.SetCurrentItem(++currentPageIndex, true);
                    this.OnAfterPageChange(currentPageIndex, true);
                }
                else
                {
                    this.OnFinishForm();
                }
            }
            else
            {
                // Moving back from the first page does nothing.
                if (currentPageIndex > 0)
                {
                    this.viewPager.SetCurrentItem(--currentPageIndex, true);
                    this.OnAfterPageChange(currentPageIndex, false);
                }
            }

            // Reads the pager's actual current item rather than the local index, so the buttons
            // match what is shown.
            this.UpdatePreviousButton(this.CurrentPageIndex);
        }

        /// <summary>
        /// Called when [button next].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnButtonNext(object sender, System.EventArgs e)
        {
            // A view model that is null or returns true lets navigation go on; only an explicit
            // false blocks it.
            if (this.ViewModel?.Validate(this.viewPager.CurrentItem) == false)
            {
                return;
            }

            this.NavigatePage(true);
        }

        /// <summary>
        /// Called when [button previous].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnButtonPrevious(object sender, System.EventArgs e)
        {
            if (this.viewPager.CurrentItem == 0)
            {
                // On the first page, a page that offers its own previous title, or is not added
                // yet, keeps the back move from running.
                var firstPage = this.pagerAdapter.GetItem(0);
                if (firstPage is INavigationButtonTitles titles &&
                    (!firstPage.IsAdded || !string.IsNullOrEmpty(titles.GetPreviousButtonTitle())))
                {
                    return;
                }
            }

            this.NavigatePage(false);
        }

        /// <summary>
        /// hide keyboard
        /// </summary>
        private void HideKeyboard()
        {
            View view = this.Activity.CurrentFocus;
            if (view == null)
            {
                return;
            }

            // The service name comes from the resource strings and is cast to InputMethodManager.
            var inputMethodManager = (InputMethodManager)this.Activity.GetSystemService(ResourceStrings.GetString(24569));
            inputMethodManager.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.None);
        }

        /// <summary>
        /// Updates the navigation icon of the toolbar.
        /// </summary>
        private void FocusRecentView()
        {
            // The toolbar icon is hidden when either this fragment or the current page opts out
            // through IconNavigablePage.
            if (this is IconNavigablePage || this.pagerAdapter.GetItem(this.viewPager.CurrentItem) is IconNavigablePage)
            {
                this.Toolbar.NavigationIcon = null;
                return;
            }

            this.Toolbar.SetNavigationIcon(2131230872);
            this.Toolbar.SetNavigationContentDescription(2131951714);
        }

        /// <summary>
        /// Updates the visiblity of the previous button and the text of the next button.
        /// </summary>
        /// <param name="pageIndex">The last displayed page index.</param>
        private void UpdatePreviousButton(int pageIndex)
        {
            this.buttonPrevious.Visibility = pageIndex > 0 ? ViewStates.Visible : ViewStates.Invisible;
            // The next button shows a different text on the last page, where pressing it finishes
            // the form.
            this.buttonNext.Text = this.GetString(pageIndex >= this.Count - 1 ? 2131953586 : 2131952895);

            this.FocusRecentView();
        }

        /// <inheritdoc/>
        protected override void ReleaseAndroidReferences()
        {
            if (this.viewPager != null)
            {
                // The adapter is detached before the pager is disposed so the pager no longer
                // calls into it.
                this.viewPager.Adapter = null;
                this.viewPager.Dispose();
            }

            this.viewPager = null;

            this.pagerAdapter?.Dispose();
            this.pagerAdapter = null;

            this.toolbar?.Dispose();
            this.toolbar = null;

            this.buttonNext?.Dispose();
            this.buttonNext = null;

            this.buttonPrevious?.Dispose();
            this.buttonPrevious = null;

            // The base release runs last, after this class has dropped its own view references.
            base.ReleaseAndroidReferences();
        }
    }
}
