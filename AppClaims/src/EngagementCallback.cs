/*
 * Completes a task with MessagingParameters built from the monitoring SDK's engagement response,
 * or faults it on error. The campaign, engagement and context ids come from the first engagement
 * detail only. The session and visitor ids come from the response itself.
 */
using System;
using System.Threading.Tasks;
using System.Linq;
using Android.Runtime;
using Java.Lang;
using Xamarin.LivePerson.Monitoring.Model;
using Xamarin.LivePerson.Monitoring.Sdk;
using Xamarin.LivePerson.Monitoring.Sdk.Callbacks;

namespace App.Claims
{
    public class EngagementCallback : Java.Lang.Object, IEngagementCallback
    {
        private readonly TaskCompletionSource<MessagingParameters> taskCompletionSource;

        public EngagementCallback(TaskCompletionSource<MessagingParameters> taskCompletionSource)
        {
            this.taskCompletionSource = taskCompletionSource;
        }

        public EngagementCallback(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public void OnError(MonitoringErrorType errorCode, Java.Lang.Exception exception)
        {
            // When the SDK supplies no exception, the error code's name is wrapped in an
            // ArgumentException so the task still faults with a description.
            this.taskCompletionSource.TrySetException((System.Exception)exception ?? new ArgumentException(errorCode.Name()));
        }

        public void OnSuccess(Xamarin.LivePerson.Monitoring.Sdk.Responses.LPEngagementResponse lpEngagementResponse)
        {
            string sessionid = null;
            string visitId = null;
            MessagingParameters result = default;

            // A null or empty list leaves engagementDetail null, and every ?. access below then
            // yields null.
            EngagementDetails engagementDetail = lpEngagementResponse.EngagementDetailsList?.FirstOrDefault();

            // The ids start at 0 rather than null, so a missing or non-numeric id reaches Create
            // as 0. For example, CampaignId "abc" or null gives 0, while "42" gives 42.
            int? campaignId = 0;
            int? engagementId = 0;

            if (int.TryParse(engagementDetail?.CampaignId, out int campaignResult))
            {
                campaignId = campaignResult;
            }

            if (int.TryParse(engagementDetail?.EngagementId, out int engagementResult))
            {
                engagementId = engagementResult;
            }

            string? contextId = engagementDetail?.ContextId;

            sessionid = lpEngagementResponse.SessionId;
            visitId = lpEngagementResponse.VisitorId;

            result = MessagingParameters.Create(campaignId, engagementId, contextId, sessionid, visitId);

            // TrySetResult leaves an already completed task unchanged instead of throwing.
            this.taskCompletionSource.TrySetResult(result);
            return;

        }
    }
}
