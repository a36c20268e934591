// Members of binding interfaces, as their invokers in src/Core/Persistence/IKeyValueDaoInvoker.cs implement them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Android.Runtime;
using Java.Interop;

namespace Com.Tealium.Core.Persistence
{
    public partial interface IKeyValueDao
    {
        /// <summary>
        /// All is a property, while Keys and Count are methods. All three give untyped results: a
        /// non-generic IDictionary, a non-generic IList and an int.
        /// </summary>
        global::System.Collections.IDictionary All { get; }
        void Clear ();
        /// <summary>
        /// Keys and items are plain Java objects, so the compiler checks no key or item type here.
        /// </summary>
        bool Contains (global::Java.Lang.Object? key);
        int Count ();
        void Delete (global::Java.Lang.Object? key);
        global::Java.Lang.Object? Get (global::Java.Lang.Object? key);
        /// <summary>
        /// Insert, Update and Upsert each take a single item, with no separate key argument.
        /// </summary>
        void Insert (global::Java.Lang.Object? item);
        global::System.Collections.IList Keys ();
        void PurgeExpired ();
        void Update (global::Java.Lang.Object? item);
        void Upsert (global::Java.Lang.Object? item);
    }
}
