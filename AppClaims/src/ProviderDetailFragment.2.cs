/*
 * Hosts the provider screen: a toolbar, a tab strip and a pager of provider pages. OnCreateView
 * looks up the views, installs the toolbar as the activity's action bar and fills
 * ViewModel.ProviderParameter, from JSON in the saved state on recreation or from the activity's
 * intent on first creation. OnSaveInstanceState writes that parameter back as JSON. The pager is
 * built later in OnActivityCreated, after the views exist. ReleaseAndroidReferences disposes the
 * views and adapter and clears the activity's action bar.
 */
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.App;
using Autofac;
using Google.Android.Material.AppBar;
using Google.Android.Material.Tabs;
using Newtonsoft.Json;
using System;

namespace App.Claims
{
    public class ProviderDetailFragment : ViewModelFragment2<ProviderDetailsViewModel>
    {
        private const string DetailTag = "provider.detail";

        /// <summary>
        /// Resolved from the container on first use of Value, which only happens on the
        /// no-saved-state path of OnCreateView.
        /// </summary>
        private readonly System.Lazy<IParameterExtractor> parameterExtractor;

        private ProviderPagerAdapter2 pagerAdapter;

        private Google.Android.Material.AppBar.AppBarLayout appBarLayout;

        private AndroidX.AppCompat.Widget.Toolbar toolbar;

        private Google.Android.Material.Tabs.TabLayout tabLayout;

        private AndroidX.ViewPager.Widget.ViewPager viewPager;

        public ProviderDetailFragment()
        {
            parameterExtractor = new System.Lazy<IParameterExtractor>(() => Autofac.ResolutionExtensions.Resolve<IParameterExtractor>(ContainerSetup.Container));
        }

        public ProviderDetailFragment(nint javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            parameterExtractor = new System.Lazy<IParameterExtractor>(() => Autofac.ResolutionExtensions.Resolve<IParameterExtractor>(ContainerSetup.Container));
        }

        public override global::Android.Views.View OnCreateView(global::Android.Views.LayoutInflater inflater, global::Android.Views.ViewGroup container, global::Android.OS.Bundle savedInstanceState)
        {
            // Inflated with attachToRoot false because the fragment manager adds the returned view
            // to the container itself.
            Android.Views.View view = inflater.Inflate(2131558563, container, false);
            if (view == null)
            {
                return null;
            }
            ScreenName = StringTable.Text051;
            appBarLayout = view.FindViewById<Google.Android.Material.AppBar.AppBarLayout>(2131362018);
            toolbar = view.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(2131362017);
            tabLayout = view.FindViewById<Google.Android.Material.Tabs.TabLayout>(2131363849);
            viewPager = view.FindViewById<AndroidX.ViewPager.Widget.ViewPager>(2131364021);
            if (toolbar != null)
            {
                toolbar.Title = ViewModel.FindAProviderTitle;
                toolbar.SetNavigationIcon(2131231066);
                toolbar.SetNavigationContentDescription(2131951714);
            }
            AndroidX.AppCompat.App.AppCompatActivity appCompatActivity = Activity as AndroidX.AppCompat.App.AppCompatActivity;
            if (appCompatActivity != null)
            {
                appCompatActivity.SetSupportActionBar(toolbar);
                appCompatActivity.SupportActionBar.SetDisplayShowCustomEnabled(true);
            }
            // A non-null bundle means the fragment is being recreated, so the intent is not read
            // again and the parameter comes only from the saved JSON.
            if (savedInstanceState != null)
            {
                try
                {
                    string json = savedInstanceState.GetString(ResourceStrings.GetString(23684));
                    if (!string.IsNullOrEmpty(json))
                    {
                        // Malformed JSON is swallowed, leaving ViewModel.ProviderParameter as it
                        // was rather than failing the view creation.
                        try
                        {
                            NavigationArguments arguments = Newtonsoft.Json.JsonConvert.DeserializeObject<NavigationArguments>(json);
                            ViewModel.ProviderParameter = arguments;
                        }
                        catch (Newtonsoft.Json.JsonException)
                        {
                        }
                    }
                }
                catch (Newtonsoft.Json.JsonException)
                {
                }
            }
            else
            {
                // Reached only on first creation; a null result leaves the view model's existing
                // parameter untouched.
                NavigationArguments parameter = parameterExtractor.Value.GetAndRemoveParameter<NavigationArguments>(Activity.Intent);
                if (parameter != null)
                {
                    ViewModel.ProviderParameter = parameter;
                }
            }
            return view;
        }

        public override void OnActivityCreated(global::Android.OS.Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            // Runs after OnCreateView, so viewPager and tabLayout are already looked up when the
            // adapter is built.
            SetupPager();
        }

        public override void OnSaveInstanceState(global::Android.OS.Bundle outState)
        {
            // Stored as a JSON string in the bundle so OnCreateView can rebuild the parameter when
            // the fragment is recreated.
            string text = Newtonsoft.Json.JsonConvert.SerializeObject(ViewModel.ProviderParameter);
            outState.PutString(ResourceStrings.GetString(23798), text);
            base.OnSaveInstanceState(outState);
        }

        public override void OnResume()
        {
            base.OnResume();
            // Subscribed on resume and removed on pause so repeated resume/pause cycles never
            // stack handlers; removal with a new delegate works because delegates with the same
            // target and method compare equal.
            toolbar.NavigationClick += new System.EventHandler<AndroidX.AppCompat.Widget.Toolbar.NavigationClickEventArgs>(OnNavigationClick);
        }

        public override void OnPause()
        {
            toolbar.NavigationClick -= new System.EventHandler<AndroidX.AppCompat.Widget.Toolbar.NavigationClickEventArgs>(OnNavigationClick);
            base.OnPause();
        }

        protected override void AttachBindings()
        {
            base.AttachBindings();
            // One-way binding from IsOshcMember to the tab strip: true shows it, false hides it
            // with Gone, so a single-page pager shows no tabs.
            Binding<bool, Android.Views.ViewStates> binding = BindingFactory2.CreateBinding<bool, Android.Views.ViewStates>(this, () => ViewModel.IsOshcMember, () => tabLayout.Visibility, BindingMode.OneWay, false, false);
            this.AddBinding<bool, Android.Views.ViewStates>(binding.WithConverter(isOshcMember => isOshcMember ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone));
        }

        protected override void ReleaseAndroidReferences()
        {
            if (appBarLayout != null)
            {
                appBarLayout.Dispose();
                appBarLayout = null;
            }
            if (toolbar != null)
            {
                toolbar.Dispose();
                toolbar = null;
            }
            if (tabLayout != null)
            {
                tabLayout.Dispose();
                tabLayout = null;
            }
            if (viewPager != null)
            {
                // The adapter is detached from the pager before either is disposed.
                viewPager.Adapter = null;
                viewPager.Dispose();
                viewPager = null;
            }
            if (pagerAdapter != null)
            {
                pagerAdapter.Dispose();
                pagerAdapter = null;
            }
            // By this point toolbar has been set to null, so the activity's action bar is cleared
            // instead of pointing at the disposed toolbar.
            AndroidX.AppCompat.App.AppCompatActivity appCompatActivity = Activity as AndroidX.AppCompat.App.AppCompatActivity;
            if (appCompatActivity != null)
            {
                appCompatActivity.SetSupportActionBar(toolbar);
            }
            base.ReleaseAndroidReferences();
        }

        private void SetupPager()
        {
            if (viewPager == null)
            {
                return;
            }
            // The membership flag is read once here, so the adapter's page count reflects
            // IsOshcMember at setup and does not follow later changes.
            pagerAdapter = new ProviderPagerAdapter2(ChildFragmentManager, Activity, ViewModel.IsOshcMember);
            viewPager.Adapter = pagerAdapter;
            // Tabs take their labels from the adapter's page titles.
            tabLayout?.SetupWithViewPager(viewPager);
            pagerAdapter.NotifyDataSetChanged();
        }

        private void OnNavigationClick(object sender, AndroidX.AppCompat.Widget.Toolbar.NavigationClickEventArgs e)
        {
            // The toolbar's navigation icon routes to the view model's back command with no
            // parameter.
            ViewModel.BackCommand.Execute(null);
        }
    }
}
