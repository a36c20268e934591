/*
 * Backs the onboarding error screen. Setting Reason chooses the title, the message and whether
 * retry is offered, and user actions run through lazily created relay commands. Retry re-runs
 * policy linking between two FlaggedMessage sends. Close asks for confirmation and reports the
 * answer through a callback, while sign-out logs out under a lock shared by all instances and then
 * navigates to the entry route. Push-handle registration is queued in the background at
 * construction and again on contact, and most actions also log analytics events that depend on the
 * current Reason.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;

using Bravavel.Mobile.MyBravavel.Core.Resources;
using CommunityToolkit.Mvvm.Input;
using Bravavel.Mobile.GarvaRel.Core.Models.Onboarding;
using Bravavel.Mobile.GarvaRel.Core.Services.Apis.Product;

namespace App.Claims;

internal sealed class OnboardingErrorViewModel : DeactivatableBase
{
    public const string PageName = "onboarding.error";
    /// <summary>
    /// Each service is wrapped in Lazy, so it is resolved only on its first Value access, not when
    /// the view model is built.
    /// </summary>
    private readonly Lazy<INavigationService> _navigationService;
    private readonly Lazy<IExtendedDialogService> _dialogService;
    private readonly Lazy<IAnalyticsTracker> _analyticsTracker;
    private readonly Lazy<IAuthenticationService> _authenticationService;
    private readonly Lazy<PushRegistrationService> _pushRegistrationService;
    private readonly Lazy<ISharedMessenger> _messenger;
    /// <summary>
    /// The command fields stay null until their property is first read.
    /// </summary>
    private RelayCommand<Action<bool>> _retryCommand;
    private RelayCommand<Action<bool>> _closeCommand;
    private RelayCommand _contactCommand;
    private RelayCommand _signOutCommand;
    private ErrorReason? _reason;
    private string _title;
    private string _message;
    private bool _canRetry;

    /// <summary>
    /// The lock is static, so logouts started from any instance of this view model run one at a
    /// time.
    /// </summary>
    private static readonly AsyncLockProvider _lockProvider = new AsyncLockProvider();

    public OnboardingErrorViewModel(Lazy<INavigationService> navigationService, Lazy<IExtendedDialogService> dialogService, Lazy<IAnalyticsTracker> analyticsTracker, Lazy<IAuthenticationService> authenticationService, Lazy<PushRegistrationService> pushRegistrationService, Lazy<ISharedMessenger> messenger)
    {
        _navigationService = navigationService;
        _pushRegistrationService = pushRegistrationService;
        _analyticsTracker = analyticsTracker;
        _dialogService = dialogService;
        _authenticationService = authenticationService;
        _messenger = messenger;
        // The registration task is started without being awaited, so the constructor returns at
        // once and any exception from that task is not observed here.
        StartPnsRegistration();
    }

    public string Title
    {
        get
        {
            return _title;
        }

        private set
        {
            SetProperty(ref _title, value, nameof(Title));
        }
    }

    public string Message
    {
        get
        {
            return _message;
        }

        private set
        {
            SetProperty(ref _message, value, nameof(Message));
        }
    }

    public bool CanRetry
    {
        get
        {
            return _canRetry;
        }

        private set
        {
            SetProperty(ref _canRetry, value, nameof(CanRetry));
        }
    }

    /// <summary>
    /// The first read creates the command and caches it, and later reads return that same instance;
    /// the other three command properties follow this pattern.
    /// </summary>
    public RelayCommand<Action<bool>> RetryCommand
    {
        get
        {
            var retryCommand = _retryCommand;
            if (retryCommand is null)
            {
                retryCommand = new RelayCommand<Action<bool>>(OnRetry);
                _retryCommand = retryCommand;
            }

            return retryCommand;
        }
    }

    public RelayCommand<Action<bool>> CloseCommand
    {
        get
        {
            var closeCommand = _closeCommand;
            if (closeCommand is null)
            {
                closeCommand = new RelayCommand<Action<bool>>(OnClose);
                _closeCommand = closeCommand;
            }

            return closeCommand;
        }
    }

    public RelayCommand ContactCommand
    {
        get
        {
            var contactCommand = _contactCommand;
            if (contactCommand is null)
            {
                contactCommand = new RelayCommand(OnContact);
                _contactCommand = contactCommand;
            }

            return contactCommand;
        }
    }

    public RelayCommand SignOutCommand
    {
        get
        {
            var signOutCommand = _signOutCommand;
            if (signOutCommand is null)
            {
                signOutCommand = new RelayCommand(OnSignOut);
                _signOutCommand = signOutCommand;
            }

            return signOutCommand;
        }
    }

    public ErrorReason? Reason
    {
        get
        {
            return _reason;
        }

        set
        {
            // SetProperty returns false when the value does not change, so assigning the current
            // value does not refresh the content. Until Reason is first set, Title and Message
            // stay null.
            if (SetProperty(ref _reason, value, nameof(Reason)))
            {
                UpdateContent();
            }
        }
    }

    private void StartPnsRegistration()
    {
        Task.Run(RegisterPnsHandleAsync);
    }

    /// <summary>
    /// For example, NoActivePolicies turns retry off and shows the no-active-policies texts.
    /// TechnicalError or null shows the generic texts with retry off, so the generic texts appear
    /// with retry on only for the two API and access reasons.
    /// </summary>
    private void UpdateContent()
    {
        switch (Reason)
        {
            case ErrorReason.GetMembershipsApi:
            case ErrorReason.LoadingAccessVerification:
                CanRetry = true;
                Title = AppResources.BlueKeyGenericErrorTitle;
                Message = AppResources.BlueKeyGenericErrorMessage;
                break;
            case ErrorReason.NoActivePolicies:
                CanRetry = false;
                Title = AppResources.BlueKeyNoActivePoliciesTitle;
                Message = AppResources.BlueKeyNoActivePoliciesMessage;
                break;
            default:
                CanRetry = false;
                Title = AppResources.BlueKeyGenericErrorTitle;
                Message = AppResources.BlueKeyGenericErrorMessage;
                break;
        }
    }

    private async Task RetryAsync(Action<bool> callback)
    {
        // The retry event is logged before the guard, so a tap is tracked even when the retry
        // itself is skipped.
        TrackAction(ErrorAction.ReasonChanged);
        // This guard matches the two reasons for which UpdateContent sets CanRetry to true.
        if (Reason is not ErrorReason.GetMembershipsApi && Reason is not ErrorReason.LoadingAccessVerification)
        {
            return;
        }

        // The caller's callback gets false before the work starts, and a 100 ms wait follows
        // before the flag is raised.
        callback?.Invoke(false);
        await Task.Delay(100);
        try
        {
            // The flag is sent as true before linking and as false in the finally block, so
            // listeners see it cleared even if DoPolicyLinkingAsync throws; the exception then
            // still reaches the async void OnRetry.
            _messenger.Value.Send(new FlaggedMessage(this, true));
            await _authenticationService.Value.DoPolicyLinkingAsync(true);
        }
        finally
        {
            _messenger.Value.Send(new FlaggedMessage(this, false));
        }
    }

    private async Task ConfirmSignOutAsync(Action<bool> callback)
    {
        TrackAction(ErrorAction.SignOut);
        var confirmed = await _dialogService.Value.ShowConfirmDialogAsync(AppResources.SignOutPopupTitle, AppResources.SignOutPopupMessage, AppResources.Yes, AppResources.No);
        // skipErrorName is true here, so this event carries only the button parameter, which is
        // Yes or No.
        TrackEvent(AnalyticsEvents.SignOutConfirmation, confirmed ? AppResources.Yes : AppResources.No, true);
        if (confirmed)
        {
            // The callback is only told true after confirmation; signing out itself is left to
            // whoever handles the callback.
            callback?.Invoke(true);
        }
    }

    private async Task SignOutAsync()
    {
        await _dialogService.Value.ShowWaitAsync();
        try
        {
            using (await _lockProvider.LockAsync())
            {
                await _authenticationService.Value.LogoutAsync();
            }
        }
        finally
        {
            // Because this runs in finally, the wait dialog is dismissed and the app navigates to
            // the entry route even when logout throws.
            await _dialogService.Value.DismissWaitAsync();
            _navigationService.Value.NavigateTo(AppRoutes.BlueKeyEntry, false);
        }
    }

    private void OnContact()
    {
        TrackAction(ErrorAction.Contact);
        // A second event is logged with null parameters, in addition to the one from TrackAction.
        _analyticsTracker.Value.LogEvent(StringTable.Text052, null, true);
        // Registration is queued in the background, and navigation then happens at once, passing
        // the current Reason to the next page.
        Task.Run(RegisterPnsHandleForContactAsync);
        _navigationService.Value.NavigateTo(AppRoutes.BlueKeyRegisterPolicyFor, Reason);
    }

    /// <summary>
    /// Nothing is logged without a Reason. NoActivePolicies goes through TrackEvent with button and
    /// error-name parameters, and every other reason goes through TrackErrorEvent. For example, a
    /// retry with GetMembershipsApi logs the event ErrorRetry with the error name and the reason
    /// text "GetMembershipsApi".
    /// </summary>
    private void TrackAction(ErrorAction action)
    {
        if (Reason is null)
        {
            return;
        }

        var errorName = Reason is ErrorReason.NoActivePolicies ? StringTable.Text087 : StringTable.Text016;
        var label = action switch
        {
            ErrorAction.SignOut => Reason is ErrorReason.NoActivePolicies ? AnalyticsEvents.NoActivePoliciesSignOut : AnalyticsEvents.ErrorSignOut,
            ErrorAction.Contact => Reason is ErrorReason.NoActivePolicies ? AnalyticsEvents.NoActivePoliciesContact : AnalyticsEvents.ErrorContact,
            ErrorAction.ReasonChanged => AnalyticsEvents.ErrorRetry,
            _ => string.Empty,
        };
        // The empty label from the default switch arm is reached only for ErrorAction values
        // outside the three named ones.
        if (string.IsNullOrEmpty(label))
        {
            return;
        }

        if (Reason is ErrorReason.NoActivePolicies)
        {
            TrackEvent(errorName, label);
        }
        else
        {
            var name = errorName;
            var eventLabel = label;
            var reason = Reason;
            // In this call the label becomes the event name and the error name becomes a
            // parameter. ToString on the non-null nullable gives the enum member's name.
            TrackErrorEvent(name, eventLabel, reason.ToString());
        }
    }

    private void TrackEvent(string eventName, string buttonLabel, bool skipErrorName = false)
    {
        // The button label is always the first parameter, and the error name is added after it
        // unless skipErrorName is set.
        var parameters = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(AnalyticsEvents.ButtonKey, buttonLabel) };
        if (!skipErrorName)
        {
            var errorName = Reason is ErrorReason.NoActivePolicies ? StringTable.Text087 : StringTable.Text016;
            parameters.Add(new KeyValuePair<string, string>(AnalyticsEvents.ErrorNameKey, errorName));
        }

        _analyticsTracker.Value.LogEvent(eventName, parameters, false);
    }

    private void TrackErrorEvent(string errorName, string eventName, string reason)
    {
        _analyticsTracker.Value.LogEvent(eventName, new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(AnalyticsEvents.ErrorNameKey, errorName), new KeyValuePair<string, string>(AnalyticsEvents.ErrorReasonKey, reason) }, false);
    }

    /// <summary>
    /// These handlers are async void, so an exception from the awaited task is not returned to the
    /// command.
    /// </summary>
    private async void OnRetry(Action<bool> callback)
    {
        await RetryAsync(callback);
    }

    private async void OnClose(Action<bool> callback)
    {
        await ConfirmSignOutAsync(callback);
    }

    private async void OnSignOut()
    {
        await SignOutAsync();
    }

    private async Task RegisterPnsHandleAsync()
    {
        await _pushRegistrationService.Value.QueuePnsHandleRegistrationAsync().ConfigureAwait(false);
    }

    private async Task RegisterPnsHandleForContactAsync()
    {
        await _pushRegistrationService.Value.QueuePnsHandleRegistrationAsync().ConfigureAwait(false);
    }

    private enum ErrorAction
    {
        /// <summary>
        /// ReasonChanged is the action that retry uses for tracking.
        /// </summary>
        ReasonChanged,
        Contact,
        SignOut,
    }

    public enum ErrorReason
    {
        GetMembershipsApi,
        NoActivePolicies,
        LoadingAccessVerification,
        TechnicalError,
    }
}
