// Members of binding interfaces, as their invokers in src/Core/Messaging/IUserConsentPreferencesUpdatedListenerInvoker.cs implement them.
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Tealium.Core.Messaging
{
    public partial interface IUserConsentPreferencesUpdatedListener
    {
        void OnUserConsentPreferencesUpdated (global::Com.Tealium.Core.Consent.UserConsentPreferences userConsentPreferences, global::Com.Tealium.Core.Consent.IConsentManagementPolicy policy);
    }
}
