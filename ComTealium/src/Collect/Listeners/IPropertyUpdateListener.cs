// Members of binding interfaces, as their invokers in src/Collect/Listeners/IPropertyUpdateListenerInvoker.cs implement them.
using System;
using Android.Runtime;

namespace Com.Tealium.Collect.Listeners
{
    public partial interface IPropertyUpdateListener
    {
        void OnPropertyUpdate (global::Com.Tealium.Collect.Attribute.PropertyAttribute p0, global::Com.Tealium.Collect.Attribute.PropertyAttribute p1);
    }
}
