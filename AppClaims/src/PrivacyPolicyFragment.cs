/*
 * Drives a privacy policy screen that shows a title, a message with a clickable span, and one of
 * two action buttons, depending on whether the view model reports multiple policies. OnCreateView
 * looks up the views, OnViewCreated fills them in and registers for messenger messages, and
 * AttachBindings reacts to view model changes. Closing goes through the view model's CloseCommand,
 * from either the toolbar navigation click or a WrappedMessage. ReleaseAndroidReferences disposes
 * the views and unregisters from the messenger.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Autofac;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Microsoft.Maui.ApplicationModel;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace App.Claims
{
    public class PrivacyPolicyFragment : ViewModelFragment2<PrivacyPolicyViewModel>, IBackPressHandler
    {
        readonly Lazy<ISharedMessenger> sharedMessenger;
        
        TextView membershipNumberLabel;
        TextView membershipNumberView;

        Toolbar toolbar;
        ActionButtonView connectionView;
        ActionButtonView sessionTimeOutView;
               
        public PrivacyPolicyFragment()
        {
            // The messenger is resolved from the container only on the first access to Value, not
            // when the fragment is constructed.
            Lazy<ISharedMessenger> lazySharedMessenger = new Lazy<ISharedMessenger>(() => ContainerBootstrap.Container.Resolve<ISharedMessenger>());
            this.sharedMessenger = lazySharedMessenger;
        }

        public PrivacyPolicyFragment(IntPtr javaReference, JniHandleOwnership transfer): base(javaReference, transfer)
        {
            // This constructor is the one Android uses when it wraps an existing Java object, so
            // it must set up the same lazy messenger as the default constructor.
            Lazy<ISharedMessenger> lazySharedMessenger = new Lazy<ISharedMessenger>(() => ContainerBootstrap.Container.Resolve<ISharedMessenger>());
            this.sharedMessenger = lazySharedMessenger;
        }

        public void BackPressed()
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            ScreenName = StringTable.Text088;

            var view = inflater.Inflate(2131558839, container, attachToRoot: false);

            // The null-conditional lookups leave every field null if inflation returns null, and
            // later methods such as SetViewText and OnResume dereference them without checks.
            membershipNumberLabel = view?.FindViewById<TextView>(2131362522);
            membershipNumberView = view?.FindViewById<TextView>(2131362524);          
            connectionView = view?.FindViewById<ActionButtonView>(2131363778);
            sessionTimeOutView = view?.FindViewById<ActionButtonView>(2131362461);
            toolbar = view?.FindViewById<Toolbar>(2131362017);
           
            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // The toolbar becomes the support action bar only when the host is an
            // AppCompatActivity; otherwise it keeps its default icon and title.
            var activity = Activity as AppCompatActivity;
            if (activity != null)
            {
                toolbar?.SetNavigationIcon(2131231100);
                toolbar?.SetTitle(2131951758);
                activity.SetSupportActionBar(toolbar);
            }
            SetViewText();         
            // Registration is undone in ReleaseAndroidReferences; without that, the messenger
            // would keep calling back into a released fragment.
            this.sharedMessenger.Value.Register<WrappedMessage>(this, this.onBackButtonPressed);
        }

        private void onBackButtonPressed(object sender, WrappedMessage e)
        {
          
            // Passes false, while a toolbar navigation click passes true, so the view model can
            // tell the two close paths apart.
            this.ViewModel.CloseCommand.Execute(false);
        }

        public override void OnResume()
        {
            base.OnResume();
            // Subscribing here and unsubscribing in OnPause keeps exactly one handler attached per
            // resume, even when the fragment pauses and resumes many times.
            toolbar.NavigationClick += OnNavigationClicked;
        }
        public override void OnPause()
        {
            toolbar.NavigationClick -= OnNavigationClicked;
            base.OnPause();
        }

        private void OnNavigationClicked(object sender, Toolbar.NavigationClickEventArgs e)
        {
            ViewModel.CloseCommand.Execute(true);

        }
        protected override void AttachBindings()
        {
            base.AttachBindings();
                   
            // Both bindings are one-way, so changes flow only from the view model into these
            // handlers, never back.
            this.AddBinding<bool, bool>(BindingFactory2.Create<bool>(this, () => ViewModel.HaveMultiplePolicies, BindingMode.OneWay, false, false).WhenValueChanged(OnHaveMultiplePoliciesChanged));          
            this.AddBinding<string, string>(BindingFactory2.Create<string>(this, () => ViewModel.Message, BindingMode.OneWay, null, null).WhenValueChanged(OnMessageChanged));           
        }

		private void SetViewText()
		{
            membershipNumberLabel.Text = ViewModel.Title;

            // The single-action button runs only ContactCommand. The multi-policy button runs
            // ViewPoliciesCommand as its primary action and ContactCommand as its secondary
            // action.
            connectionView.ButtonType = ReportType.Option1;
            connectionView.Title = GetString(2131951730);
            connectionView.PrimaryCommand = new ActionCommand(OnContactClicked, false);

            sessionTimeOutView.ButtonType = ReportType.Option3;
            sessionTimeOutView.Title = GetString(2131951761);
            sessionTimeOutView.Subtitle = GetString(2131951730);
            sessionTimeOutView.PrimaryCommand = new ActionCommand(OnViewPoliciesClicked, false);
            sessionTimeOutView.SecondaryCommand = new ActionCommand(OnSecondaryContactClicked, false);
        }

        private void UpdatePolicyButtons(bool haveMultiplePolicies)
        {
            // The update is posted to the main thread because the binding callback may arrive off
            // the UI thread, and Android views may only be changed there.
            MainThread.InvokeOnMainThreadAsync(() =>
            {
                // Exactly one button is visible at a time. For example, true hides connectionView
                // and shows sessionTimeOutView, and false does the reverse.
                if (haveMultiplePolicies)
                {
                    connectionView.Visibility = ViewStates.Gone;
                    sessionTimeOutView.Visibility = ViewStates.Visible;
                }
                else
                {
                    connectionView.Visibility = ViewStates.Visible;
                    sessionTimeOutView.Visibility = ViewStates.Gone;
                }
            });
        }

        private void OnTermsAndConditionsClicked()
        {
            ViewModel.TermsAndConditionsCommand.Execute(null);
        }

        private void OnHaveMultiplePoliciesChanged()
        {
            UpdatePolicyButtons(ViewModel.HaveMultiplePolicies);
        }

        private void OnMessageChanged()
        {
            // The null check skips the update after ReleaseAndroidReferences has cleared the view.
            if (membershipNumberView != null)
            {
                // Old spans are cleared first so the previous message's clickable range does not
                // linger on the new text.
                TextSpanExtensions.ClearClickableSpans(membershipNumberView);
                membershipNumberView.Text = ViewModel.Message;
                // The ClickableText part of the message is made clickable and runs
                // TermsAndConditionsCommand.
                TextSpanExtensions.SetClickableText(membershipNumberView, ViewModel.ClickableText, 2131099733, OnTermsAndConditionsClicked, "");
            }
        }

        private void OnContactClicked()
        {
            ViewModel.ContactCommand.Execute(null);
        }

        private void OnViewPoliciesClicked()
        {
            ViewModel.ViewPoliciesCommand.Execute(null);
        }

        private void OnSecondaryContactClicked()
        {
            ViewModel.ContactCommand.Execute(null);
        }

        protected override void ReleaseAndroidReferences()
        {            
            base.ReleaseAndroidReferences();

            this.connectionView?.Dispose();
            this.connectionView = null;

            this.sessionTimeOutView?.Dispose();
            this.sessionTimeOutView = null;

            this.membershipNumberLabel?.Dispose();          
            this.membershipNumberLabel = null;
            
            // The spans added in OnMessageChanged are removed before the view is disposed.
            if (this.membershipNumberView != null)
            {
                TextSpanExtensions.ClearClickableSpans(this.membershipNumberView);
            }
            this.membershipNumberView?.Dispose();
            this.membershipNumberView = null;

            this.toolbar?.Dispose();
            this.toolbar = null;
            // Reading Value here resolves the messenger if nothing has touched it yet, then
            // removes the registration made in OnViewCreated.
            this.sharedMessenger.Value.Unregister<WrappedMessage>(this);
        }
    }
}
