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
    /// Fragment that lets the user leave the flow early after confirming.
    /// </summary>
    public class EarlyExitFragment : BaseFragment, IBackPressHandler
    {
        /// <summary>
        /// The key of the early exit screen.
        /// </summary>
        public const string EarlyExitKey = "ava.early_exit";

        /// <summary>
        /// Resolved lazily from the container, so construction does not depend on the container and
        /// every constructor can build it the same way.
        /// </summary>
        private readonly Lazy<ISharedMessenger> _sharedMessenger;
        private readonly WeakEventSource<PolicySwitchedEventArgs> _exitRequestedSource;
        /// <summary>
        /// Set only by the constructor that receives a dialog service; after the other two
        /// constructors it stays null.
        /// </summary>
        private readonly Lazy<IExtendedDialogService> _dialogService;
        private ActionButtonView _actionButton;

        /// <summary>
        /// Initializes a new instance of the <see cref="EarlyExitFragment"/> class.
        /// </summary>
        public EarlyExitFragment()
        {
            // Each constructor repeats this setup, because Android may recreate the fragment
            // through the parameterless or the handle constructor.
            _sharedMessenger = new Lazy<ISharedMessenger>(() => ContainerBootstrap.Container.Resolve<ISharedMessenger>());
            _exitRequestedSource = new WeakEventSource<PolicySwitchedEventArgs>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EarlyExitFragment"/> class.
        /// </summary>
        /// <param name="dialogService">The dialog service.</param>
        public EarlyExitFragment(Lazy<IExtendedDialogService> dialogService)
        {
            _sharedMessenger = new Lazy<ISharedMessenger>(() => ContainerBootstrap.Container.Resolve<ISharedMessenger>());
            _exitRequestedSource = new WeakEventSource<PolicySwitchedEventArgs>();
            _dialogService = dialogService;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EarlyExitFragment"/> class.
        /// Constructor required for Android to initialize this fragment.
        /// </summary>
        /// <param name="handle">The handle.</param>
        /// <param name="transfer">The handle ownership.</param>
        public EarlyExitFragment(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
            _sharedMessenger = new Lazy<ISharedMessenger>(() => ContainerBootstrap.Container.Resolve<ISharedMessenger>());
            _exitRequestedSource = new WeakEventSource<PolicySwitchedEventArgs>();
        }

        /// <summary>
        /// Raised when the user asks to leave the flow.
        /// </summary>
        public event EventHandler<PolicySwitchedEventArgs> ExitRequested;

        /// <summary>
        /// Raised when the user asks to leave the flow, held by weak references.
        /// </summary>
        public event EventHandler<PolicySwitchedEventArgs> ExitRequestedWeak
        {
            // Subscribers are held weakly, so a handler whose owner has been collected is skipped
            // instead of keeping that owner alive.
            add => _exitRequestedSource.Subscribe(value);
            remove => _exitRequestedSource.Unsubscribe(value);
        }

        /// <inheritdoc />
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_early_exit, container, false);

            // A null view or a missing button leaves the screen without commands; the null check
            // guards both cases.
            _actionButton = view?.FindViewById<ActionButtonView>(Resource.Id.action_button);
            if (_actionButton != null)
            {
                _actionButton.Variant = ReportType.Option3;
                // Primary goes back and secondary asks to exit; only the exit path shows a
                // confirmation first.
                _actionButton.PrimaryCommand = new ActionCommand(OnPrimaryActionTapped, false);
                _actionButton.SecondaryCommand = new ActionCommand(OnExitTapped, false);
            }

            return view;
        }

        /// <inheritdoc />
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // Registered once the view exists and unregistered in ReleaseAndroidReferences, so a
            // message received while the view is alive ends the flow.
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

            _actionButton?.Dispose();
            _actionButton = null;

            // Unregisters from the messenger so it holds no reference to this fragment after its
            // views are released.
            _sharedMessenger.Value.Unregister<WrappedMessage>(this);
        }

        private void OnPrimaryActionTapped() => RaiseExitRequested(PolicyCollection.Back);

        /// <summary>
        /// Async void so it can serve as a command callback; an exception thrown here is not
        /// observed by any caller.
        /// </summary>
        private async void OnExitTapped()
        {
            IDialogService dialogService = _dialogService?.Value ?? ContainerBootstrap.Container.Resolve<IDialogService>();
            // A null Context turns each text into null, which is passed to the dialog as it
            // stands.
            var confirmed = await dialogService.ShowMessage(
                Context?.GetString(Resource.String.early_exit_title),
                Context?.GetString(Resource.String.early_exit_message),
                Context?.GetString(Resource.String.early_exit_confirm),
                Context?.GetString(Resource.String.early_exit_cancel),
                null);

            // A cancelled dialog raises nothing, and the user stays on this screen.
            if (confirmed)
            {
                RaiseExitRequested(PolicyCollection.Exit);
            }
        }

        /// <summary>
        /// Any wrapped message ends the flow as an exit, with no confirmation, whatever the message
        /// holds.
        /// </summary>
        private void OnWrappedMessageReceived(object recipient, WrappedMessage message) => RaiseExitRequested(PolicyCollection.Exit);

        private void RaiseExitRequested(PolicyCollection outcome)
        {
            var args = new PolicySwitchedEventArgs(outcome);
            // Both the strong and the weak event fire with the same args, so subscribers of either
            // kind see the same outcome.
            ExitRequested?.Invoke(this, args);
            _exitRequestedSource.Raise(this, args);
        }
    }
}
