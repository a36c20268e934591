// Members of binding interfaces, as their invokers in src/Core/Events/Tealium.Platform.Droid.cs implement them.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using Android.Runtime;
using Java.Interop;
using System.CodeDom.Compiler;
using Com.Tealium.Core.Events;
using Com.Tealium.Core.Validation;
using Com.Tealium.Core.Consent;
using Org.Json;

namespace Com.Tealium.Core.Events
{
    public partial interface ITimedEvents
    {
        /// <summary>
        /// The params keyword lets callers pass any number of triggers, including none; they reach
        /// the method as one array.
        /// </summary>
        void AddEventTrigger (params IEventTrigger[]? trigger);
        void CancelTimedEvent (string? name);
        void RemoveEventTrigger (string? name);
        /// <summary>
        /// Returns a boxed Java Long rather than a C# long, so the result is a reference that can
        /// be null. The data map holds Java objects as values.
        /// </summary>
        Java.Lang.Long? StartTimedEvent (string? name, global::System.Collections.Generic.IDictionary<string, Java.Lang.Object>? data);
        /// <summary>
        /// Stop returns the same nullable boxed Long as Start and takes only the event name.
        /// </summary>
        Java.Lang.Long? StopTimedEvent (string? name);
    }
}
