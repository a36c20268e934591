/*
 * Shows an exit prompt with primary and secondary buttons and reports the user's choice through a
 * strong and a weak event. The primary button raises ProviderSearchMode.Primary at once. The
 * secondary button first shows a confirmation through the user feedback service and raises
 * Secondary only if the user confirms. An ObjectNotice from the messenger raises Secondary without
 * asking. Every path goes through OnActionPerformed, and the messenger registration is paired
 * between OnViewCreated and ReleaseAndroidReferences.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Autofac;
using CommunityToolkit.Mvvm.Messaging;
using WeakEvent;

namespace App.Claims
{
    public class ExitPromptFragment : VisibilityAwareFragment, IBackPressHandler
    {
        public const string EarlyExitTag = "ava.early_exit";

        private readonly Lazy<IMessenger> messengerInstance;
        /// <summary>
        /// Subscribers here are held weakly, unlike those of actionPerformedEvent.
        /// </summary>
        private readonly WeakEventSource<ItemEventArgs> weakActionPerformedEvent;
        private readonly Lazy<IUserFeedbackService> userFeedbackService;
        private BottomButtonBar buttonBar;
        private EventHandler<ItemEventArgs> actionPerformedEvent;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExitPromptFragment"/> class.
        /// </summary>
        public ExitPromptFragment()
        {
            this.messengerInstance = new Lazy<IMessenger>(() => ContainerBootstrap.Container.Resolve<IMessenger>());
            this.weakActionPerformedEvent = new WeakEventSource<ItemEventArgs>();
            this.userFeedbackService = new Lazy<IUserFeedbackService>(() => ContainerBootstrap.Container.Resolve<IUserFeedbackService>());
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExitPromptFragment"/> class.
        /// </summary>
        /// <param name="userFeedbackService">The user feedback service.</param>
        public ExitPromptFragment(Lazy<IUserFeedbackService> userFeedbackService)
        {
            this.messengerInstance = new Lazy<IMessenger>(() => ContainerBootstrap.Container.Resolve<IMessenger>());
            this.weakActionPerformedEvent = new WeakEventSource<ItemEventArgs>();
            // The supplied Lazy is stored as given. If it is null, OnSecondaryClicked fails with a
            // NullReferenceException when the button is pressed.
            this.userFeedbackService = userFeedbackService;
        }

        /// <summary>
        /// The Android runtime uses this constructor to wrap an existing Java object. It resolves
        /// the feedback service from the container, as the default constructor does.
        /// </summary>
        public ExitPromptFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            this.messengerInstance = new Lazy<IMessenger>(() => ContainerBootstrap.Container.Resolve<IMessenger>());
            this.weakActionPerformedEvent = new WeakEventSource<ItemEventArgs>();
            this.userFeedbackService = new Lazy<IUserFeedbackService>(() => ContainerBootstrap.Container.Resolve<IUserFeedbackService>());
        }

        /// <summary>
        /// Raised when an action is performed.
        /// </summary>
        public event EventHandler<ItemEventArgs> ActionPerformed
        {
            // Lock-free add: the loop retries until the combined delegate is stored over the same
            // value that was read, so concurrent subscriptions are not lost.
            add
            {
                var handler = this.actionPerformedEvent;
                EventHandler<ItemEventArgs> eventHandler;
                do
                {
                    eventHandler = handler;
                    handler = System.Threading.Interlocked.CompareExchange(ref this.actionPerformedEvent, (EventHandler<ItemEventArgs>)System.Delegate.Combine(eventHandler, value), eventHandler);
                }
                while (handler != eventHandler);
            }

            // Removing a handler that is absent leaves the list unchanged. Removing the last one
            // sets the field to null.
            remove
            {
                var handler = this.actionPerformedEvent;
                EventHandler<ItemEventArgs> eventHandler;
                do
                {
                    eventHandler = handler;
                    handler = System.Threading.Interlocked.CompareExchange(ref this.actionPerformedEvent, (EventHandler<ItemEventArgs>)System.Delegate.Remove(eventHandler, value), eventHandler);
                }
                while (handler != eventHandler);
            }
        }

        /// <summary>
        /// Raised when an action is performed, held by weak reference.
        /// </summary>
        public event EventHandler<ItemEventArgs> WeakActionPerformed
        {
            add => this.weakActionPerformedEvent.Subscribe(value);
            remove => this.weakActionPerformedEvent.Unsubscribe(value);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.AccessVerificationEarlyExitLayout, container, false);

            // If the bar id is missing, no button handlers are attached.
            this.buttonBar = view?.FindViewById<BottomButtonBar>(Resource.Id.bottom_button_bar);

            if (this.buttonBar != null)
            {
                this.buttonBar.Style = Priority2.Normal;
                this.buttonBar.PrimaryClick = new ActionCommand(this.OnPrimaryClicked, false);
                this.buttonBar.SecondaryClick = new ActionCommand(this.OnSecondaryClicked, false);
            }

            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Registering the same recipient twice for ObjectNotice throws in the toolkit
            // messenger, so this depends on the Unregister in ReleaseAndroidReferences.
            this.messengerInstance.Value.Register<ObjectNotice>(this, this.OnObjectNoticeReceived);
        }

        public void BackPressed()
        {
        }

        protected override void ReleaseAndroidReferences()
        {
            base.ReleaseAndroidReferences();

            if (this.buttonBar != null)
            {
                this.buttonBar.Dispose();
            }

            this.buttonBar = null;
            // Unregistering with no registration is a no-op.
            this.messengerInstance.Value.Unregister<ObjectNotice>(this);
        }

        private void OnPrimaryClicked()
        {
            this.OnActionPerformed(ProviderSearchMode.Primary);
        }

        /// <summary>
        /// Because this is async void, an exception from ShowMessage cannot be caught by the caller
        /// and surfaces on the synchronization context.
        /// </summary>
        private async void OnSecondaryClicked()
        {
            // If the fragment is detached, Context is null and all four resource strings are
            // passed as null.
            bool result = await this.userFeedbackService.Value.ShowMessage(
                this.Context?.GetString(2131953522),
                this.Context?.GetString(2131953523),
                this.Context?.GetString(2131953610),
                this.Context?.GetString(2131952858),
                null);

            // A false answer raises nothing. A true answer raises the events even if the fragment
            // has been released during the await.
            if (result)
            {
                this.OnActionPerformed(ProviderSearchMode.Secondary);
            }
        }

        /// <summary>
        /// Unlike the secondary button, this path raises Secondary without asking the user.
        /// </summary>
        private void OnObjectNoticeReceived(object recipient, ObjectNotice message)
        {
            this.OnActionPerformed(ProviderSearchMode.Secondary);
        }

        /// <summary>
        /// Raises the action performed events.
        /// </summary>
        /// <param name="mode">The mode of the performed action.</param>
        private void OnActionPerformed(ProviderSearchMode mode)
        {
            // Both click paths and the messenger path build their arguments here. Strong
            // subscribers run first, and an exception in one of them stops the weak subscribers
            // from being raised.
            var e = new ItemEventArgs(mode);

            this.actionPerformedEvent?.Invoke(this, e);
            this.weakActionPerformedEvent.Raise(this, e);
        }
    }
}
