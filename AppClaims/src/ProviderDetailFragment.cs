/*
 * Shows a provider's details in a toolbar, a tab strip and a view pager, and fills the view
 * model's ProviderParameter. On a fresh start that value comes from the parameter store using the
 * activity's intent; on recreation it comes from the JSON that OnSaveInstanceState wrote.
 * OnActivityCreated then builds the pager adapter. A binding hides the tabs for non-OSHC members,
 * which matches the single page the adapter offers them. The toolbar's back click is wired only
 * between OnResume and OnPause and runs the view model's BackCommand, and ReleaseAndroidReferences
 * disposes the views and the adapter.
 */
using System;
using Android.OS;
using Android.Views;
using Google.Android.Material.AppBar;
using Google.Android.Material.Tabs;
using AndroidX.ViewPager.Widget;
using Newtonsoft.Json;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;
using AppCompatActivity = AndroidX.AppCompat.App.AppCompatActivity;

namespace App.Claims
{
    public class ProviderDetailFragment : BaseFragment<ProviderDetailsViewModel>
    {
        /// <summary>
        /// Bundle key for the ProviderParameter JSON; OnSaveInstanceState writes it and
        /// OnCreateView reads it back.
        /// </summary>
        private const string FindAProviderKey = "provider.detail";
        /// <summary>
        /// Lazy, so the container is resolved only on first use, which happens only when there is
        /// no saved state.
        /// </summary>
        private readonly Lazy<IParameterStore> parameterStore = new Lazy<IParameterStore>(() => Autofac.ResolutionExtensions.Resolve<IParameterStore>(ContainerBootstrap.Container));

        private ProviderPagerAdapter findAProviderPagerAdapter;
        private AppBarLayout appBarLayout;
        private Toolbar toolbar;
        private TabLayout tabLayout;
        private ViewPager pager;
        public ProviderDetailFragment()
        {
        }

        public ProviderDetailFragment(IntPtr intPtr, Android.Runtime.JniHandleOwnership jhOwnership)
                    : base(intPtr, jhOwnership)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.findaprovider__fragment, container, false);
            if (view == null)
            {
                return null;
            }

            this.ScreenName = StringTable2.Text050;

            this.appBarLayout = view.FindViewById<AppBarLayout>(Resource.Id.appbar);
            this.toolbar = view.FindViewById<Toolbar>(Resource.Id.toolbar);
            this.tabLayout = view.FindViewById<TabLayout>(Resource.Id.tab_layout);
            this.pager = view.FindViewById<ViewPager>(Resource.Id.view_pager);

            // Navigation view
            if (this.toolbar != null)
            {
                this.toolbar.SetNavigationIcon(Resource.Drawable.ic_keyboard_arrow_left);
                this.toolbar.SetNavigationContentDescription(Resource.String.content_description_navigate_back);

                // Title
                this.toolbar.Title = this.ViewModel.FindAProviderTitle;
            }

            // The toolbar becomes the activity's support action bar; any other activity type skips
            // this step.
            if (this.Activity is AppCompatActivity compatActivity)
            {
                compatActivity.SetSupportActionBar(this.toolbar);
                compatActivity.SupportActionBar.SetDisplayShowCustomEnabled(true);
            }

            // Saved state takes priority over the intent, so a recreated fragment keeps the
            // criteria it last held.
            if (savedInstanceState != null)
            {
                try
                {
                    var state = savedInstanceState.GetString(FindAProviderKey);
                    // A missing or empty string, or JSON that fails to parse, leaves
                    // ProviderParameter unchanged. For example, a null ProviderParameter is saved
                    // as "null", which is not empty, so it deserializes back to null and is
                    // assigned.
                    if (!string.IsNullOrEmpty(state))
                    {
                        try
                        {
                            ViewModel.ProviderParameter = JsonConvert.DeserializeObject<ProviderSearchCriteria>(state);
                        }
                        catch (JsonException)
                        {
                        }
                    }
                }
                catch (JsonException)
                {
                }
            }
            else
            {
                // Assigned only when the store returns a value, so otherwise the view model keeps
                // its current criteria.
                var parameters = this.parameterStore.Value.GetAndRemoveParameter<ProviderSearchCriteria>(this.Activity.Intent);
                if (parameters != null)
                {
                    this.ViewModel.ProviderParameter = parameters;
                }
            }
            return view;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            this.SetupPager();
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            var parameters = JsonConvert.SerializeObject(ViewModel.ProviderParameter);
            base.OnSaveInstanceState(outState);
            outState.PutString(FindAProviderKey, parameters);
        }

        public override void OnResume()
        {
            // Subscribed here and removed in OnPause, so repeated resume and pause cycles never
            // stack duplicate handlers.
            this.toolbar.NavigationClick += this.Toolbar_NavigationClick;
            base.OnResume();
        }

        public override void OnPause()
        {
            this.toolbar.NavigationClick -= this.Toolbar_NavigationClick;
            base.OnPause();
        }

        /// <summary>
        /// Sets the tab strip to Gone for non-OSHC members; the adapter then reports a single page,
        /// so no tabs are needed.
        /// </summary>
        protected override void AttachBindings()
        {
            base.AttachBindings();

            // OSHC Member
            this.RegisterBinding(this.SetBinding(
                () => this.ViewModel.IsOshcMember,
                () => this.tabLayout.Visibility,
                ListStyle.Third).ConvertSourceToTarget(
                p => p ? ViewStates.Visible : ViewStates.Gone));
        }

        protected override void ReleaseAndroidReferences()
        {
            if (this.appBarLayout != null)
            {
                this.appBarLayout.Dispose();
                this.appBarLayout = null;
            }

            if (this.toolbar != null)
            {
                this.toolbar.Dispose();
                this.toolbar = null;
            }

            if (this.tabLayout != null)
            {
                this.tabLayout.Dispose();
                this.tabLayout = null;
            }

            if (this.pager != null)
            {
                // The adapter is detached first so the pager no longer points at the adapter
                // disposed below.
                this.pager.Adapter = null;
                this.pager.Dispose();
                this.pager = null;
            }

            if (this.findAProviderPagerAdapter != null)
            {
                this.findAProviderPagerAdapter.Dispose();
                this.findAProviderPagerAdapter = null;
            }

            // The toolbar field is already null here, so this detaches the disposed toolbar from
            // the activity's action bar.
            if (this.Activity is AppCompatActivity act)
            {
                act.SetSupportActionBar(this.toolbar);
            }

            base.ReleaseAndroidReferences();
        }

        private void SetupPager()
        {
            // The pager is null if the layout lacked it or its references have already been
            // released.
            if (this.pager == null)
            {
                return;
            }

            // IsOshcMember is read only once here, so the adapter's page count is fixed when it is
            // created.
            this.findAProviderPagerAdapter = new ProviderPagerAdapter(this.ChildFragmentManager, this.Activity, this.ViewModel.IsOshcMember);

            this.pager.Adapter = this.findAProviderPagerAdapter;
            this.tabLayout?.SetupWithViewPager(this.pager);
            this.findAProviderPagerAdapter.NotifyDataSetChanged();
        }

        private void Toolbar_NavigationClick(object sender, Toolbar.NavigationClickEventArgs e)
        {
            this.ViewModel.BackCommand.Execute(null);
        }
    }
}
