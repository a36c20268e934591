/*
 * Shows a queue status screen whose action button lets the user continue, and reports the user's
 * next step through two events carrying the same outcome: StatusChanged holds handlers strongly,
 * StatusChangedWeak holds them by weak references. OnCreateView wires the button, OnViewCreated
 * subscribes to WrappedMessage on the shared messenger, and ReleaseAndroidReferences undoes both.
 * Tapping continue reports Next and logs an analytics event, while a WrappedMessage reports Exit.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Autofac;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Bravavel.Mobile.MyBravavel.Droid;
using WeakEvent;

namespace App.Claims
{
    /// <summary>
    /// Fragment that shows the queue status and lets the user continue.
    /// </summary>
    public class QueueStatusFragment : BaseFragment, IBackPressHandler
    {
        /// <summary>
        /// Both services are resolved from the container only on first Value access, so
        /// constructing the fragment does not query the container.
        /// </summary>
        private readonly Lazy<ISharedMessenger> _sharedMessenger;
        private readonly Lazy<IAnalyticsTracker> _analyticsTracker;
        private readonly WeakEventSource<PolicySwitchedEventArgs> _statusChangedSource;
        private ActionButtonView _actionButton;

        /// <summary>
        /// Initializes a new instance of the <see cref="QueueStatusFragment"/> class.
        /// </summary>
        public QueueStatusFragment()
        {
            _sharedMessenger = new Lazy<ISharedMessenger>(() => ContainerBootstrap.Container.Resolve<ISharedMessenger>());
            _analyticsTracker = new Lazy<IAnalyticsTracker>(() => ContainerBootstrap.Container.Resolve<IAnalyticsTracker>());
            // Each constructor must set these readonly fields itself, since a fragment built
            // through either path uses them in its lifecycle methods.
            _statusChangedSource = new WeakEventSource<PolicySwitchedEventArgs>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="QueueStatusFragment"/> class.
        /// Constructor required for Android to initialize this fragment.
        /// </summary>
        /// <param name="handle">The handle.</param>
        /// <param name="transfer">The handle ownership.</param>
        public QueueStatusFragment(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
            _sharedMessenger = new Lazy<ISharedMessenger>(() => ContainerBootstrap.Container.Resolve<ISharedMessenger>());
            _analyticsTracker = new Lazy<IAnalyticsTracker>(() => ContainerBootstrap.Container.Resolve<IAnalyticsTracker>());
            // Kept identical to the default constructor so a fragment created from a native handle
            // behaves the same.
            _statusChangedSource = new WeakEventSource<PolicySwitchedEventArgs>();
        }

        /// <summary>
        /// Raised when the user moves on from this screen.
        /// </summary>
        public event EventHandler<PolicySwitchedEventArgs> StatusChanged;

        /// <summary>
        /// Raised when the user moves on from this screen, held by weak references.
        /// </summary>
        public event EventHandler<PolicySwitchedEventArgs> StatusChangedWeak
        {
            // Handlers added here are raised by the WeakEventSource in addition to, and after, any
            // StatusChanged handlers.
            add => _statusChangedSource.Subscribe(value);
            remove => _statusChangedSource.Unsubscribe(value);
        }

        /// <inheritdoc />
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            ScreenName = StringTable.Text019;
        }

        /// <inheritdoc />
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_queue_status, container, false);

            // If the layout has no such button, no command is wired and OnContinueTapped can never
            // run.
            _actionButton = view?.FindViewById<ActionButtonView>(Resource.Id.action_button);
            if (_actionButton != null)
            {
                _actionButton.PrimaryCommand = new ActionCommand(OnContinueTapped, false);
            }

            return view;
        }

        /// <inheritdoc />
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // This registration lasts until ReleaseAndroidReferences unregisters it; any
            // WrappedMessage arriving in between raises Exit.
            _sharedMessenger.Value.Register<WrappedMessage>(this, OnWrappedMessageReceived);
        }

        /// <inheritdoc />
        public void BackPressed()
        {
        }

        /// <inheritdoc />
        protected override void ReleaseAndroidReferences()
        {
            base.ReleaseAndroidReferences();

            // The null-conditional covers a view where no button was found, and clearing the field
            // makes a second release skip disposal.
            _actionButton?.Dispose();
            _actionButton = null;

            _sharedMessenger.Value.Unregister<WrappedMessage>(this);
        }

        private void OnContinueTapped()
        {
            // The same args instance goes to strong then weak handlers, and analytics is logged
            // only after both have run.
            var args = new PolicySwitchedEventArgs(PolicyCollection.Next);
            StatusChanged?.Invoke(this, args);
            _statusChangedSource.Raise(this, args);
            _analyticsTracker.Value.LogEvent(AnalyticsEvents.QueueStatusContinueTapped, null, false, false, null);
        }

        private void OnWrappedMessageReceived(object recipient, WrappedMessage message)
        {
            // Unlike the continue path, this reports Exit and logs no analytics event.
            var args = new PolicySwitchedEventArgs(PolicyCollection.Exit);
            StatusChanged?.Invoke(this, args);
            _statusChangedSource.Raise(this, args);
        }
    }
}
