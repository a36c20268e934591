/*
 * Base class for fragments that show a page in a ProviderWebView. Each subclass supplies the
 * navigation filter, and the view model's PageUrl is bound to the web view's Url. Finished loads
 * are logged as page views, and failures are reported along with a callback that reloads the view.
 * Page event handlers are attached only between resume and pause, and the web view is disposed
 * with the other Android references.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Bravavel.Mobile.MyBravavel.Droid;

namespace App.Claims
{
    public abstract partial class WebPageFragment<TViewModel> : BaseFragment<TViewModel>
        where TViewModel : WebPageViewModel
    {
        private ProviderWebView webView;

        protected abstract bool HandlePageNavigation(NavigationRequest navigationRequest);

        protected WebPageFragment()
        {
        }

        protected WebPageFragment(nint p0, JniHandleOwnership p1)
            : base(p0, p1)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.my_learning_web_page_layout, container, false);

            this.webView = view?.FindViewById<ProviderWebView>(Resource.Id.web_page_layout_webview);
            // The filter is set on every view creation; each subclass returns true when its view
            // model has taken the navigation.
            this.webView.NavigationFilter = this.HandlePageNavigation;

            return view;
        }

        public override void OnPause()
        {
            if (this.webView != null)
            {
                this.webView.PageFailed -= this.OnPageFailed;
                this.webView.PageFinished -= this.OnPageFinished;
            }

            base.OnPause();
        }

        public override void OnResume()
        {
            base.OnResume();

            // If inflation produced no web view, no handlers are attached; OnPause checks for null
            // the same way before detaching.
            if (this.webView == null)
            {
                return;
            }

            this.webView.PageFailed += this.OnPageFailed;
            this.webView.PageFinished += this.OnPageFinished;
        }

        protected override void AttachBindings()
        {
            base.AttachBindings();

            // Pairs the view model's PageUrl with the web view's Url. The lambda reads the webView
            // field, so it depends on OnCreateView having set it.
            this.RegisterBinding(BindingExtensions.BindPropertyPair(
                this,
                () => this.ViewModel.PageUrl,
                () => this.webView.Url,
                ListStyle.Third,
                null,
                null));
        }

        protected override void ReleaseAndroidReferences()
        {
            var webView = this.webView;

            if (webView != null)
            {
                webView.Dispose();
            }

            this.webView = null;

            base.ReleaseAndroidReferences();
        }

        private void OnPageFinished(object sender, string e)
        {
            this.ViewModel.LogPageViewed();
        }

        private void OnPageFailed(object sender, string e)
        {
            // The reload uses a null-conditional because the web view may already have been
            // released when the callback runs.
            this.ViewModel.ReportLoadFailure(e, () => this.webView?.Reload());
        }
    }
}
