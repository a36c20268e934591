/*
 * Shows a screen with a title, a message containing a tappable span, and one of two bottom button
 * bars, with each tap forwarded to a command on the view model. OnCreateView inflates the layout
 * and caches its views, and OnViewCreated then configures the toolbar and both button bars and
 * subscribes to messenger notices. The bindings pick which button bar is visible and rebuild the
 * message whenever the view model changes. The toolbar handler is attached on resume and detached
 * on pause, while ReleaseAndroidReferences disposes the cached views and drops the messenger
 * subscription.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Autofac;
using CommunityToolkit.Mvvm.Messaging;

namespace App.Claims
{
    public class PolicyFragment : BaseFragment<UnderAgePolicyViewModel>, IBackPressHandler
    {
        /// <summary>
        /// The messenger is resolved from the container on first use, so registering and
        /// unregistering work against the same instance.
        /// </summary>
        private readonly Lazy<IMessenger> _messenger = new(() => ContainerBootstrap.Container.Resolve<IMessenger>());
        private TextView _title;
        private TextView _message;
        private AndroidX.AppCompat.Widget.Toolbar _toolbar;
        private BottomButtonBar _singleAction;
        private BottomButtonBar _multipleActions;

        public PolicyFragment()
            : base()
        {
        }

        public PolicyFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        public void BackPressed()
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            ScreenName = StringTable2.Text087;
            // The layout is inflated without attaching it to the container, so the view is
            // returned for the fragment host to attach.
            View view = inflater.Inflate(Resource.Layout.single_sign_on_view_layout, container, false);
            // A null view leaves every cached field null because of the null-conditional lookups.
            _title = view?.FindViewById<TextView>(Resource.Id.SignOnTitle);
            _message = view?.FindViewById<TextView>(Resource.Id.SignOnMessage);
            _singleAction = view?.FindViewById<BottomButtonBar>(Resource.Id.single_action_buttons);
            _multipleActions = view?.FindViewById<BottomButtonBar>(Resource.Id.MultipleActionButtons);
            _toolbar = view?.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);

            return view;
        }

        public override void OnViewCreated(View view, Bundle? savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            SetupToolBar();

            SetupViews();

            // Any ObjectNotice closes the screen with false, while the toolbar close passes true,
            // so the view model can tell the two closes apart.
            _messenger.Value.Register<ObjectNotice>(this, (_, _) => ViewModel.CloseCommand.Execute(false));
        }

        public override void OnResume()
        {
            base.OnResume();

            // The handler is added here and removed in OnPause, so repeated resumes never stack
            // duplicate Close handlers.
            _toolbar.NavigationClick += Close;
        }

        public override void OnPause()
        {
            _toolbar.NavigationClick -= Close;

            base.OnPause();
        }

        protected override void AttachBindings()
        {
            base.AttachBindings();

            // UpdateButtons runs again each time HaveMultiplePolicies changes, and the binding's
            // initial and fallback values are false.
            this.RegisterBinding<bool, bool>(BindingFactory.Create<bool>(this, () => ViewModel.HaveMultiplePolicies, ListStyle.First, false, false).WhenSourceChanged(() => UpdateButtons(ViewModel.HaveMultiplePolicies)));
            // Each change to Message rebuilds the message text and its tappable span through
            // SetupTermsAndConditions.
            this.RegisterBinding<string, string>(BindingFactory.Create<string>(this, () => ViewModel.Message, ListStyle.First, null, null).WhenSourceChanged(SetupTermsAndConditions));
        }

        protected override void ReleaseAndroidReferences()
        {
            base.ReleaseAndroidReferences();

            _singleAction?.Dispose();
            _singleAction = null;
            _multipleActions?.Dispose();
            _multipleActions = null;
            _title?.Dispose();
            _title = null;
            // Tappable spans are cleared while the TextView is still alive, before it is disposed.
            if (_message != null)
            {
                SpannableTextExtensions.RemoveClickableSpans(_message);
            }
            _message?.Dispose();
            _message = null;
            _toolbar?.Dispose();
            _toolbar = null;

            // This drops the subscription made in OnViewCreated, keyed on this fragment.
            _messenger.Value.Unregister<ObjectNotice>(this);
        }

        private void SetupToolBar()
        {
            // The toolbar is only styled and set as the action bar when the host is an
            // AppCompatActivity.
            if (Activity is AndroidX.AppCompat.App.AppCompatActivity compatActivity)
            {
                _toolbar?.SetNavigationIcon(Resource.Drawable.ic_cancel);
                _toolbar?.SetTitle(Resource.String.une_single_sign_on_title);

                compatActivity.SetSupportActionBar(_toolbar);
            }
        }

        private void SetupViews()
        {
            _title.Text = ViewModel.Title;

            // Both bars are filled here, and later updates only switch their visibility. The
            // single bar offers contact only, while the multiple bar offers view policies first
            // and contact second.
            _singleAction.Style = Priority2.Lowest;
            _singleAction.PrimaryText = GetString(Resource.String.une_contact_us);
            _singleAction.PrimaryClick = new ActionCommand(OpenContact, false);

            _multipleActions.Style = Priority2.Normal;
            _multipleActions.PrimaryText = GetString(Resource.String.une_single_sign_on_view_policies);
            _multipleActions.SecondaryText = GetString(Resource.String.une_contact_us);
            _multipleActions.PrimaryClick = new ActionCommand(OpenPolicies, false);
            _multipleActions.SecondaryClick = new ActionCommand(OpenContact, false);
        }

        private void Close(object sender, AndroidX.AppCompat.Widget.Toolbar.NavigationClickEventArgs e)
        {
            ViewModel.CloseCommand.Execute(true);
        }

        private void OpenTermsAndConditions()
        {
            ViewModel.TermsAndConditionsCommand.Execute(null);
        }

        private void OpenContact()
        {
            ViewModel.ContactCommand.Execute(null);
        }

        private void OpenPolicies()
        {
            ViewModel.ViewPoliciesCommand.Execute(null);
        }

        private void UpdateButtons(bool haveMultiplePolicies)
        {
            // The visibility change is queued on the main thread and not awaited, so this method
            // returns before the bars actually change.
            Microsoft.Maui.ApplicationModel.MainThread.InvokeOnMainThreadAsync(() =>
            {
                // For example, a value of true hides the contact-only bar and shows the two-button
                // bar.
                if (haveMultiplePolicies)
                {
                    _singleAction.Visibility = ViewStates.Gone;
                    _multipleActions.Visibility = ViewStates.Visible;
                }
                else
                {
                    _singleAction.Visibility = ViewStates.Visible;
                    _multipleActions.Visibility = ViewStates.Gone;
                }
            });
        }

        private void SetupTermsAndConditions()
        {
            if (_message != null)
            {
                // Old spans are removed before the text is replaced, so repeated message changes
                // never keep stale click handlers.
                SpannableTextExtensions.RemoveClickableSpans(_message);
                _message.Text = ViewModel.Message;
                // The ClickableText portion of the message is coloured with the hyperlink colour
                // and opens the terms and conditions when tapped.
                SpannableTextExtensions.ApplyColorResourceToText(_message, ViewModel.ClickableText, Resource.Color.hyperlink, OpenTermsAndConditions, string.Empty);
            }
        }
    }
}
