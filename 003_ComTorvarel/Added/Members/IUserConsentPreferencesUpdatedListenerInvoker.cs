// Members of binding interfaces that are not in src/, as their invokers in src/Core/Messaging/IUserConsentPreferencesUpdatedListenerInvoker.cs implement them.
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Torvarel.Core.Messaging
{
    public partial interface IUserConsentPreferencesUpdatedListener
    {
        void OnUserConsentPreferencesUpdated (global::Com.Torvarel.Core.Consent.UserConsentPreferences userConsentPreferences, global::Com.Torvarel.Core.Consent.IConsentManagementPolicy policy);
    }
}
