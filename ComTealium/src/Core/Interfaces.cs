// Members of binding interfaces, as their invokers in src/Core/AdditionalSources.cs implement them.
using System;
using System.Diagnostics.CodeAnalysis;
using Android.Runtime;
using Java.Interop;

namespace Com.Tealium.Core
{
    public partial interface IEncoder
    {
        /// <summary>
        /// Both overloads are named Encode and take reference types, so a bare null argument is
        /// ambiguous and needs a cast to pick one.
        /// </summary>
        string? Encode (global::Com.Tealium.Core.TealiumConfig? config);
        string? Encode (global::Com.Tealium.Dispatcher.IDispatch? dispatch);
    }
}

namespace Com.Tealium.Core
{
    public partial interface ILoader
    {
        string? LoadFromAsset (string? fileName);
        string? LoadFromFile (global::Java.IO.File? file);
        /// <summary>
        /// Unlike the asset and file loaders, the URL loader returns a Java object, not a string,
        /// so the result needs a cast or a type check before it can be used as text.
        /// </summary>
        global::Java.Lang.Object? LoadFromUrl (global::Java.Net.URL? url);
    }
}

namespace Com.Tealium.Core
{
    public partial interface ILogging
    {
        /// <summary>
        /// Dev, Qa and Prod all take the same tag and message, so the method chosen is all that
        /// sets the calls apart.
        /// </summary>
        void Dev (string? tag, string? msg);
        void Prod (string? tag, string? msg);
        void Qa (string? tag, string? msg);
    }
}
