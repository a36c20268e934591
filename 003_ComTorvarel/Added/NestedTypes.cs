// Nested binding types of the analytics SDK that the binding's own files name but that are not in src/.
using System;
using Android.Runtime;

namespace Com.Torvarel.Core.Persistence
{
    public partial interface IDataLayer
    {
        [Register("com/torvarel/core/persistence/DataLayer$DataLayerUpdatedListener", "", "")]
        public partial interface IDataLayerUpdatedListener : IJavaObject
        {
        }
    }
}

namespace Com.Torvarel.Library
{
    public partial class Torvarel
    {
        [Register("com/torvarel/library/Torvarel$Config", DoNotGenerateAcw = true)]
        public partial class Config : Java.Lang.Object
        {
            protected Config(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        }
    }
}

namespace Com.Torvarel.Remotecommands
{
    public partial class RemoteCommand
    {
        [Register("com/torvarel/remotecommands/RemoteCommand$Response", DoNotGenerateAcw = true)]
        public partial class Response : Java.Lang.Object
        {
            protected Response(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        }

        [Register("com/torvarel/remotecommands/RemoteCommand$ResponseHandler", "", "")]
        public partial interface IResponseHandler : IJavaObject
        {
        }
    }
}
