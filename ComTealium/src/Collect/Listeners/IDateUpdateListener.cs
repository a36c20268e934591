// Members of binding interfaces, as their invokers in src/Collect/Listeners/IDateUpdateListenerInvoker.cs implement them.
using System;
using Android.Runtime;

namespace Com.Tealium.Collect.Listeners
{
    public partial interface IDateUpdateListener
    {
        void OnDateUpdate (global::Com.Tealium.Collect.Attribute.DateAttribute p0, global::Com.Tealium.Collect.Attribute.DateAttribute p1);
    }
}
