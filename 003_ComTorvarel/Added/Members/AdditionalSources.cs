// Members of binding interfaces that are not in src/, as their invokers in src/Core/AdditionalSources.cs implement them.
using System;
using System.Diagnostics.CodeAnalysis;
using Android.Runtime;
using Java.Interop;

namespace Com.Torvarel.Core
{
    public partial interface IEncoder
    {
        string? Encode (global::Com.Torvarel.Core.TorvarelConfig? config);
        string? Encode (global::Com.Torvarel.Dispatcher.IDispatch? dispatch);
    }
}

namespace Com.Torvarel.Core
{
    public partial interface ILoader
    {
        string? LoadFromAsset (string? fileName);
        string? LoadFromFile (global::Java.IO.File? file);
        global::Java.Lang.Object? LoadFromUrl (global::Java.Net.URL? url);
    }
}

namespace Com.Torvarel.Core
{
    public partial interface ILogging
    {
        void Dev (string? tag, string? msg);
        void Prod (string? tag, string? msg);
        void Qa (string? tag, string? msg);
    }
}
