// Stand-in for Mono.Android's Java peer base types (Java.Lang.Object, Java.Lang.Throwable, Android.Runtime attributes).
// There is no JVM here: a peer's handle is a number the stand-in hands out and keeps in a table,
// so GetObject finds the managed peer of a handle.
using System;
using System.Collections.Concurrent;
using Android.Runtime;
using Java.Interop;

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2,
    }

    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { Name = name; }
        public RegisterAttribute(string name, string signature, string connector) : this(name)
        {
            Signature = signature;
            Connector = connector;
        }

        public string Name { get; }
        public string Signature { get; set; }
        public string Connector { get; set; }
        public bool DoNotGenerateAcw { get; set; }
        public int ApiSince { get; set; }
    }

    /// <summary>Handle to managed peer, for Java.Lang.Object and Java.Lang.Throwable alike.</summary>
    internal static class JavaPeers
    {
        private static readonly ConcurrentDictionary<IntPtr, WeakReference<IJavaObject>> Peers = new ConcurrentDictionary<IntPtr, WeakReference<IJavaObject>>();

        private static int added;

        public static void Add(IJavaObject peer)
        {
            if (peer.Handle == IntPtr.Zero) return;
            Peers[peer.Handle] = new WeakReference<IJavaObject>(peer);

            // Now and then the entries of collected peers go, so that short-lived objects don't pile up.
            if (System.Threading.Interlocked.Increment(ref added) % 10000 == 0)
            {
                foreach (var entry in Peers)
                {
                    if (!entry.Value.TryGetTarget(out _)) Peers.TryRemove(entry.Key, out _);
                }
            }
        }

        public static IJavaObject Find(IntPtr handle)
        {
            return handle != IntPtr.Zero && Peers.TryGetValue(handle, out var weak) && weak.TryGetTarget(out var peer) ? peer : null;
        }
    }
}

namespace Java.Lang
{
    [Register("java/lang/Object", DoNotGenerateAcw = true)]
    public partial class Object : IJavaObject, IJavaPeerable
    {
        private static readonly JniPeerMembers _members = new XAPeerMembers("java/lang/Object", typeof(Object));

        public Object()
        {
            SetHandle(JavaVM.NewHandle(), JniHandleOwnership.DoNotTransfer);
        }

        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
            if (handle != IntPtr.Zero) SetHandle(handle, transfer);
        }

        public IntPtr Handle { get; private set; }

        public bool IsDisposed { get; private set; }

        public virtual JniPeerMembers JniPeerMembers => _members;

        protected virtual IntPtr ThresholdClass => JniPeerMembers.JniPeerType.PeerReference.Handle;

        protected virtual Type ThresholdType => JniPeerMembers.ManagedPeerType;

        protected void SetHandle(IntPtr value, JniHandleOwnership transfer)
        {
            // The transfer argument is ignored here, while Mono.Android uses it to decide whether
            // to create a global reference and free the one it was given.
            Handle = value;
            JavaPeers.Add(this);
        }

        public static IJavaObject PeekObject(IntPtr handle) => JavaPeers.Find(handle);

        public static T GetObject<T>(IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
        {
            // Gives null when no live peer is registered for the handle, whereas Mono.Android
            // creates a new managed wrapper for the Java object.
            return JavaPeers.Find(handle) as T;
        }

        public static T GetObject<T>(IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject => GetObject<T>(handle, transfer);

        public static Object GetObject(IntPtr handle, JniHandleOwnership transfer) => GetObject<Object>(handle, transfer);

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only the flag is set here: Handle keeps its value and the peer stays findable,
            // whereas Mono.Android releases the Java reference and zeroes Handle.
            IsDisposed = true;
        }

        public override string ToString() => base.ToString();

        public static implicit operator Object(string value) => value == null ? null : new String(value);

        public static implicit operator Object(int value) => new Integer(value);

        public static implicit operator Object(bool value) => new Boolean(value);

        public static implicit operator Object(long value) => new Long(value);

        public static implicit operator Object(double value) => new Double(value);

        public static implicit operator Object(Object[] value) => value == null ? null : new Boxed<Object[]>(value);

        public static explicit operator int(Object value) => (int)Number(value);

        public static explicit operator long(Object value) => (long)Number(value);

        public static explicit operator float(Object value) => (float)Number(value);

        public static explicit operator double(Object value) => Number(value);

        public static explicit operator bool(Object value) => bool.Parse(value.ToString());

        private static double Number(Object value) => double.Parse(value.ToString(), global::System.Globalization.CultureInfo.InvariantCulture);
    }

    [Register("java/lang/Throwable", DoNotGenerateAcw = true)]
    public partial class Throwable : System.Exception, IJavaObject, IJavaPeerable
    {
        private static readonly JniPeerMembers _members = new XAPeerMembers("java/lang/Throwable", typeof(Throwable));

        public Throwable() : this((string)null) { }

        public Throwable(string message) : this(message, null) { }

        public Throwable(string message, Throwable cause) : base(message, cause)
        {
            SetHandle(JavaVM.NewHandle(), JniHandleOwnership.DoNotTransfer);
        }

        public Throwable(IntPtr handle, JniHandleOwnership transfer)
        {
            if (handle != IntPtr.Zero) SetHandle(handle, transfer);
        }

        public IntPtr Handle { get; private set; }

        public virtual JniPeerMembers JniPeerMembers => _members;

        protected virtual IntPtr ThresholdClass => JniPeerMembers.JniPeerType.PeerReference.Handle;

        protected virtual Type ThresholdType => JniPeerMembers.ManagedPeerType;

        public Throwable Cause => InnerException as Throwable;

        public virtual string LocalizedMessage => Message;

        protected void SetHandle(IntPtr value, JniHandleOwnership transfer)
        {
            Handle = value;
            JavaPeers.Add(this);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Does nothing here, whereas Mono.Android's Throwable.Dispose releases the Java reference.
        /// </summary>
        protected virtual void Dispose(bool disposing) { }
    }
}
