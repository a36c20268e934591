// Members of binding interfaces, as their invokers in src/Collect/Listeners/IMetricUpdateListenerInvoker.cs implement them.
using System;
using Android.Runtime;

namespace Com.Tealium.Collect.Listeners
{
    public partial interface IMetricUpdateListener
    {
        void OnMetricUpdate (global::Com.Tealium.Collect.Attribute.MetricAttribute p0, global::Com.Tealium.Collect.Attribute.MetricAttribute p1);
    }
}
