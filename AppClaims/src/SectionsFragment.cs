/*
 * Shows the manage-cover list of redirect sections from ManageCoverViewModel, with a back toolbar
 * and an optional message with an arrow. OnCreateView inflates the layout and stores its views.
 * OnActivityCreated sets up the toolbar and adapter and sends chosen RedirectItems to
 * RedirectToWebCommand. OnResume and OnPause add and remove the click and selection handlers, so
 * OnActivityCreated must already have created the toolbar and adapter. AttachBindings ties the
 * message's visibility and text, the list's top padding and a full list refresh to the view model.
 * ReleaseAndroidReferences detaches and disposes the views and adapter.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace App.Claims
{
    public class SectionsFragment : BaseFragment<ManageCoverViewModel>
    {
        private RecyclerView drawerRecyclerView;
        private TextView notLoggedInTextView;
        private ImageView notLoggedInArrowImageView;
        private Toolbar toolbar;
        private SectionsAdapter menuAdapter;

        public SectionsFragment()
        {
        }

        /// <summary>
        /// Constructor used by the Xamarin runtime when it wraps an existing Java instance through
        /// a JNI handle.
        /// </summary>
        public SectionsFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Uses the runtime type's name, so a subclass gets its own tag.
        /// </summary>
        public override string FragmentTag => GetType().Name;

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.ManageCoverLayout, container, false);
            ScreenName = StringTable2.Text052;

            // If inflation gives no view, these fields stay null, and later lifecycle methods
            // dereference them without checks.
            if (view is not null)
            {
                drawerRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.manage_cover_list);

                notLoggedInTextView = view.FindViewById<TextView>(Resource.Id.new_feature_message);

                notLoggedInArrowImageView = view.FindViewById<ImageView>(Resource.Id.new_feature_message_icon);

                toolbar = view.FindViewById<Toolbar>(Resource.Id.app_toolbar);
            }

            return view;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            {
                // The toolbar becomes the action bar only under MainActivity; the navigation
                // handler in OnResume is attached either way.
                if (Activity is MainActivity mainActivity)
                {
                    mainActivity.SetSupportActionBar(toolbar);
                    toolbar.SetNavigationIcon(Resource.Drawable.ic_back);
                    toolbar.SetNavigationContentDescription(2131951708);
                    toolbar.SetTitle(2131952651);
                }

                // The adapter is built here rather than in OnCreateView because it needs the
                // Activity as its context and the view model's Sections.
                menuAdapter = new SectionsAdapter(Activity)
                {
                    Sections = ViewModel.Sections,
                };

                drawerRecyclerView.SetLayoutManager(new LinearLayoutManager(Activity));
                drawerRecyclerView.SetAdapter(menuAdapter);
                // Binds an adapter event to ViewModel.RedirectToWebCommand, with the RedirectItem
                // argument taken from an adapter binding; both member names come from StringTable3
                // entries.
                BindingFactory.SetCommand<RedirectItem>(
                    menuAdapter,
                    StringTable3.Get(13638),
                    ViewModel.RedirectToWebCommand,
                    new Binding3<RedirectItem, RedirectItem>(menuAdapter, StringTable3.Get(13611), null, null, ListStyle.First, null, null));
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            // Subscribing here and unsubscribing in OnPause keeps exactly one handler attached
            // while the fragment is visible.
            toolbar.NavigationClick += OnNavigationClick;
            menuAdapter.SelectionChanged += OnSelectionChanged;
        }

        public override void OnPause()
        {
            // Handlers are removed before base.OnPause, the reverse of the order in OnResume.
            toolbar.NavigationClick -= OnNavigationClick;
            menuAdapter.SelectionChanged -= OnSelectionChanged;
            base.OnPause();
        }

        protected override void AttachBindings()
        {
            base.AttachBindings();

            // Bind visibility of the not logged in view
            this.RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.ShowMessage, () => notLoggedInTextView.Visibility, ListStyle.First, false, false)
                .ConvertSourceToTarget(value => value ? ViewStates.Visible : ViewStates.Gone));

            // Bind visibility of the not logged in arrow
            this.RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.ShowMessage, () => notLoggedInArrowImageView.Visibility, ListStyle.First, false, false)
                .ConvertSourceToTarget(value => value ? ViewStates.Visible : ViewStates.Gone));

            // Bind user not logged label
            this.RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.IsContributor, () => notLoggedInTextView.Text, ListStyle.First, false, false)
                .ConvertSourceToTarget(value => GetString(value ? 2131951798 : 2131951799)));

            // Bind Recycler View top padding
            this.RegisterBinding(BindingExtensions.BindProperty(this, () => ViewModel.ShowMessage, ListStyle.First, false, false).WhenSourceChanges(() =>
            {
                // With the message shown, the list has no top padding; otherwise the padding is 20
                // passed through DensityExtensions.ToPixels and truncated to an int.
                int topPadding = ViewModel.ShowMessage ? 0 : (int)DensityExtensions.ToPixels(20f);

                // SetPadding asks for a new layout pass, so an unchanged value returns early.
                if (topPadding == drawerRecyclerView.PaddingTop)
                {
                    return;
                }

                drawerRecyclerView.SetPadding(
                    drawerRecyclerView.PaddingLeft,
                    topPadding,
                    drawerRecyclerView.PaddingRight,
                    drawerRecyclerView.PaddingBottom);
            }));

            // Bind Data Source
            this.RegisterBinding(BindingExtensions.BindProperty(this, () => ViewModel.ShowMessage, ListStyle.First, false, false).WhenSourceChanges(() =>
            {
                // Any change of ShowMessage redraws the whole list, not just the changed items.
                menuAdapter.NotifyDataSetChanged();
            }));
        }

        /// <summary>
        /// Releases in dependency order: the RecyclerView drops the adapter before either is
        /// disposed, and the activity drops the toolbar as its action bar before the toolbar is
        /// disposed.
        /// </summary>
        protected override void ReleaseAndroidReferences()
        {
            if (drawerRecyclerView != null)
            {
                drawerRecyclerView.SetAdapter(null);
                drawerRecyclerView.Dispose();
                drawerRecyclerView = null;
            }

            if (menuAdapter != null)
            {
                menuAdapter.Dispose();
                menuAdapter = null;
            }

            if (Activity is MainActivity mainActivity)
            {
                mainActivity.SetSupportActionBar(null);
            }

            if (toolbar != null)
            {
                toolbar.Dispose();
                toolbar = null;
            }

            base.ReleaseAndroidReferences();
        }

        private void OnNavigationClick(object sender, Toolbar.NavigationClickEventArgs args)
        {
            // The toolbar's back icon behaves like the system back button.
            Activity.OnBackPressed();
        }

        private void OnSelectionChanged(object sender, EventArgs args)
        {
            // The selection is cleared right after it changes, so no row stays highlighted after a
            // tap.
            menuAdapter.ClearSelection();
        }
    }
}
