// Members of binding interfaces, as their invokers in src/Collect/Listeners/IFlagUpdateListenerInvoker.cs implement them.
using System;
using Android.Runtime;

namespace Com.Tealium.Collect.Listeners
{
    public partial interface IFlagUpdateListener
    {
        void OnFlagUpdate (global::Com.Tealium.Collect.Attribute.FlagAttribute p0, global::Com.Tealium.Collect.Attribute.FlagAttribute p1);
    }
}
