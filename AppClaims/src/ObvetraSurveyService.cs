using System;
using System.Collections.Generic;
using System.Linq;
using Obvetra.Digital.Mobilesdk;
using WeakEvent;
using Microsoft.Maui.ApplicationModel;
using Newtonsoft.Json;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;

namespace App.Claims
{
    // Summary:
    //     A class to handle experience manager implementation
    public class ObvetraSurveyService : SurveyManagerBase, IDisposable
    {

        // Summary:
        //     Constructor
        public ObvetraSurveyService(Lazy<IFeedbackApi> lazyFeedbackApi, Lazy<IConfigurationService> lazyConfigurationService, Lazy<IDeviceService> lazyDeviceService, Lazy<IUserFeedbackService> lazyUserFeedbackService, Lazy<IAnalyticsService> lazyAnalyticsService, Lazy<ICacheService2> lazyCacheService)
            : base(lazyFeedbackApi, lazyConfigurationService, lazyDeviceService, lazyUserFeedbackService, lazyAnalyticsService, lazyCacheService)
        {
        }
        // Summary:
        //     Gets the survey type.
        protected override string SurveyType => "Android";

        // Summary:
        //     Gets the configuration key used for the always on form feature flag.
        protected override ConfigurationKeys AlwaysOnFormKey => ConfigurationKeys.SurveyTypeAndroidAlwaysOnForm;

        // Summary:
        //     Closes the engagement.
        public override void CloseEngagement()
        {
            // Both outcomes are ignored, so a failed close is neither reported nor retried.
            ObvetraDigital.CloseEngagement(new ResultCallbackAdapter(delegate
            {
            }, delegate (ServiceInfo e)
            {
            }));
        }

        
        // Parameters:
        //   keyName:
        //     Key name.
        //
        //   keyValue:
        //     Key value.
        //
        //   resetForm:
        //     Reset form.
        public override void SetCustomParameter(string keyName, object keyValue, bool resetForm)
        {
            if (resetForm)
            {
                SetDefaultListener();
            }

            

            // The SDK is given the current foreground activity before each call, so it attaches to
            // the screen now shown.
            ObvetraDigital.SetActivity(Platform.CurrentActivity);
            ObvetraDigital.SetCustomParameter(keyName, JavaObjectExtensions.ToJavaObject(keyValue));
        }

        // Summary:
        //     Sets the custom parameters.
        //
        // Parameters:
        //   customParameters:
        //     Custom parameters.
        //
        //   resetForm:
        //     Reset form.
        public override void SetCustomParameters(Dictionary<string, object> customParameters, bool resetForm)
        {
            // A null dictionary leaves the SDK unchanged; the listener is not reset and the
            // activity is not set.
            if (customParameters == null)
            {
                return;
            }

            if (resetForm)
            {
                SetDefaultListener();
            }

            ObvetraDigital.SetActivity(Platform.CurrentActivity);

            ObvetraDigital.SetCustomParameters(ConvertToDictionary(customParameters));
        }

        public void Dispose()
        {

        }
        protected override async Task<ServiceInfo> ShowFormAsync(string parameter)
        {
            TaskCompletionSource<ServiceInfo> tcs = new TaskCompletionSource<ServiceInfo>();

            // A fresh weak listener is attached before every form, so display and submit events
            // are logged for this form even when no parameter call reset it.
            SetDefaultListener();

            await SetSurveyEnabledAsync(false);

            // The callbacks can run after SetSurveyEnabledAsync has finished, so the survey is
            // disabled again before the task completes. Each path calls SetResult once, and a
            // second completion on the same adapter would throw.
            ResultCallbackAdapter resultCallback = new ResultCallbackAdapter(async delegate
            {
                await SetSurveyEnabledAsync(false);
                tcs.SetResult(null);
            },
            async delegate (ServiceInfo e)
            {
                await SetSurveyEnabledAsync(false);
                tcs.SetResult(e);
            });

            ObvetraDigital.SetActivity(Platform.CurrentActivity);
            ObvetraDigital.ShowForm(parameter, resultCallback);
            return await tcs.Task;
        }

        protected override async Task<ServiceInfo> InitialiseSdkAsync(string customerDetails)
        {

            // The SDK reports through callbacks; the task completes with null on success and with
            // the error details on failure.
            var tcs = new TaskCompletionSource<ServiceInfo>();
            ResultCallbackAdapter resultCallback = new ResultCallbackAdapter(delegate
            {
                tcs.SetResult(null);
            },
            delegate (ServiceInfo e)
            {
                tcs.SetResult(e);
            });

            // The SDK is started with the application of the current activity, so
            // Platform.CurrentActivity must already be set when this runs.
            ObvetraDigital.Init(Platform.CurrentActivity.Application, customerDetails, resultCallback);

            return await tcs.Task;

        }
        // Summary:
        //     Converts the dictionary.
        //
        // Parameters:
        //   parameters:
        //     Parameters.
        //
        // Returns:
        //     The dictionary.
        private Dictionary<string, Java.Lang.Object> ConvertToDictionary(Dictionary<string, object> parameters)
        {
            try
            {
                // Null values are dropped before conversion, so a parameter set to null never
                // reaches the SDK.
                return parameters.Where(kvp => kvp.Value != null).ToDictionary(kvp => kvp.Key, kvp => JavaObjectExtensions.ToJavaObject(kvp.Value));
            }
            catch (Exception)
            {
                // Any conversion failure yields null for the whole set, so no parameters are sent,
                // not even the ones that converted.
                return null;
            }
        }


        private void SetDefaultListener()
        {
            // The listener is cleared first, so the SDK never keeps the previous WeakFormListener
            // alongside the new one.
            ObvetraDigital.SetFormListener(null);
            ObvetraDigital.SetFormListener(new WeakFormListener(this));
        }
    }

   
    public class WeakFormListener : MDFormListener
    {
        /// <summary>
        /// A weak reference, so the SDK-held listener does not keep the survey service alive. Once
        /// the service is collected, events are dropped without logging.
        /// </summary>
        private readonly WeakReference<IObvetraSurvey> _baseImplementation;

        // Summary:
        //     Constructor
        //
        // Parameters:
        //   baseImplementation:
        //     Base implementation.
        public WeakFormListener(IObvetraSurvey baseImplementation)
        {
            _baseImplementation = new WeakReference<IObvetraSurvey>(baseImplementation);
        }

        // Summary:
        //     Raises the form displayed event.
        //
        // Parameters:
        //   data:
        //     Data.
        public override void OnFormDisplayed(MDFormListenerData data)
        {
            LogSurveyEvent(isSubmitted: false, data);
        }

        // Summary:
        //     Raises the form submitted event.
        //
        // Parameters:
        //   data:
        //     Data.
        public override void OnFormSubmitted(MDFormListenerData data)
        {
            LogSurveyEvent(isSubmitted: true, data);
        }

        // Summary:
        //     Logs the survey event.
        //
        // Parameters:
        //   isSubmitted:
        //     True if is submitted, false if not.
        //
        //   data:
        //     Data.
        private void LogSurveyEvent(bool isSubmitted, MDFormListenerData data)
        {
            // When the target has already been collected, the event is ignored rather than raised.
            if (_baseImplementation.TryGetTarget(out var target))
            {
                target.LogSurveyEvent(isSubmitted, data.EngagementId);
            }

        }
    }

    public class ResultCallbackAdapter : Java.Lang.Object, IMDResultCallback, Android.Runtime.IJavaObject, IDisposable, Java.Interop.IJavaPeerable
    {
        private readonly Action onSuccess;

        private readonly Action<ServiceInfo> onError;

        // Summary:
        //     Constructor
        //
        // Parameters:
        //   onSuccess:
        //     On success.
        //
        //   onError:
        //     On error.
        public ResultCallbackAdapter(Action onSuccess, Action<ServiceInfo> onError)
        {
            this.onSuccess = onSuccess;
            this.onError = onError;
        }

        // Summary:
        //     Fires when error occured during request.
        //
        // Parameters:
        //   requestError:
        //     Request error.
        public void OnError(MDExternalError requestError)
        {
            // A null handler means the outcome is dropped without notice.
            onError?.Invoke(ConvertToError(requestError));
        }

        // Summary:
        //     Fires when request succeeded.
        public void OnSuccess()
        {
            onSuccess?.Invoke();
        }
        // Summary:
        //     Converts the to error.
        //
        // Parameters:
        //   error:
        //     Error.
        //
        // Returns:
        //     The to error.
        private ServiceInfo ConvertToError(MDExternalError error)
        {
            // The cast assumes every error passed by the SDK is a ObvetraDigitalError; any other
            // type throws InvalidCastException here.
            return new ServiceInfo
            {
                ServiceCode = error.ErrorCode,
                ServiceName = error.Message
            };
        }
    }
}
