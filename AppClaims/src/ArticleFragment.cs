/*
 * Shows the view model's styled HTML in a web view under a toolbar and sends user actions back to
 * the view model. OnCreateView finds both views and loads the content. OnActivityCreated sets up
 * the toolbar only when the host is MainActivity, and its navigation click runs BackCommand.
 * Tapped links reach CallCommand only between OnResume and OnPause.
 */
using System;
using AndroidX.AppCompat.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using AppResource = Resource;

namespace App.Claims
{
    public class ArticleFragment : BaseFragment<PaymentOutageViewModel>, View.IOnClickListener
    {
        private Toolbar toolbar;
        private DynamicSizedWebView textView;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            var view = inflater.Inflate(AppResource.Layout.terms_condition, container, false);
            ScreenName = StringTable2.Text071;
            toolbar = view?.FindViewById<Toolbar>(AppResource.Id.toolbar);
            textView = view?.FindViewById<DynamicSizedWebView>(AppResource.Id.textview);
            // Skipped when the layout has no such web view, and the view is then returned without
            // content.
            if (textView != null)
            {
                textView.HtmlContent = ViewModel.StyledText;
            }

            return view;
        }

        public override void OnActivityCreated(Android.OS.Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            if (Activity is MainActivity activity)
            {
                activity.SetSupportActionBar(toolbar);
                toolbar.SetNavigationIcon(AppResource.Drawable.ic_arrow_black);
                toolbar.SetNavigationOnClickListener(this);
                toolbar.SetNavigationContentDescription(AppResource.String.automate_btn_back_cd);
                toolbar.SetTitle(AppResource.String.details_label_terms_conditions);
            }
        }

        public void OnClick(View v)
        {
            ViewModel.BackCommand.Execute(null);
        }

        public override void OnResume()
        {
            base.OnResume();
            // Subscribing here and unsubscribing in OnPause keeps one handler attached per resume
            // cycle, so each link tap runs CallCommand once.
            textView.UrlTapped += TermTapped;
        }

        public override void OnPause()
        {
            textView.UrlTapped -= TermTapped;
            base.OnPause();
        }

        protected override void ReleaseAndroidReferences()
        {
            toolbar?.Dispose();
            toolbar = null;
            // The fields are set to null after disposal, so later code in this fragment finds null
            // rather than a disposed view.
            textView?.Dispose();
            textView = null;
        }

        private void TermTapped(object sender, string url)
        {
            // The tapped URL string is passed on unchanged as the command parameter.
            ViewModel.CallCommand.Execute(url);
        }
    }
}
