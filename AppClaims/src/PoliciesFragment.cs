/*
 * Shows the linked policies as a pull-to-refresh list backed by a PolicyViewModel. OnCreateView
 * inflates the layout and caches the toolbar, list and refresh layout; OnViewCreated styles them
 * and attaches a PolicyListAdapter; OnActivityCreated makes the toolbar the action bar. Handlers
 * are added in OnResume and removed in OnPause: the back button logs and goes back, and a pull
 * runs the reload command. A binding on IsBusy starts a delayed spinner update whose cancellation
 * source is shared with OnPause. ReleaseAndroidReferences disposes the adapter and views and
 * releases the view model from the locator.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using AndroidX.AppCompat.App;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using Bravavel.Mobile.MyBravavel.Droid;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace App.Claims
{
    /// <summary>
    /// Represents the fragment that displays Linked Policies.
    /// </summary>
    public class PoliciesFragment : BaseFragment<PolicyViewModel>
    {
        private Toolbar toolbar;
        private RecyclerView recyclerView;
        private SwipeRefreshLayout refreshLayout;
        /// <summary>
        /// Created by ShowBannerProgressBarAsync and reset to null in its finally block; OnPause
        /// cancels it so a pending delay ends early.
        /// </summary>
        private CancellationTokenSource showProgressBarCancellationTokenSource;

        /// <summary>
        /// Initializes a new instance of the <see cref="PoliciesFragment"/> class.
        /// </summary>
        public PoliciesFragment()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PoliciesFragment"/> class.
        /// </summary>
        /// <param name="javaReference">JavaReference.</param>
        /// <param name="transfer">JniHandleOwnership.</param>
        public PoliciesFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <inheritdoc/>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            this.ScreenName = StringTable2.Text055;
            // The lookups below use null-conditional calls, so a null inflation leaves the three
            // fields null instead of throwing.
            var view = inflater.Inflate(Resource.Layout.fragment_linked_policies, container, false);
            this.toolbar = view?.FindViewById<Toolbar>(Resource.Id.linkedPoliciesToolbar);
            this.recyclerView = view?.FindViewById<RecyclerView>(Resource.Id.linkedPoliciesRecyclerView);
            this.refreshLayout = view?.FindViewById<SwipeRefreshLayout>(Resource.Id.linkedPoliciesRefreshLayout);
            return view;
        }

        /// <inheritdoc/>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // The spinner travels from 0 to 100 pixels below the top; false turns off its scale
            // animation.
            this.refreshLayout?.SetProgressViewOffset(false, Convert.ToInt32(0), Convert.ToInt32(100));
            this.refreshLayout?.SetSize(SwipeRefreshLayout.Large);
            this.refreshLayout?.SetColorSchemeResources(Resource.Color.brand_accent);
            this.recyclerView.SetLayoutManager(new LinearLayoutManager(this.Activity));
            // The adapter subscribes to the view model's PropertyChanged in its constructor;
            // disposing it in ReleaseAndroidReferences removes that subscription.
            this.recyclerView.SetAdapter(new PolicyListAdapter(this.Context, this.ViewModel));
        }

        /// <inheritdoc/>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // The toolbar becomes the action bar only inside an AppCompatActivity;
            // ReleaseAndroidReferences undoes this by passing null.
            if (this.Activity is AppCompatActivity appCompatActivity)
            {
                this.toolbar?.SetNavigationIcon(Resource.Drawable.ic_Navigate_back);
                this.toolbar?.SetTitle(Resource.String.joint_policies_page_title);
                appCompatActivity.SetSupportActionBar(this.toolbar);
            }
        }

        /// <inheritdoc/>
        public override void OnResume()
        {
            base.OnResume();

            // Subscribed here and removed in OnPause, so every resume adds exactly one handler;
            // without the matching removal each pause and resume cycle would add another call per
            // click or pull.
            this.toolbar.NavigationClick += this.ToolbarOnNavigationClick;
#pragma warning disable CS0618
            this.refreshLayout.Refresh += this.RefreshLayoutOnRefresh;
#pragma warning restore CS0618
        }

        /// <inheritdoc/>
        public override void OnPause()
        {
            this.toolbar.NavigationClick -= this.ToolbarOnNavigationClick;
#pragma warning disable CS0618
            this.refreshLayout.Refresh -= this.RefreshLayoutOnRefresh;
#pragma warning restore CS0618
            // Cancelling makes a pending 600 ms delay throw, so the spinner is not changed after
            // the fragment is paused.
            this.showProgressBarCancellationTokenSource?.Cancel();
            base.OnPause();
        }

        /// <inheritdoc/>
        protected override void AttachBindings()
        {
            base.AttachBindings();

            // OnBusy runs on every change of the nullable IsBusy value.
            this.RegisterBinding<bool?, bool?>(BindingFactory.Create<bool?>(this, () => this.ViewModel.IsBusy, ListStyle.First, default(bool?), default(bool?)).WhenChanged(this.OnBusy));
        }

        /// <inheritdoc/>
        protected override void ReleaseAndroidReferences()
        {
            base.ReleaseAndroidReferences();

            if (this.Activity is AppCompatActivity appCompatActivity)
            {
                // The activity stops referring to the toolbar before the toolbar is disposed
                // below.
                appCompatActivity.SetSupportActionBar(null);
            }

            // The adapter is disposed first so it unsubscribes from the view model; the fields are
            // then nulled, which makes ShowBannerProgressBarAsync return early if a delay finishes
            // afterwards.
            this.recyclerView?.GetAdapter()?.Dispose();
            this.recyclerView?.Dispose();
            this.recyclerView = null;
            this.refreshLayout?.Dispose();
            this.refreshLayout = null;
            this.toolbar?.Dispose();
            this.toolbar = null;
            ViewModelLocator.Instance.Release<PolicyViewModel>();
        }

        private void ToolbarOnNavigationClick(object sender, EventArgs eventArgs)
        {
            // The view is logged before back navigation is triggered.
            this.ViewModel.LogView();
            (this.Activity as Android.App.Activity)?.OnBackPressed();
        }

        private void RefreshLayoutOnRefresh(object sender, EventArgs eventArgs)
        {
            this.ViewModel.ReloadCommand.Execute(null);
        }

        /// <summary>
        /// The spinner is set only after 600 ms, from IsBusy as it stands then: if IsBusy goes true
        /// and then false within 400 ms, the later SetRefreshLayoutProgressValue call writes false
        /// and the spinner never appears.
        /// </summary>
        private async Task ShowBannerProgressBarAsync()
        {
            try
            {
                // A null IsBusy skips the delay, but the finally block still clears the
                // cancellation source.
                if (this.ViewModel.IsBusy.HasValue)
                {
                    // An overlapping call reuses the existing source, so one cancel in OnPause
                    // stops every waiting call.
                    if (this.showProgressBarCancellationTokenSource == null)
                    {
                        this.showProgressBarCancellationTokenSource = new CancellationTokenSource();
                    }

                    // This delay is to avoid any flickering by animations,
                    // it will be cancelled if the users gets the results faster than that.
                    const int millisecondsDelay = 600;
                    await Task.Delay(millisecondsDelay, this.showProgressBarCancellationTokenSource.Token);
                    // A null source counts as not cancelled, because another call's finally block
                    // may have cleared it during this call's delay.
                    if (this.showProgressBarCancellationTokenSource == null || !this.showProgressBarCancellationTokenSource.Token.IsCancellationRequested)
                    {
                        if (this.refreshLayout == null)
                        {
                            return;
                        }

                        // Refreshing is set on the UI thread; with no Activity the fragment is
                        // detached and nothing is posted.
                        this.Activity?.RunOnUiThread(this.SetRefreshLayoutProgressValue);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // When cancelling the Delay It is throwing TaskCanceledException
                // which is inherited from OperationCanceledException.
            }
            finally
            {
                // Cleaning up the CancellationTokenSource.
                this.showProgressBarCancellationTokenSource = null;
            }
        }

        /// <summary>
        /// Used as the IsBusy binding callback; cancellation is caught inside
        /// ShowBannerProgressBarAsync.
        /// </summary>
        private async void OnBusy()
        {
            await this.ShowBannerProgressBarAsync();
        }

        private void SetRefreshLayoutProgressValue()
        {
            // IsBusy is read when this runs rather than when it was posted; null counts as not
            // busy.
            this.refreshLayout.Refreshing = this.ViewModel.IsBusy ?? false;
        }
    }
}
