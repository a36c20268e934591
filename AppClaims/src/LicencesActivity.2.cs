/*
 * Shows the licences text from its view model in a portrait-only web view, with an action bar
 * arrow that acts as back.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Webkit;
using Android.Views;

namespace App.Claims
{
    /// <summary>
    /// Licences Activity
    /// </summary>
    [
       Activity(
           Label = "@string/SettingsLicencesButton",
           ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden,
           ScreenOrientation = ScreenOrientation.Portrait,
           WindowSoftInputMode = SoftInput.StateHidden | SoftInput.AdjustResize,
           Theme = "@style/BravavelTheme.Licences"
        ),
        ActivityLaunchFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop)
    ]
    public class LicencesActivity : ViewModelActivity<LicencesViewModel>
    {
        #region Android references

        private WebView licencesText;

        #endregion

        public LicencesActivity()
        {
        }

        public LicencesActivity(nint javaReference, Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Web view showing the licences text.
        /// </summary>
        public WebView LicencesWebView
        {
            get
            {
                // Looks the web view up on first access and caches it; the lookup only succeeds
                // after SetContentView has inflated the layout.
                return this.licencesText ??= this.FindViewById<WebView>(Resource.Id.licences_webview);
            }
        }

        #region Activity overrides

        /// <inheritdoc/>
        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            this.SupportActionBar.SetDisplayShowTitleEnabled(true);
            this.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            this.SupportActionBar.SetHomeButtonEnabled(true);
            this.SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_backbutton_24dp);
            // Must come before the web view settings below, since LicencesWebView resolves through
            // FindViewById.
            this.SetContentView(Resource.Layout.LicencesActivity);
            // Zoom is turned off and content is laid out in a single column to fit the screen
            // width.
            this.LicencesWebView.Settings.SetSupportZoom(false);
            this.LicencesWebView.Settings.SetLayoutAlgorithm(WebSettings.LayoutAlgorithm.SingleColumn);
        }

        #endregion

        #region Base overrides

        /// <inheritdoc/>
        protected override void AttachBindings()
        {
            base.AttachBindings();

            // Binds to LicencesText and reloads the web view whenever the source value changes.
            this.SaveBinding(BindingFactory2.SetBinding(this, () => this.ViewModel.LicencesText, BindingMode.Default, null, null).WhenSourceChanges(this.OnLicencesTextChanged));
        }

        /// <inheritdoc/>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Every menu item, including the home/up arrow, is treated as back navigation and
            // reported as handled.
            this.OnBackPressed();
            return true;
        }

        #endregion

        #region Private methods

        private void OnLicencesTextChanged()
        {
            // A null or empty value becomes an empty string, so the web view is cleared rather
            // than handed null.
            string licences = string.IsNullOrEmpty(this.ViewModel.LicencesText) ? string.Empty : this.ViewModel.LicencesText;
            // The MIME type and encoding arguments are looked up by number from ResourceStrings;
            // the base and history URLs are null.
            this.LicencesWebView.LoadDataWithBaseURL(null, licences, ResourceStrings.GetString(17670), ResourceStrings.GetString(17701), null);
        }
        #endregion
    }
}
