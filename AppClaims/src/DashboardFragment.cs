/*
 * Shows a layout with a bottom button bar and turns two inputs into the same pair of events. A
 * primary-button click raises them with ProviderSearchMode.Default and then logs an analytics
 * event. An ObjectNotice from the messenger raises them with ProviderSearchMode.Secondary. The
 * messenger registration is made when the view is created and removed in ReleaseAndroidReferences.
 * Back presses do nothing.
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
    public class DashboardFragment : VisibilityAwareFragment, IBackPressHandler
    {
        private readonly Lazy<IMessenger> messengerInstance;
        private readonly Lazy<IAnalyticsService> analyticsService;
        /// <summary>
        /// Holds subscribers weakly, so a listener can be collected without unsubscribing. The
        /// actionPerformedEvent field instead keeps its handlers alive.
        /// </summary>
        private readonly WeakEventSource<ItemEventArgs> weakActionPerformedEvent;
        private BottomButtonBar buttonBar;
        private EventHandler<ItemEventArgs> actionPerformedEvent;

        /// <summary>
        /// Initializes a new instance of the <see cref="DashboardFragment"/> class.
        /// </summary>
        public DashboardFragment()
        {
            // Container lookups are deferred until first use, so constructing the fragment does
            // not touch the container.
            this.messengerInstance = new Lazy<IMessenger>(() => ContainerBootstrap.Container.Resolve<IMessenger>());
            this.analyticsService = new Lazy<IAnalyticsService>(() => ContainerBootstrap.Container.Resolve<IAnalyticsService>());
            this.weakActionPerformedEvent = new WeakEventSource<ItemEventArgs>();
        }

        /// <summary>
        /// The Android runtime uses this constructor to wrap an existing Java object. It must set
        /// the same fields as the default constructor, or they stay null.
        /// </summary>
        public DashboardFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            this.messengerInstance = new Lazy<IMessenger>(() => ContainerBootstrap.Container.Resolve<IMessenger>());
            this.analyticsService = new Lazy<IAnalyticsService>(() => ContainerBootstrap.Container.Resolve<IAnalyticsService>());
            this.weakActionPerformedEvent = new WeakEventSource<ItemEventArgs>();
        }

        /// <summary>
        /// Raised when an action is performed.
        /// </summary>
        public event EventHandler<ItemEventArgs> ActionPerformed
        {
            // Lock-free add: the compare-exchange only stores the combined delegate if the field
            // still holds the value that was read. Otherwise it loops with the newer value, so
            // concurrent adds are not lost.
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

            // Removing a handler that is not subscribed leaves the list unchanged. Removing the
            // last handler leaves the field null.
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

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            this.ScreenName = StringTable2.Text019;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Passing false for attachToRoot uses the container only for layout parameters,
            // because the fragment manager attaches the returned view.
            var view = inflater.Inflate(Resource.Layout.AccessVerificationSuccessLayout, container, false);

            // If the view or the bar id is missing, the bar stays null and the primary button gets
            // no handler.
            this.buttonBar = view?.FindViewById<BottomButtonBar>(Resource.Id.bottom_button_bar);

            if (this.buttonBar != null)
            {
                this.buttonBar.PrimaryClick = new ActionCommand(this.OnPrimaryClicked, false);
            }

            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // The toolkit messenger throws if the same recipient registers twice for one message
            // type. This relies on the Unregister in ReleaseAndroidReferences running before the
            // view is created again.
            this.messengerInstance.Value.Register<ObjectNotice>(this, this.OnObjectNoticeReceived);
        }

        public void BackPressed()
        {
        }

        /// <summary>
        /// Unregistering a recipient that has no registration is a no-op in the toolkit messenger.
        /// However, reading Value still resolves the messenger from the container.
        /// </summary>
        protected override void ReleaseAndroidReferences()
        {
            base.ReleaseAndroidReferences();

            if (this.buttonBar != null)
            {
                this.buttonBar.Dispose();
            }

            this.buttonBar = null;
            this.messengerInstance.Value.Unregister<ObjectNotice>(this);
        }

        private void OnPrimaryClicked()
        {
            // Strong subscribers run before weak ones. If a strong handler throws, neither the
            // weak subscribers nor the analytics call run.
            var e = new ItemEventArgs(ProviderSearchMode.Default);

            // The null-conditional call reads the field once, so a concurrent removal of the last
            // handler cannot cause a null dereference.
            this.actionPerformedEvent?.Invoke(this, e);
            this.weakActionPerformedEvent.Raise(this, e);

            this.analyticsService.Value.LogEvent(StringTable.Text059, null, false, false, null);
        }

        private void OnObjectNoticeReceived(object recipient, ObjectNotice message)
        {
            // The message contents are not used; every notice maps to Secondary.
            var e = new ItemEventArgs(ProviderSearchMode.Secondary);

            this.actionPerformedEvent?.Invoke(this, e);
            this.weakActionPerformedEvent.Raise(this, e);
        }
    }
}
