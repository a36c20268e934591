// Members of binding interfaces, as their invokers in src/Core/Persistence/IQueueingDaoInvoker.cs implement them.
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Tealium.Core.Persistence
{
    public partial interface IQueueingDao
    {
        /// <summary>
        /// Dequeue without a count returns one Java object; the overload with a count returns a
        /// non-generic list.
        /// </summary>
        global::Java.Lang.Object Dequeue ();
        System.Collections.IList Dequeue (int count);
        /// <summary>
        /// Enqueue likewise takes either a list of items or a single item. A List&lt;T&gt; argument
        /// is not a Java.Lang.Object, so it binds to the IList overload.
        /// </summary>
        void Enqueue (System.Collections.IList items);
        void Enqueue (global::Java.Lang.Object item);
        void Resize (int size);
        /// <summary>
        /// The key-value members repeat IKeyValueDao, except that here All and Keys are declared
        /// nullable and the key and item parameters are not.
        /// </summary>
        System.Collections.IDictionary? All { get; }
        void Clear ();
        bool Contains (global::Java.Lang.Object key);
        int Count ();
        void Delete (global::Java.Lang.Object key);
        global::Java.Lang.Object? Get (global::Java.Lang.Object key);
        void Insert (global::Java.Lang.Object item);
        System.Collections.IList? Keys ();
        void PurgeExpired ();
        void Update (global::Java.Lang.Object item);
        void Upsert (global::Java.Lang.Object item);
    }
}
