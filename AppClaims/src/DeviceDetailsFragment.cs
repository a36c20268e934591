/*
 * Shows a device's diagnostic details as a list of title and value rows under a toolbar with a
 * back button. The first time it is created, the details come from a parameter store looked up
 * with the hosting activity's intent. After the fragment is recreated, they come from JSON that
 * OnSaveInstanceState wrote into the bundle. OnCreateView must run first, because it finds the
 * toolbar and the row container that the later lifecycle methods use. The back handler is attached
 * in OnResume and detached in OnPause, so it is only wired while the fragment is resumed.
 */
namespace App.Claims
{
    using System;
    using Android.OS;
    using Android.Runtime;
    using Android.Views;
    using Android.Widget;
    using Autofac;
    using Newtonsoft.Json;
    using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

    /// <summary>
    /// Device Details Fragment.
    /// </summary>
    public class DeviceDetailsFragment : BaseFragment<DeviceDetailsViewModel>
    {
        /// <summary>
        /// Bundle key under which the view model's DeviceDetails is kept as JSON between save and
        /// restore.
        /// </summary>
        private const string SavedInstanceDiagnosticKey = "devicedetailsinfo";
        /// <summary>
        /// The store is resolved from the container only when Value is first read, which happens
        /// only when there is no saved state.
        /// </summary>
        private readonly Lazy<IParameterStore> trackViews = new Lazy<IParameterStore>(() => ContainerBootstrap.Container.Resolve<IParameterStore>());
        private Toolbar toolbar;
        private LinearLayout detailsParent;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceDetailsFragment"/> class.
        /// Default constructor.
        /// </summary>
        public DeviceDetailsFragment()
        {
        }

        /// <summary>
        /// Device details constructor.
        /// </summary>
        /// <param name="javaReference">Java reference.</param>
        /// <param name="transfer">Java reference transfer.</param>
        public DeviceDetailsFragment(IntPtr javaReference, JniHandleOwnership transfer)
        : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// On create view.
        /// </summary>
        /// <param name="inflater">Layout inflater.</param>
        /// <param name="container">View group container.</param>
        /// <param name="savedInstanceState">Android OS bundle.</param>
        /// <returns>Created view..</returns>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.layout_device_details, container, false);

            this.ScreenName = StringTable2.Text067;
            this.toolbar = view.FindViewById<Toolbar>(Resource.Id.deviceDetailToolbar);
            this.detailsParent = view.FindViewById<LinearLayout>(Resource.Id.details_parent);

            return view;
        }

        /// <summary>
        /// On activity created.
        /// </summary>
        /// <param name="savedInstanceState">Android OS Bundle.</param>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            // The toolbar becomes the action bar only when the host is MainActivity; under any
            // other host, the navigation icon and title are left unset.
            if (this.Activity is MainActivity mainActivity)
            {
                mainActivity.SetSupportActionBar(this.toolbar);
                this.toolbar.SetNavigationIcon(Resource.Drawable.ic_arrow_back);
                this.toolbar.SetNavigationContentDescription(Resource.String.accessibility_label_back);
                this.toolbar.SetTitle(Resource.String.device_details_fragment_page_title);
            }

            if (savedInstanceState == null)
            {
                // The intent passed is null when the host is not an AppCompatActivity. A cached
                // value that is not DeviceDetails is ignored, which leaves DiagnosticInfo
                // unchanged.
                var cached = this.trackViews.Value.GetAndRemoveParameter((this.Activity as AndroidX.AppCompat.App.AppCompatActivity)?.Intent);
                if (cached != null)
                {
                    if (cached is DeviceDetails data)
                    {
                        this.ViewModel.DiagnosticInfo = data;
                    }
                }
            }
            else
            {
                // Reads back the JSON written in OnSaveInstanceState. A null DiagnosticInfo was
                // stored as "null" and comes back as null, which PopulateDetailsInformation then
                // skips.
                var modelData = savedInstanceState.GetString(SavedInstanceDiagnosticKey);
                this.ViewModel.DiagnosticInfo = JsonConvert.DeserializeObject<DeviceDetails>(modelData);
            }

            // Rows are appended to detailsParent each time this runs, one per dictionary entry.
            this.PopulateDetailsInformation();
        }

        /// <summary>
        /// On save instance state method call.
        /// </summary>
        /// <param name="outState">Android os bundle instance.</param>
        public override void OnSaveInstanceState(Bundle outState)
        {
            // The whole details object is stored as a string, so the rows can be rebuilt after the
            // activity is recreated.
            outState.PutString(SavedInstanceDiagnosticKey, JsonConvert.SerializeObject(this.ViewModel.DiagnosticInfo));
            base.OnSaveInstanceState(outState);
        }

        /// <inheritdoc/>
        public override void OnResume()
        {
            base.OnResume();
            // Subscribing here and unsubscribing in OnPause keeps exactly one handler attached
            // across repeated resume and pause cycles.
            this.toolbar.NavigationClick += this.DeviceDetailBackButtonNavigationClick;
        }

        /// <inheritdoc/>
        public override void OnPause()
        {
            this.toolbar.NavigationClick -= this.DeviceDetailBackButtonNavigationClick;
            base.OnPause();
        }

        /// <summary>
        /// Release android references.
        /// </summary>
        protected override void ReleaseAndroidReferences()
        {
            // Disposes the Java peers and clears the fields, so later code must not touch toolbar
            // or detailsParent without a null check.
            this.toolbar?.Dispose();
            this.toolbar = null;

            this.detailsParent?.Dispose();
            this.detailsParent = null;

            if (this.Activity is MainActivity mainActivity)
            {
                // Clears the action bar so the activity no longer holds the toolbar that was just
                // disposed.
                mainActivity.SetSupportActionBar(null);
            }

            base.ReleaseAndroidReferences();
        }

        // Method to populate fragment information with key value pair
        private void PopulateDetailsInformation()
        {
            if (this.ViewModel.DiagnosticInfo != null)
            {
                foreach (var detail in this.ViewModel.DiagnosticInfo.ToDetailsDictionary())
                {
                    // The row is inflated with a null root and attached only by AddView below.
                    // Because of this, the row's root layout attributes are not resolved against
                    // detailsParent.
                    var detailsChildView = this.LayoutInflater.Inflate(Resource.Layout.layout_device_details_child, null);
                    detailsChildView.FindViewById<TextView>(Resource.Id.title).Text = detail.Key;
                    detailsChildView.FindViewById<TextView>(Resource.Id.valueText).Text = detail.Value;
                    // Joins key and value so a screen reader announces the row as one item. For
                    // example, a key of "Model" and a value of "X1" give "Model. X1".
                    detailsChildView.ContentDescription = detail.Key + ". " + detail.Value;
                    this.detailsParent.AddView(detailsChildView);
                }
            }
        }

        private void DeviceDetailBackButtonNavigationClick(object sender, Toolbar.NavigationClickEventArgs e)
        {
            // The toolbar's back arrow behaves the same as the system back action of the host
            // activity.
            this.Activity.OnBackPressed();
        }
    }
}
