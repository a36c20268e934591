/*
 * Shows licence text from LicencesViewModel as HTML in a WebView. OnCreate sets up the action bar
 * with a close icon as the up indicator, sets the layout, then turns off zoom and uses
 * single-column layout for the WebView. AttachBindings ties LicencesText to the page, so each
 * change of that value reloads the WebView. Selecting any options item behaves as back.
 */
namespace App.Claims
{
  using System;
  using System.Linq.Expressions;

  using Android.App;
  using Android.Content;
  using Android.Content.PM;
  using Android.OS;
  using Android.Views;
  using Android.Webkit;

  /// <summary>
  /// Licences view
  /// </summary>
  [Activity(Label = "@string/SettingsLicencesButton", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden, ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateHidden, Theme = "@style/BravavelTheme.Licences")]
  [ActivityLaunch(ActivityFlags.NewTask | ActivityFlags.ClearTop)]
  public class LicencesActivity : ReattachableViewModelActivity<LicencesViewModel>
  {
    /// <summary>
    /// Field of WebView
    /// </summary>
    private WebView licencesWebView;

    /// <summary>
    /// Initializes a new instance of the <see cref="LicencesActivity"/> class.
    /// </summary>
    public LicencesActivity()
    {
    }

    public LicencesActivity(System.IntPtr intPtr, Android.Runtime.JniHandleOwnership jniHandleOwnership)
      : base(intPtr, jniHandleOwnership)
    {
    }

    #region properties

    /// <summary>
    /// Gets WebView
    /// </summary>
    public WebView LicencesWebView
    {
      get
      {
        // The lookup searches the current content view, so this must be read after SetContentView;
        // a null result is not cached, so a later read tries again.
        return this.licencesWebView ?? (this.licencesWebView = this.FindViewById<WebView>(Resource.Id.licencesWebView));
      }
    }

    #endregion

    #region protected methods

    /// <summary>
    /// On create Activity
    /// </summary>
    /// <param name="savedInstanceState">Bundle saved instance</param>
    protected override void OnCreate(Bundle savedInstanceState)
    {
      base.OnCreate(savedInstanceState);

      this.SupportActionBar.SetDisplayShowTitleEnabled(true);
      this.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
      this.SupportActionBar.SetHomeButtonEnabled(true);
      this.SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_icon_standard_close);
      // Has to come before the LicencesWebView reads below, which find the WebView in this layout.
      this.SetContentView(Resource.Layout.Licences);

      this.LicencesWebView.Settings.SetSupportZoom(false);
      this.LicencesWebView.Settings.SetLayoutAlgorithm(WebSettings.LayoutAlgorithm.SingleColumn);
    }

    /// <summary>
    /// Attach bindings
    /// </summary>
    protected override void AttachBindings()
    {
      base.AttachBindings();

      this.AddBinding<string, string>(
        BindingFactory.SetBinding<string>(this, () => this.ViewModel.LicencesText, ListStyle.First, null, null)
        .WhenSourceChanges(() =>
        {
          // Null or empty text becomes an empty string, so the WebView loads a blank document
          // instead of receiving null.
          var licencesText = string.IsNullOrEmpty(this.ViewModel.LicencesText) ?
            string.Empty :
            this.ViewModel.LicencesText;
          // With a null base URL the page loads as about:blank, so relative links or resources in
          // the licence HTML have nothing to resolve against; the text is read as UTF-8 HTML.
          this.LicencesWebView.LoadDataWithBaseURL(null, licencesText, "text/html", "UTF-8", null);
        }));
    }

    /// <summary>
    /// On options item selected
    /// </summary>
    /// <param name="item">'IMenuItem' parameter</param>
    /// <returns>Boolean value</returns>
    public override bool OnOptionsItemSelected(IMenuItem item)
    {
      // Every item, not only the home/close button, is treated as back, and true marks the
      // selection as consumed.
      this.OnBackPressed();
      return true;
    }

    #endregion
  }
}
