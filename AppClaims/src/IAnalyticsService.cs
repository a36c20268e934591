/*
 * Logs analytics events with optional key-value data, view and header flags, and a callback. Also
 * gives membership category data and the visitor and session ids.
 */
using System;
using System.Collections.Generic;

namespace App.Claims
{
    public interface IAnalyticsService
    {
        void LogEvent(string eventName, ICollection<KeyValuePair<string, string>> eventData = null, bool isView = false, bool injectTealiumHeaderData = false, Action callback = null);

        List<KeyValuePair<string, string>> MembershipCategoryData();

        string GetVisitorId();

        string GetSessionId();
    }
}
