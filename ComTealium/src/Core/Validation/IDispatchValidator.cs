// Members of binding interfaces, as their invokers in src/Core/Validation/IDispatchValidatorInvoker.cs implement them.
using System;
using Android.Runtime;
using Com.Tealium.Core;
using Com.Tealium.Dispatcher;
using Java.Interop;
using Java.Lang;

namespace Com.Tealium.Core.Validation
{
    public partial interface IDispatchValidator
    {
        bool ShouldDrop (global::Com.Tealium.Dispatcher.IDispatch? dispatch);
        bool ShouldQueue (global::Com.Tealium.Dispatcher.IDispatch? dispatch);
        bool Enabled { get; set; }
        string? Name { get; }
    }
}
