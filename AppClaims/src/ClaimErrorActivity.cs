/*
 * Shows a claim error screen with a close button, a retry button and a download-form button. Views
 * are looked up lazily and cached in fields, and ReleaseAndroidReferences disposes them. Click
 * handlers are attached in OnResume and detached in OnPause, so they stay paired across resumes.
 * OnResume takes the error handed over through the parameter store and loads it into the view
 * model. Downloading needs storage write permission: if it is missing, the download runs from
 * OnRequestPermissionsResult once the user grants it.
 */
using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Autofac;
using Google.Android.Material.AppBar;
using Microsoft.Maui.ApplicationModel;
using System;
using System.Threading.Tasks;
using static AndroidX.AppCompat.Widget.Toolbar;

namespace App.Claims
{
    /// <summary>
    /// With ConfigurationChanges set, orientation and keyboard changes do not recreate the
    /// activity, so the cached view fields survive them.
    /// </summary>
    [Activity(Label = "@string/OshcClaimErrorTitle",
              ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden,
              WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateHidden,
              ScreenOrientation = ScreenOrientation.Portrait)]
    public class ClaimErrorActivity : ViewModelActivity<ClaimFormDownloadViewModel>
    {
        private AndroidX.AppCompat.Widget.Toolbar toolbar;
        private CollapsingToolbarLayout collapsingToolBarLayout;
        private Button tryAgainButton;
        private Button downloadFormButton;
        private IParameterStore parameterStore;

        public ClaimErrorActivity()
        {
        }

        /// <summary>
        /// The Android runtime calls this constructor when it wraps an existing Java instance.
        /// </summary>
        public ClaimErrorActivity(IntPtr javaReference, JniHandleOwnership transferReference)
            : base(javaReference, transferReference)
        {
        }

        private IParameterStore ParameterStore => parameterStore ??= ContainerBootstrap.Container.Resolve<IParameterStore>();

        /// <summary>
        /// SetContentView must run before the first read, or FindViewById returns null; the null is
        /// not cached, so a later read tries again.
        /// </summary>
        private AndroidX.AppCompat.Widget.Toolbar ToolbarView => toolbar ??= FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);

        private Button TryAgainButtonView => tryAgainButton ??= FindViewById<Button>(Resource.Id.tryAgainButton);

        private Button DownloadFormButtonView => downloadFormButton ??= FindViewById<Button>(Resource.Id.downloadFormButton);

        /// <summary>
        /// Forwarding to Platform lets a pending Permissions.RequestAsync finish. Only the first
        /// result is checked: [Granted] starts the download, and an empty array from a cancelled
        /// request does nothing.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            if (grantResults.Length > 0)
            {
                if (grantResults[0] == Permission.Granted)
                {
                    ViewModel.DownloadFormCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// Each wrapper is disposed and its field set to null, so a later property read would look
        /// the view up again.
        /// </summary>
        protected override void ReleaseAndroidReferences()
        {
            if (toolbar != null)
            {
                toolbar.Dispose();
                toolbar = null;
            }

            if (collapsingToolBarLayout != null)
            {
                collapsingToolBarLayout.Dispose();
                collapsingToolBarLayout = null;
            }

            if (tryAgainButton != null)
            {
                tryAgainButton.Dispose();
                tryAgainButton = null;
            }

            if (downloadFormButton != null)
            {
                downloadFormButton.Dispose();
                downloadFormButton = null;
            }

            // Detaches the toolbar, which was just disposed, from the support action bar before
            // the base class releases its own references.
            SetSupportActionBar(null);

            base.ReleaseAndroidReferences();
        }

        protected override void OnCreate(global::Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The toolbar lookup below depends on this layout being set first.
            SetContentView(Resource.Layout.LoadingScreenWithBackBtn);


            SetSupportActionBar(ToolbarView);
            ToolbarView.SetNavigationIcon(Resource.Drawable.ic_close_bravavel_blue);
            ToolbarView.SetNavigationContentDescription(Resource.String.AccCloseThisPage);

        }

        protected override void OnResume()
        {
            DownloadFormButtonView.Click += OnDownloadFormButtonClick;
            TryAgainButtonView.Click += OnTryAgainButtonClick;
            ToolbarView.NavigationClick += OnNavigationClick;

            // The parameter is removed when it is read, so a later resume with the same Intent
            // finds nothing and does not load the summary again.
            if (ParameterStore.GetAndRemoveParameter<ServiceResponseError>(this.Intent) is ServiceResponseError errorParameter)
            {
                ViewModel.LoadClaimSummary(errorParameter);
            }

            ScreenName = StringTable2.Text039;
            // Read after LoadClaimSummary, so it comes from the view model after any newly passed
            // error is loaded.
            ScreenParameters = ViewModel.AnalyticsContextData;

            base.OnResume();
        }

        protected override void OnPause()
        {
            DownloadFormButtonView.Click -= OnDownloadFormButtonClick;
            TryAgainButtonView.Click -= OnTryAgainButtonClick;
            ToolbarView.NavigationClick -= OnNavigationClick;
            base.OnPause();
        }

        private void OnNavigationClick(object sender, NavigationClickEventArgs e)
        {
            this.Finish();
        }

        /// <summary>
        /// If permission is already granted, the download runs here. Otherwise it runs in
        /// OnRequestPermissionsResult, so it never runs twice.
        /// </summary>
        private async void OnDownloadFormButtonClick(object sender, EventArgs e)
        {
            if ((await CheckDocStoragePermission()))
            {
                ViewModel.DownloadFormCommand.Execute(null);
            }
        }

        /// <summary>
        /// Returns true only when permission was granted before the call. After a request it always
        /// returns false, whatever the user chose.
        /// </summary>
        private async Task<bool> CheckDocStoragePermission()
        {
            if (CheckSelfPermission(Android.Manifest.Permission.WriteExternalStorage) == Permission.Granted)
            {
                return true;
            }
            else
            {
                await Permissions.RequestAsync<Permissions.StorageWrite>();

                return false;
            }

        }

        private void OnTryAgainButtonClick(object sender, EventArgs e)
        {
            // Drops the locator's StartClaimViewModel instance before the retry command runs.
            ViewModelLocator.Instance.Release<StartClaimViewModel>();
            ViewModel.TryAgainCommand.Execute(null);
        }
    }
}
