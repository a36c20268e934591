// Members of binding interfaces that are not in src/, as their invokers in src/Core/Validation/IDispatchValidatorInvoker.cs implement them.
using System;
using Android.Runtime;
using Com.Torvarel.Core;
using Com.Torvarel.Dispatcher;
using Java.Interop;
using Java.Lang;

namespace Com.Torvarel.Core.Validation
{
    public partial interface IDispatchValidator
    {
        bool ShouldDrop (global::Com.Torvarel.Dispatcher.IDispatch? dispatch);
        bool ShouldQueue (global::Com.Torvarel.Dispatcher.IDispatch? dispatch);
        bool Enabled { get; set; }
        string? Name { get; }
    }
}
