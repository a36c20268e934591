/*
 * Shows an authentication error screen whose title, message, toolbar and buttons all depend on the
 * ErrorViewModel's Reason. OnCreateView inflates the layout and caches its widgets. OnViewCreated
 * then subscribes to ObjectNotice messages, resolves the reason if the view model has none, and
 * configures the toolbar and labels. OnSaveInstanceState stores the reason as an int so that a
 * recreated fragment can restore it. Close and retry run view-model commands with a callback that
 * signs out when asked to, and ReleaseAndroidReferences disposes the cached widgets and ends the
 * message subscription.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Autofac;
using CommunityToolkit.Mvvm.Messaging;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace App.Claims;

public class AuthErrorFragment : BaseFragment<ErrorViewModel>, IBackPressHandler
{
    /// <summary>
    /// Bundle key under which OnSaveInstanceState writes the reason as an int and
    /// SanitiseErrorReason reads it back.
    /// </summary>
    private const string ErrorReasonKey = "mybupa.auth.error.reason";

    /// <summary>
    /// Resolved from the container on first access, not when the fragment is constructed.
    /// </summary>
    private readonly Lazy<IParameterStore> _parameterStoreLazy = new(() => ContainerBootstrap.Container.Resolve<IParameterStore>());

    private readonly Lazy<IMessenger> _messengerLazy = new(() => ContainerBootstrap.Container.Resolve<IMessenger>());

    private TextView? _messageLabel;
    private TextView? _titleLabel;
    private Toolbar? _toolbar;
    private BottomButtonBar? _messageWithButtonsLayout;

    public AuthErrorFragment()
    {
    }

    public AuthErrorFragment(nint javaReference, JniHandleOwnership transfer)
        : base(javaReference, transfer)
    {
    }

    public override View? OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
    {
        var view = inflater.Inflate(Resource.Layout.AuthErrorLayout, container, false);

        _titleLabel = view?.FindViewById<TextView>(Resource.Id.error_header_textview);
        _messageLabel = view?.FindViewById<TextView>(Resource.Id.error_message_textview);
        _messageWithButtonsLayout = view?.FindViewById<BottomButtonBar>(Resource.Id.bottom_button_bar);
        _toolbar = view?.FindViewById<Toolbar>(Resource.Id.app_toolbar);

        return view;
    }

    public override void OnViewCreated(View view, Bundle? savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        // While registered, any ObjectNotice runs the sign-out command through
        // SignOutMessageHandler, whatever the message contains.
        _messengerLazy.Value.Register<ObjectNotice>(this, this.SignOutMessageHandler);

        // The reason is resolved only when the view model holds none, so an existing value
        // survives view recreation and the parameter store is not read again.
        if (ViewModel.Reason is null)
        {
            ViewModel.Reason = this.SanitiseErrorReason(savedInstanceState, Activity?.Intent);
        }

        // Must run after Reason is settled, because both the toolbar and the label setup branch on
        // it.
        this.SetToolbar();
        this.SetLabels();
    }

    public override void OnSaveInstanceState(Bundle outState)
    {
        // A null reason is saved as TechnicalError, so the restored fragment always reads back a
        // defined value.
        var reason = ViewModel.Reason ?? ErrorViewModel.ErrorReason.TechnicalError;
        outState.PutInt(ErrorReasonKey, (int)reason);

        base.OnSaveInstanceState(outState);
    }

    public override void OnResume()
    {
        base.OnResume();

        // Subscribed on resume and removed on pause, so the handler is attached at most once while
        // the fragment is visible; this relies on OnCreateView having found the toolbar.
        _toolbar!.NavigationClick += this.OnNavigationClick;
    }

    public override void OnPause()
    {
        _toolbar!.NavigationClick -= this.OnNavigationClick;

        base.OnPause();
    }

    protected override void ReleaseAndroidReferences()
    {
        base.ReleaseAndroidReferences();

        _messageWithButtonsLayout?.Dispose();
        _messageWithButtonsLayout = null;
        _messageLabel?.Dispose();
        _messageLabel = null;
        _titleLabel?.Dispose();
        _titleLabel = null;
        _toolbar?.Dispose();
        _toolbar = null;

        _messengerLazy.Value.Unregister<ObjectNotice>(this);
    }

    /// <inheritdoc />
    public void BackPressed()
    {
    }

    /// <summary>
    /// The close command receives a callback, and when it passes true, SignOutIfRequested runs the
    /// sign-out command.
    /// </summary>
    private void OnNavigationClick(object? sender, Toolbar.NavigationClickEventArgs e) => ViewModel.CloseCommand.Execute(new Action<bool>(this.SignOutIfRequested));

    private ErrorViewModel.ErrorReason SanitiseErrorReason(Bundle? saveInstanceState, Android.Content.Intent? intent)
    {
        // Restored state takes priority over the parameter store, and the saved int is cast
        // straight back to the enum.
        if (saveInstanceState is not null)
        {
            return (ErrorViewModel.ErrorReason)saveInstanceState.GetInt(ErrorReasonKey);
        }

        // When the stored parameter is not an ErrorReason, the result falls back to
        // GetMembershipsApi and ScreenName is left unchanged.
        if (_parameterStoreLazy.Value.GetAndRemoveParameter(intent!) is not ErrorViewModel.ErrorReason errorReason)
        {
            return ErrorViewModel.ErrorReason.GetMembershipsApi;
        }

        // The screen name is set only for a reason taken from the store: one text for
        // NoActivePolicies and another for every other reason.
        ScreenName = errorReason == ErrorViewModel.ErrorReason.NoActivePolicies
            ? StringTable2.Text086
            : StringTable2.Text016;

        return errorReason;
    }

    private void SetToolbar()
    {
        if (Activity is not AppCompatActivity appCompatActivity)
        {
            return;
        }

        // TechnicalError gets the exit icon with end gravity. Every other reason gets the close
        // icon, and its title depends on whether the reason is NoActivePolicies.
        if (ViewModel.Reason == ErrorViewModel.ErrorReason.TechnicalError)
        {
            _toolbar?.SetNavigationIcon(Resource.Drawable.exit_to_app);
            _toolbar?.SetForegroundGravity(GravityFlags.End);
            _toolbar?.SetTitle(2131951744);
        }
        else
        {
            _toolbar?.SetNavigationIcon(Resource.Drawable.ic_close);
            _toolbar?.SetTitle(ViewModel.Reason == ErrorViewModel.ErrorReason.NoActivePolicies
                ? 2131951735
                : 2131951744);
        }

        // The toolbar becomes the support action bar only after its icon and title are set, and
        // only when the host is an AppCompatActivity.
        appCompatActivity.SetSupportActionBar(_toolbar);
    }

    private void SetLabels()
    {
        _titleLabel!.Text = ViewModel.Title;
        _messageLabel!.Text = ViewModel.Message;

        // TechnicalError offers only contact, in the one-button (lowest) style; a retryable reason
        // offers retry first and contact second; otherwise contact alone at lowest emphasis.
        if (ViewModel.Reason != ErrorViewModel.ErrorReason.TechnicalError && ViewModel.CanRetry)
        {
            _messageWithButtonsLayout!.Style = Priority2.Normal;
            _messageWithButtonsLayout.PrimaryText = base.GetString(2131951727);
            _messageWithButtonsLayout.SecondaryText = base.GetString(2131951722);
            _messageWithButtonsLayout.PrimaryClick = new ActionCommand(this.OnTryAgainClicked, false);
            _messageWithButtonsLayout.SecondaryClick = new ActionCommand(this.OnContactUsClicked, false);
        }
        else
        {
            _messageWithButtonsLayout!.Style = Priority2.Lowest;
            _messageWithButtonsLayout.PrimaryText = base.GetString(2131951722);
            _messageWithButtonsLayout.PrimaryClick = new ActionCommand(this.OnContactUsClicked, false);
        }
    }

    /// <summary>
    /// Retry passes the same sign-out callback as close, so either command can end in sign-out.
    /// </summary>
    private void OnTryAgainClicked() => ViewModel.RetryCommand.Execute(new Action<bool>(this.SignOutIfRequested));

    private void OnContactUsClicked() => ViewModel.ContactCommand.Execute(null);

    private void SignOutMessageHandler(object recipient, ObjectNotice message) => ViewModel.SignOutCommand.Execute(null);

    private void SignOutIfRequested(bool shouldSignOut)
    {
        if (shouldSignOut)
        {
            ViewModel.SignOutCommand.Execute(null);
        }
    }
}
