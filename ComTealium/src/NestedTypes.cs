// Nested binding types of the analytics SDK that the binding's own files name but do not declare.
using System;
using Android.Runtime;

namespace Com.Tealium.Core.Persistence
{
    public partial interface IDataLayer
    {
        [Register("com/tealium/core/persistence/DataLayer$DataLayerUpdatedListener", "", "")]
        public partial interface IDataLayerUpdatedListener : IJavaObject
        {
        }
    }
}

namespace Com.Tealium.Remotecommands
{
    public partial class RemoteCommand
    {
        [Register("com/tealium/remotecommands/RemoteCommand$Response", DoNotGenerateAcw = true)]
        public partial class Response : Java.Lang.Object
        {
            /// <summary>
            /// This constructor only wraps an existing Java reference, and transfer says whether
            /// the peer takes ownership of that handle. The class has no public constructor and
            /// sets DoNotGenerateAcw, so managed code gets instances only when Java hands them
            /// over.
            /// </summary>
            protected Response(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        }

        [Register("com/tealium/remotecommands/RemoteCommand$ResponseHandler", "", "")]
        public partial interface IResponseHandler : IJavaObject
        {
        }
    }
}
