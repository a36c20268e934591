// Stand-in for the LivePerson messaging SDK binding (Xamarin.LivePerson.*): the callback interfaces the app
// implements, the conversation fragment it looks for, and the intent helper; there is no chat service here.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;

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
