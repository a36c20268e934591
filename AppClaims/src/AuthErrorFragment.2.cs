/*
 * Shows the authentication error screen and lets the user retry, contact support, close or sign
 * out. OnViewCreated settles the error reason first: it keeps a reason already on the view model,
 * else reads it from saved state, else from the launching intent. Both the toolbar setup and the
 * button layout then branch on that reason. OnSaveInstanceState stores the reason so a recreated
 * fragment restores it. A WrappedMessage from the shared messenger triggers sign-out; this
 * fragment registers for it in OnViewCreated and unregisters in ReleaseAndroidReferences.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Autofac;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace App.Claims;

public class AuthErrorFragment : ViewModelFragment2<OnboardingErrorViewModel>, IBackPressHandler
{
    /// <summary>
    /// Bundle key for the reason, stored as an int by OnSaveInstanceState and cast back by
    /// GetReason.
    /// </summary>
    private const string ErrorReasonStateKey = "mybupa.auth.error.reason";
    /// <summary>
    /// Lazy, so the container is queried only when Value is first read, not when the fragment is
    /// constructed.
    /// </summary>
    private readonly Lazy<IParameterExtractor> _parameterReceiver;
    private readonly Lazy<ISharedMessenger> _sharedMessenger;
    
    private TextView _txtTitle;
    private TextView _txtMessage;
    private Toolbar _toolbar;
    private ActionButtonView _accordion;

    public AuthErrorFragment() : base()
    {
        _parameterReceiver = new Lazy<IParameterExtractor>(() => ResolutionExtensions.Resolve<IParameterExtractor>(ContainerSetup.Container));
        _sharedMessenger = new Lazy<ISharedMessenger>(() => ResolutionExtensions.Resolve<ISharedMessenger>(ContainerSetup.Container));
    }

    public AuthErrorFragment(IntPtr ptr, Android.Runtime.JniHandleOwnership jh) : base(ptr, jh)
    {
        _parameterReceiver = new Lazy<IParameterExtractor>(() => ResolutionExtensions.Resolve<IParameterExtractor>(ContainerSetup.Container));
        _sharedMessenger = new Lazy<ISharedMessenger>(() => ResolutionExtensions.Resolve<ISharedMessenger>(ContainerSetup.Container));
    }

    public void BackPressed()
    {
    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
        // attachToRoot is false because the fragment framework adds the returned view to the
        // container itself.
        var root = inflater.Inflate(Resource.Layout.fragment_authentication_error, container, false);
        _txtTitle = root?.FindViewById<TextView>(Resource.Id.txtTitle);
        _txtMessage = root?.FindViewById<TextView>(Resource.Id.txtMessage);
        _accordion = root?.FindViewById<ActionButtonView>(Resource.Id.accordionItems);
        _toolbar = root?.FindViewById<Toolbar>(Resource.Id.toolbar);

        return root;
    }


    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        // The ??= consults GetReason only when the view model has no reason yet. The reason must
        // be set before EvaluateToolbar and BindView, because both read it.
        ViewModel!.Reason ??= GetReason(savedInstanceState, Activity.Intent);

        EvaluateToolbar();
        BindView();

        // Any WrappedMessage signs the user out, whatever its content.
        _sharedMessenger.Value.Register<WrappedMessage>(this, (r, m) => ViewModel?.SignOutCommand.Execute(null));
    }

    public override void OnSaveInstanceState(Bundle outState)
    {
        // Captured before calling base; falls back to InvalidClaims when there is no view model or
        // no reason.
        var value = ViewModel?.Reason ?? OnboardingErrorViewModel.ErrorReason.InvalidClaims;
        base.OnSaveInstanceState(outState);
        outState.PutInt(ErrorReasonStateKey, (int)value);
    }

    public override void OnResume()
    {
        base.OnResume();

        // Subscribed here and removed in OnPause, so at most one handler is attached and none
        // while paused.
        _toolbar.NavigationClick += NavigationClick;
    }

    public override void OnPause()
    {
        _toolbar.NavigationClick -= NavigationClick;
        base.OnPause();
    }

    protected override void ReleaseAndroidReferences()
    {
        base.ReleaseAndroidReferences();

        _accordion?.Dispose();
        _accordion = null;
        _txtTitle?.Dispose();
        _txtTitle = null;
        _txtMessage?.Dispose();
        _txtMessage = null;
        _toolbar?.Dispose();
        _toolbar = null;

        // Pairs with the Register call in OnViewCreated.
        _sharedMessenger.Value.Unregister<WrappedMessage>(this);
    }

    private void NavigationClick(object sender, Toolbar.NavigationClickEventArgs e)
    {
        // HandleClose is the callback; it signs out only when the view model passes true.
        ViewModel!.CloseCommand.Execute(new Action<bool>(HandleClose));
    }

    private OnboardingErrorViewModel.ErrorReason GetReason(Bundle? savedInstanceState, Android.Content.Intent? intent)
    {
        // Saved state wins over the intent. If the key is missing, GetInt returns 0, which is cast
        // to whichever member has value 0.
        if (savedInstanceState != null)
        {
           return (OnboardingErrorViewModel.ErrorReason)savedInstanceState.GetInt(ErrorReasonStateKey);
        }
        else
        {
            // The parameter is removed from the intent as it is read. PageName is set only on this
            // path, not when the reason is restored from a bundle.
            var parameter = _parameterReceiver.Value.GetAndRemoveParameter(intent);

            if (parameter is OnboardingErrorViewModel.ErrorReason reason)
            {
                PageName = reason == OnboardingErrorViewModel.ErrorReason.NoActivePolicies
                    ? StringTable.Text087
                    : StringTable.Text016;
                return reason;
            }
        
            // Used when the parameter is null or not an ErrorReason.
            return OnboardingErrorViewModel.ErrorReason.GetMembershipsApi;
        }
    }

    private void EvaluateToolbar()
    {
        if (Activity is not AppCompatActivity activity)
        {
            // Without an AppCompat host there is no support action bar, so the toolbar is left
            // untouched.
            return;
        }

        // TechnicalError gets a close icon aligned to the end. Every other reason gets a back icon
        // and the no-policies or technical title.
        if (ViewModel?.Reason == OnboardingErrorViewModel.ErrorReason.TechnicalError)
        {
            _toolbar?.SetNavigationIcon(Resource.Drawable.icon_close);
            _toolbar?.SetForegroundGravity(GravityFlags.End);
            _toolbar?.SetTitle(Resource.String.authentication_error_title_technical_error);
        }
        else
        {
            _toolbar?.SetNavigationIcon(Resource.Drawable.icon_back);
            _toolbar?.SetTitle(ViewModel?.Reason == OnboardingErrorViewModel.ErrorReason.NoActivePolicies
                ? Resource.String.authentication_error_title_no_policies
                : Resource.String.authentication_error_title_technical_error);
        }
        
        activity.SetSupportActionBar(_toolbar); 
    }

    private void BindView()
    {
        _txtTitle.Text = ViewModel.Title;
        _txtMessage.Text = ViewModel.Message;

        // Example: NoActivePolicies with CanRetry true gives Option3 with retry and contact
        // buttons. TechnicalError always gives Option1 with contact only.
        if (ViewModel.Reason != OnboardingErrorViewModel.ErrorReason.TechnicalError && ViewModel.CanRetry)
        {
            _accordion.ReportType = ReportType.Option3;
            _accordion.CallToActionButton1Text = GetString(Resource.String.authentication_error_technical_default_popup_last_try_title);
            _accordion.CallToActionButton2Text = GetString(Resource.String.authentication_error_technical_default_popup_button_contact_us);
            // Retry passes HandleClose too, so a failed last try can lead to sign-out.
            _accordion.Action1 = new ActionCommand(() => ViewModel.RetryCommand.Execute(new Action<bool>(HandleClose)), false);
            _accordion.Action2 = new ActionCommand(() => ViewModel.ContactCommand.Execute(null), false);
        }
        else
        {
            _accordion.ReportType = ReportType.Option1;
            _accordion.CallToActionButton1Text = GetString(Resource.String.authentication_error_technical_default_popup_button_contact_us);
            _accordion.Action1 = new ActionCommand(() => ViewModel.ContactCommand.Execute(null), false);
        }
    }

    private void HandleClose(bool goToLogin)
    {
        if (goToLogin)
        {
            ViewModel?.SignOutCommand.Execute(null);
        }
    }
}
