// Members of binding interfaces, as their invokers in src/Core/Persistence/IDeserializerInvoker.cs implement them.
using System;
using System.Runtime.CompilerServices;
using Android.Runtime;
using Java.Interop;

namespace Com.Tealium.Core.Persistence
{
    public partial interface IDeserializer
    {
        global::Java.Lang.Object Deserialize (string? value);
    }
}
