// Members of binding interfaces, as their invokers in src/Internal/Listeners/EnumMethods.cs implement them.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using Android.Runtime;
using Java.Interop;

namespace Com.Tealium.Internal.Listeners
{
    public partial interface IBackgroundListener
    {
    }
}

namespace Com.Tealium.Internal.Listeners
{
    public partial interface IBatteryUpdateListener
    {
        /// <summary>
        /// The parameter names p0 to p4 in these listeners carry no meaning; only the types and
        /// their order define each callback.
        /// </summary>
        void OnBatteryUpdate(bool p0);
    }
}

namespace Com.Tealium.Internal.Listeners
{
    public partial interface ICollectHttpErrorListener
    {
        /// <summary>
        /// The error callback receives a string and a Java Throwable, not a .NET exception.
        /// </summary>
        void OnCollectHttpError(string p0, Java.Lang.Throwable p1);
    }
}

namespace Com.Tealium.Internal.Listeners
{
    public partial interface ICollectHttpResponseListener
    {
        /// <summary>
        /// The response callback gets, in this order, two strings, an int, a map from string to a
        /// list of strings, and a raw byte array.
        /// </summary>
        void OnCollectHttpResponse(string p0, string p1, int p2, IDictionary<string, IList<string>> p3, byte[] p4);
    }
}

namespace Com.Tealium.Internal.Listeners
{
    public partial interface IDisableListener
    {
        void OnDisable(Com.Tealium.Library.Tealium p0);
    }
}

namespace Com.Tealium.Internal.Listeners
{
    public partial interface IDispatchPopulatedListener
    {
        /// <summary>
        /// Takes the Dispatch class from Internal.Data, which is a different type from the
        /// Dispatcher.IDispatch interface that the Core listeners use.
        /// </summary>
        void OnDispatchPopulated(Com.Tealium.Internal.Data.Dispatch p0);
    }
}
