// Members of binding interfaces that are not in src/, as their invokers in src/Core/Events/Torvarel.Platform.Droid.cs implement them.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using Android.Runtime;
using Java.Interop;
using System.CodeDom.Compiler;
using Com.Torvarel.Core.Events;
using Com.Torvarel.Core.Validation;
using Com.Torvarel.Core.Consent;
using Org.Json;

namespace Com.Torvarel.Core.Events
{
    public partial interface ITimedEvents
    {
        void AddEventTrigger (params IEventTrigger[]? trigger);
        void CancelTimedEvent (string? name);
        void RemoveEventTrigger (string? name);
        Java.Lang.Long? StartTimedEvent (string? name, global::System.Collections.Generic.IDictionary<string, Java.Lang.Object>? data);
        Java.Lang.Long? StopTimedEvent (string? name);
    }
}
