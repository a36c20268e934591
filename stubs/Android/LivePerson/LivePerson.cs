// Stand-in for the LivePerson messaging SDK binding (Xamarin.LivePerson.*): the callback interfaces the app
// implements, the intent helper, and the SDK's entry point (LivePerson: init, engagement, conversation fragment,
// resolve, log out) keeping the conversation and what the app handed it (account, app id, campaign, the member's
// JWT), answering through the app's callbacks on the main looper; the conversation fragment shows what was handed.
// There is no chat service here: no agent joins.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Xamarin.LivePerson.Infra
{
    public interface ICallback : IJavaObject
    {
        void OnError(Java.Lang.Object error);

        void OnSuccess(Java.Lang.Object result);
    }
}

namespace Xamarin.LivePerson.Infra.Callbacks
{
    public interface IInitLivePersonCallBack : IJavaObject
    {
        void OnInitFailed(Java.Lang.Exception exception);

        void OnInitSucceed();
    }
}

namespace Xamarin.LivePerson.Infra.Messaging.Fragment
{
    [Register("com/liveperson/infra/messaging_ui/fragment/ConversationFragment", DoNotGenerateAcw = true)]
    public partial class ConversationFragment : AndroidX.Fragment.App.Fragment
    {
        public ConversationFragment() { }
        protected ConversationFragment(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        // One line for each thing the app handed the SDK for this conversation.
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var list = new LinearLayout(Context) { Orientation = Orientation.Vertical };
            foreach (var line in Xamarin.LivePerson.Messaging.Sdk.Api.LivePerson.Describe())
            {
                list.AddView(new TextView(Context) { Text = line });
            }

            return list;
        }
    }
}

namespace Xamarin.LivePerson.Messaging.Sdk.Api
{
    public sealed class LPAuthenticationParams : Java.Lang.Object
    {
        public LPAuthenticationParams(string hostAppJwt) => HostAppJWT = hostAppJwt;

        public string HostAppJWT { get; }
    }

    public sealed class CampaignInfo : Java.Lang.Object
    {
        public CampaignInfo(long? campaignId, long? engagementId, string contextId, string sessionId, string visitorId)
        {
            CampaignId = campaignId;
            EngagementId = engagementId;
            ContextId = contextId;
            SessionId = sessionId;
            VisitorId = visitorId;
        }

        public long? CampaignId { get; }

        public long? EngagementId { get; }

        public string ContextId { get; }

        public string SessionId { get; }

        public string VisitorId { get; }
    }

    public static class LivePerson
    {
        private static readonly object Gate = new object();
        private static int sessions;
        private static int engagements;
        private static string sessionId;
        private static string visitorId;

        public static string BrandId { get; private set; }

        public static string AppId { get; private set; }

        public static string HostAppJwt { get; private set; }

        public static CampaignInfo Campaign { get; private set; }

        public static bool IsConversationOpen { get; private set; }

        public static void Initialize(Context context, string brandId, string appId, Xamarin.LivePerson.Infra.Callbacks.IInitLivePersonCallBack callback)
        {
            if (string.IsNullOrWhiteSpace(brandId) || string.IsNullOrWhiteSpace(appId))
            {
                Looper.MainLooper.Post(() => callback.OnInitFailed(new Java.Lang.Exception("brand id and app id are required")));
                return;
            }

            lock (Gate)
            {
                BrandId = brandId;
                AppId = appId;
                sessionId = Guid.NewGuid().ToString("N");
                sessions++;
            }

            Looper.MainLooper.Post(callback.OnInitSucceed);
        }

        // The conversation's fragment, authenticated with the app's JWT; null before Initialize, as the SDK gives.
        public static Xamarin.LivePerson.Infra.Messaging.Fragment.ConversationFragment GetConversationFragment(LPAuthenticationParams authenticationParams, CampaignInfo campaignInfo)
        {
            lock (Gate)
            {
                if (BrandId == null)
                {
                    return null;
                }

                HostAppJwt = authenticationParams?.HostAppJWT;
                Campaign = campaignInfo;
                IsConversationOpen = true;
            }

            return new Xamarin.LivePerson.Infra.Messaging.Fragment.ConversationFragment();
        }

        // Ends the open conversation; the result is "true" when there was one to end.
        public static void ResolveConversation(Xamarin.LivePerson.Infra.ICallback callback)
        {
            bool resolved;
            lock (Gate)
            {
                resolved = IsConversationOpen;
                IsConversationOpen = false;
            }

            Looper.MainLooper.Post(() => callback.OnSuccess(new Java.Lang.String(resolved ? "true" : "false")));
        }

        /// <summary>
        /// Context, brandId and appId are ignored here: all stored state is cleared and success is
        /// always posted, so OnLogoutFailed is never called, while the SDK logs out of the given
        /// brand's account and can report failure.
        /// </summary>
        public static void LogOut(Context context, string brandId, string appId, Callbacks.ILogoutLivePersonCallback callback)
        {
            lock (Gate)
            {
                BrandId = AppId = HostAppJwt = sessionId = visitorId = null;
                Campaign = null;
                IsConversationOpen = false;
            }

            Looper.MainLooper.Post(callback.OnLogoutSucceed);
        }

        internal static IEnumerable<string> Describe()
        {
            lock (Gate)
            {
                yield return "account: " + BrandId + ", app: " + AppId;
                if (Campaign != null)
                {
                    yield return "campaign: " + Campaign.CampaignId + ", engagement: " + Campaign.EngagementId + ", context: " + Campaign.ContextId;
                    yield return "session: " + Campaign.SessionId + ", visitor: " + Campaign.VisitorId;
                }

                yield return "authenticated: " + (Claims(HostAppJwt) ?? "no");
                yield return "conversation: " + (IsConversationOpen ? "open" : "resolved");
            }
        }

        // The claims of the JWT's payload, as name=value; null when it is no JWT.
        private static string Claims(string jwt)
        {
            var parts = jwt?.Split('.');
            if (parts == null || parts.Length != 3)
            {
                return null;
            }

            try
            {
                var payload = parts[1].Replace('-', '+').Replace('_', '/');
                payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
                using var json = JsonDocument.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload)));
                return string.Join(", ", json.RootElement.EnumerateObject().Select(p => p.Name + "=" + p.Value));
            }
            catch (Exception e) when (e is FormatException || e is JsonException)
            {
                return null;
            }
        }

        public static class Monitoring
        {
            /// <summary>
            /// The campaign and engagement ids here are counts: Initialize calls for the campaign
            /// and GetEngagement calls for the engagement. The context id is a fresh GUID each
            /// time. The SDK gets these values from LivePerson's monitoring service.
            /// </summary>
            public static void GetEngagement(Context context, Xamarin.LivePerson.Monitoring.Sdk.Callbacks.IEngagementCallback callback)
            {
                var response = new Xamarin.LivePerson.Monitoring.Sdk.Responses.LPEngagementResponse();
                lock (Gate)
                {
                    if (BrandId == null)
                    {
                        Looper.MainLooper.Post(() => callback.OnError(Xamarin.LivePerson.Monitoring.Sdk.MonitoringErrorType.NotInitialized, null));
                        return;
                    }

                    visitorId ??= Guid.NewGuid().ToString("N");
                    engagements++;
                    response.SessionId = sessionId;
                    response.VisitorId = visitorId;
                    response.EngagementDetailsList = new List<Xamarin.LivePerson.Monitoring.Model.EngagementDetails>
                    {
                        new Xamarin.LivePerson.Monitoring.Model.EngagementDetails
                        {
                            CampaignId = sessions.ToString(System.Globalization.CultureInfo.InvariantCulture),
                            EngagementId = engagements.ToString(System.Globalization.CultureInfo.InvariantCulture),
                            ContextId = Guid.NewGuid().ToString("N"),
                        },
                    };
                }

                Looper.MainLooper.Post(() => callback.OnSuccess(response));
            }
        }
    }
}

namespace Xamarin.LivePerson.Messaging.Sdk.Api.Callbacks
{
    public interface ILogoutLivePersonCallback : IJavaObject
    {
        void OnLogoutFailed();

        void OnLogoutSucceed();
    }
}

namespace Xamarin.LivePerson.Api
{
    public static class LivePersonIntents
    {
        /// <summary>
        /// Always gives null in this stub, whatever the intent; the SDK reads the error type from
        /// the intent's extras.
        /// </summary>
        public static Java.Lang.Object GetErrorType(Intent intent) => null;
    }
}

namespace Xamarin.LivePerson.Monitoring.Model
{
    public partial class EngagementDetails : Java.Lang.Object
    {
        public string CampaignId { get; set; }

        public string EngagementId { get; set; }

        public string ContextId { get; set; }
    }
}

namespace Xamarin.LivePerson.Monitoring.Sdk
{
    public sealed partial class MonitoringErrorType : Java.Lang.Object
    {
        private readonly string name;

        private MonitoringErrorType(string name) => this.name = name;

        public static MonitoringErrorType NotInitialized { get; } = new MonitoringErrorType("NOT_INITIALIZED");

        public string Name() => this.name;
    }
}

namespace Xamarin.LivePerson.Monitoring.Sdk.Responses
{
    public partial class LPEngagementResponse : Java.Lang.Object
    {
        public IList<Xamarin.LivePerson.Monitoring.Model.EngagementDetails> EngagementDetailsList { get; set; }

        public string SessionId { get; set; }

        public string VisitorId { get; set; }
    }
}

namespace Xamarin.LivePerson.Monitoring.Sdk.Callbacks
{
    public interface IEngagementCallback : IJavaObject
    {
        void OnError(Xamarin.LivePerson.Monitoring.Sdk.MonitoringErrorType errorType, Java.Lang.Exception exception);

        void OnSuccess(Xamarin.LivePerson.Monitoring.Sdk.Responses.LPEngagementResponse response);
    }
}
