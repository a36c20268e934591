/*
 * Shows a web page in the web view that WebPageFragment sets up. The starting URL comes from saved
 * state or, on first creation, from a parameter taken out of the hosting activity's intent.
 * Navigations to a different host go to the view model's external-link command instead of the web
 * view.
 */
using System;
using Android.OS;
using Android.Runtime;
using Autofac;

namespace App.Claims
{
    public class BrowsePageFragment : WebPageFragment<ExternalLinkViewModel>
    {
        private const string ResultUrlKey = "healthshare.result.url";
        /// <summary>
        /// Resolved from the container on first use, not when the fragment is constructed.
        /// </summary>
        private readonly Lazy<IParameterStore> parameterStore = new Lazy<IParameterStore>(() => ContainerBootstrap.Container.Resolve<IParameterStore>());

        public BrowsePageFragment()
        {
        }

        public BrowsePageFragment(nint p0, JniHandleOwnership p1)
            : base(p0, p1)
        {
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            Uri pageUrl = null;

            // Saved state takes precedence over the intent, and a string that does not parse as an
            // absolute URI leaves pageUrl null.
            if (savedInstanceState != null)
            {
                Uri.TryCreate(savedInstanceState.GetString(StringTable3.Get(15203)), UriKind.Absolute, out pageUrl);
            }
            else if (this.Activity.Intent != null)
            {
                var url = this.parameterStore.Value.GetAndRemoveParameter(this.Activity.Intent);

                // Only a Uri result is used; null or any other type leaves pageUrl null, so
                // SetPageUrl changes nothing.
                if (url is Uri safeUrl)
                {
                    pageUrl = safeUrl;
                }
            }

            this.SetPageUrl(pageUrl);
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            outState.PutString(StringTable3.Get(15220), this.ViewModel.PageUrl?.AbsoluteUri);

            base.OnSaveInstanceState(outState);
        }

        protected override bool HandlePageNavigation(NavigationRequest navigationRequest)
        {
            // Same-host links return false. A link from one host to another is passed to the
            // command, and the method returns what the callback reported.
            if (navigationRequest.TargetUri.Host != navigationRequest.SourceUri.Host)
            {
                bool isHandled = false;

                this.ViewModel.OpenExternalWebUrlCommand.Execute(new LinkNavigationArgs
                {
                    Url = navigationRequest.TargetUri.AbsoluteUri,
                    IsLinkTapped = navigationRequest.IsMainFrame,
                    Callback = (handled) => isHandled = handled,
                });

                // This is true only if the command called the callback with true before Execute
                // returned; a later or missing callback leaves it false.
                return isHandled;
            }

            return false;
        }

        private void SetPageUrl(Uri pageUrl)
        {
            // A null URL is ignored, so it never overwrites a PageUrl the view model already
            // holds.
            if (pageUrl == null)
            {
                return;
            }

            this.ViewModel.PageUrl = pageUrl;
        }
    }
}
