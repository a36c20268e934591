// Members of binding interfaces, as their invokers in src/Core/Persistence/IDataLayerInvoker.cs implement them.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Android.Runtime;

namespace Com.Tealium.Core.Persistence
{
    public partial interface IDataLayer
    {
        /// <summary>
        /// All maps each key to a Java object, so every value needs a cast or a type check before
        /// use.
        /// </summary>
        global::System.Collections.Generic.IDictionary<string, global::Java.Lang.Object> All ();
        void Clear ();
        /// <summary>
        /// Collect is a Kotlin suspend function: it takes a Continuation and returns either the
        /// result or the suspended marker.
        /// </summary>
        global::Java.Lang.Object Collect (global::Kotlin.Coroutines.IContinuation p0);
        bool Contains (string key);
        int Count ();
        global::Java.Lang.Object Get (string key);
        /// <summary>
        /// The typed getters return boxed Java wrappers (Boolean, Double, Integer, Long) and arrays
        /// of them, not C# primitives. Results are therefore references, and callers convert them
        /// through the wrapper's value methods.
        /// </summary>
        global::Java.Lang.Boolean GetBoolean (string key);
        global::Java.Lang.Boolean[] GetBooleanArray (string key);
        global::Java.Lang.Double GetDouble (string key);
        global::Java.Lang.Double[] GetDoubleArray (string key);
        /// <summary>
        /// GetExpiry takes a key and returns an Expiry, the same type that each Put method takes as
        /// its last argument.
        /// </summary>
        global::Com.Tealium.Core.Persistence.Expiry GetExpiry (string key);
        global::Java.Lang.Integer GetInt (string key);
        global::Java.Lang.Integer[] GetIntArray (string key);
        global::Org.Json.JSONArray GetJsonArray (string key);
        global::Org.Json.JSONObject GetJsonObject (string key);
        global::Java.Lang.Long GetLong (string key);
        global::Java.Lang.Long[] GetLongArray (string key);
        string GetString (string key);
        string[] GetStringArray (string key);
        global::System.Collections.Generic.IList<string> Keys ();
        /// <summary>
        /// The scalar puts take C# primitives (bool, double, int, long), but the array puts take
        /// arrays of boxed Java wrappers. An int[] must therefore become a Java.Lang.Integer[]
        /// first; the array parameter is named p1 by position.
        /// </summary>
        void PutBoolean (string key, bool value, global::Com.Tealium.Core.Persistence.Expiry expiry);
        void PutBooleanArray (string key, global::Java.Lang.Boolean[] p1, global::Com.Tealium.Core.Persistence.Expiry expiry);
        void PutDouble (string key, double value, global::Com.Tealium.Core.Persistence.Expiry expiry);
        void PutDoubleArray (string key, global::Java.Lang.Double[] p1, global::Com.Tealium.Core.Persistence.Expiry expiry);
        void PutInt (string key, int value, global::Com.Tealium.Core.Persistence.Expiry expiry);
        void PutIntArray (string key, global::Java.Lang.Integer[] p1, global::Com.Tealium.Core.Persistence.Expiry expiry);
        void PutJsonArray (string key, global::Org.Json.JSONArray value, global::Com.Tealium.Core.Persistence.Expiry expiry);
        void PutJsonObject (string key, global::Org.Json.JSONObject value, global::Com.Tealium.Core.Persistence.Expiry expiry);
        void PutLong (string key, long value, global::Com.Tealium.Core.Persistence.Expiry expiry);
        void PutLongArray (string key, global::Java.Lang.Long[] p1, global::Com.Tealium.Core.Persistence.Expiry expiry);
        /// <summary>
        /// Strings need no boxing: PutString and PutStringArray take string and string[] directly.
        /// </summary>
        void PutString (string key, string value, global::Com.Tealium.Core.Persistence.Expiry expiry);
        void PutStringArray (string key, string[] value, global::Com.Tealium.Core.Persistence.Expiry expiry);
        void Remove (string key);
        /// <summary>
        /// Subscribe and Unsubscribe take the nested listener type declared in NestedTypes.cs,
        /// which declares no members of its own there.
        /// </summary>
        void Subscribe (global::Com.Tealium.Core.Persistence.IDataLayer.IDataLayerUpdatedListener listener);
        void Unsubscribe (global::Com.Tealium.Core.Persistence.IDataLayer.IDataLayerUpdatedListener listener);
        /// <summary>
        /// Enabled and Name have the same shape as the members of IModule.
        /// </summary>
        bool Enabled { get; set; }
        string Name { get; }
    }
}
