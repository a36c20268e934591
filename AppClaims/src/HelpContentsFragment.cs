/*
 * Displays help HTML from a view model in a WebView, with a toolbar that closes the screen. A
 * binding on HelpContentsHtml reloads the page whenever that value changes. Each load puts a
 * stylesheet link in front of the HTML and resolves paths against the app's DigitalCard asset
 * folder. Links tapped in the page go to LinkClickCommand. Both the toolbar close icon and the
 * back key call LogScreenOpened and then pop the back stack. The root view is padded at the top by
 * the system bar inset.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.View;
using AndroidX.Fragment.App;
using Android.Views;
using Android.OS;
using Android.Webkit;
using Bravavel.Mobile.MyBravavel.Droid;
namespace App.Claims {
public class HelpContentsFragment : BaseFragment<DigitalCardViewModel>, IOnApplyWindowInsetsListener, IBackPressHandler {
private const string StylesheetLink  = "<link rel=\"stylesheet\" type=\"text/css\" href=\"digital-card-questions.css\" />";
private const string BaseUrl  = "file:///android_asset/DigitalCard/";
private readonly DigitalCardViewModel viewModel;
private Toolbar toolbar;
private WebView webView;
private TappableWebViewClient webViewClient;
			public HelpContentsFragment() {}
			/// <summary>
			/// A view model passed here takes the place of the one supplied by the base class; see
			/// the ViewModel override.
			/// </summary>
			public HelpContentsFragment(DigitalCardViewModel            viewModel) {
			this.viewModel = viewModel;
			}
			public HelpContentsFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer){}

			/// <summary>
			/// The parameterless and handle constructors leave viewModel null, so those instances
			/// fall back to base.ViewModel.
			/// </summary>
			protected override DigitalCardViewModel ViewModel => viewModel ?? base.ViewModel;

public override global::Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle            savedInstanceState) {
			ScreenName = StringTable2.Text089;
			return inflater.Inflate(global::Bravavel.Mobile.MyBravavel.Droid.Resource.Layout.WebBasedHelpFragment, container, false);
			}
			public override void OnViewCreated(global::Android.Views.View view, Bundle? savedInstanceState) {
			base.OnViewCreated(view, savedInstanceState);
			// The fragment itself becomes the insets listener on its root view, and OnDestroyView
			// removes it again.
			ViewCompat.SetOnApplyWindowInsetsListener(view, this);
			webView = view.FindViewById<WebView>(global::Bravavel.Mobile.MyBravavel.Droid.Resource.Id.webView);
			webViewClient = new TappableWebViewClient();
			toolbar = view.FindViewById<Toolbar>(Resource.Id.toolbar);
			webView?.SetWebViewClient(webViewClient);
			SetUpToolbar(toolbar);
			}
			public override void OnDestroyView() {
			if (View != null) ViewCompat.SetOnApplyWindowInsetsListener(View, null);

			base.OnDestroyView();
			}

			public WindowInsetsCompat OnApplyWindowInsets(global::Android.Views.View v, WindowInsetsCompat insets) {
			// The top padding equals the system bars' top inset, so the page starts below them.
			var inset = WindowInsetsExtensions.GetSystemBarsTopInset(insets);
			View?.SetPadding(0, inset, 0, 0);

			// The insets are returned unchanged.
			return insets;
			}

			public override void OnResume() {
			base.OnResume();

			// Both handlers are removed in OnPause in reverse order, so they are attached only
			// while the fragment is resumed.
			webViewClient.UrlTapped += OnUrlTapped;
			toolbar.NavigationClick += OnNavigationClick;
			}
			public override void OnPause() {
			toolbar.NavigationClick -= OnNavigationClick;
			webViewClient.UrlTapped -= OnUrlTapped;
			base.OnPause();
			}
			public void BackPressed() {
				OnClosed();
			}
			protected override void AttachBindings() {
			base.AttachBindings();
			// Each change to HelpContentsHtml calls LoadHelpContents, which rebuilds the whole
			// page.
			RegisterBinding<string, string>(BindingExtensions.BindProperty<string>(this, () => ViewModel.HelpContentsHtml, ListStyle.First, null, null).WhenSourceChanged(new Action(LoadHelpContents)));
			}
			protected override void ReleaseAndroidReferences() {
			base.ReleaseAndroidReferences();

			toolbar?.Dispose();
			toolbar = null;
			// Loading is stopped before the WebView is disposed.
			webView?.StopLoading();
			webView?.Dispose();
			webView = null;
			webViewClient?.Dispose();
			webViewClient = null;
			}
			private void SetUpToolbar(Toolbar toolbarView)
			{
				if (RequireActivity() is AppCompatActivity activityCompat)
				{
					toolbarView.SetTitle(Resource.String.WebBasedHelpFragment_Title);
					toolbarView.SetNavigationIcon(Resource.Drawable.ic_close);
					// This acts on whichever action bar was set before, because this toolbar is
					// installed on the next line.
					activityCompat.SupportActionBar?.SetDisplayHomeAsUpEnabled(true);
					activityCompat.SetSupportActionBar(toolbarView);
				}
			}

			private void LoadHelpContents()
			{
			// The stylesheet link is prepended to the HTML itself, so the page picks up its
			// styles.
			string html = StylesheetLink + ViewModel.HelpContentsHtml;
			webView?.LoadDataWithBaseURL(BaseUrl, html, "text/html", "utf-8", null);
			}

			private void OnUrlTapped(object? sender, string url)
			{
				ViewModel.LinkClickCommand.Execute(url);
			}

			private void OnNavigationClick(object? sender, Toolbar.NavigationClickEventArgs e)
			{
				OnClosed();
			}

			private void OnClosed()
			{
				ViewModel.LogScreenOpened();
				// PopBackStack is queued rather than run at once, unlike the PopBackStackImmediate
				// used by CardPreferenceFragment.
				Activity?.SupportFragmentManager?.PopBackStack();
			}
			}
			}
