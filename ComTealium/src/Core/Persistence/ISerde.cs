// Members of binding interfaces, as their invokers in src/Core/Persistence/ISerdeInvoker.cs implement them.
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Tealium.Core.Persistence
{
    public partial interface ISerde
    {
        global::Com.Tealium.Core.Persistence.IDeserializer? Deserializer { get; }
        global::Com.Tealium.Core.Persistence.ISerializer? Serializer { get; }
    }
}
