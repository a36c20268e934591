// Stand-in for Mono.Android's Java peer base types (Java.Lang.Object, Android.Runtime attributes).
// There is no JVM here: a peer's handle is a number the stand-in hands out and keeps in a table,
// so GetObject finds the managed peer of a handle.
using System;
using System.Collections.Concurrent;
using System.Threading;
using Android.Runtime;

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
}

namespace Java.Lang
{
    public partial class Object : IJavaObject
    {
        private static long nextHandle = 0x1000;
        private static readonly ConcurrentDictionary<IntPtr, WeakReference<Object>> Peers = new ConcurrentDictionary<IntPtr, WeakReference<Object>>();

        public Object()
        {
            Handle = new IntPtr(Interlocked.Increment(ref nextHandle));
            Peers[Handle] = new WeakReference<Object>(this);
        }

        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
            Handle = handle == IntPtr.Zero ? new IntPtr(Interlocked.Increment(ref nextHandle)) : handle;
            Peers[Handle] = new WeakReference<Object>(this);
        }

        public IntPtr Handle { get; private set; }

        public bool IsDisposed { get; private set; }

        public static T GetObject<T>(IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
        {
            return Peers.TryGetValue(handle, out var weak) && weak.TryGetTarget(out var peer) ? peer as T : null;
        }

        public static Object GetObject(IntPtr handle, JniHandleOwnership transfer) => GetObject<Object>(handle, transfer);

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            IsDisposed = true;
        }

        public override string ToString() => base.ToString();

        public static implicit operator Object(string value) => value == null ? null : new String(value);

        public static implicit operator Object(int value) => new Integer(value);

        public static implicit operator Object(bool value) => new Boolean(value);

        public static implicit operator Object(long value) => new Long(value);

        public static implicit operator Object(double value) => new Double(value);
    }

    /// <summary>A boxed value on the Java side.</summary>
    public class Boxed<T> : Object
    {
        public Boxed(T value) { Value = value; }
        public T Value { get; }
        public override string ToString() => Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture);
        public override bool Equals(object obj) => obj is Boxed<T> other && Equals(Value, other.Value);
        public override int GetHashCode() => Value?.GetHashCode() ?? 0;
    }

    public sealed class String : Boxed<string>
    {
        public String(string value) : base(value) { }
        public static implicit operator string(String value) => value?.Value;
    }

    public sealed class Integer : Boxed<int>
    {
        public Integer(int value) : base(value) { }
        public int IntValue() => Value;
    }

    public sealed class Long : Boxed<long>
    {
        public Long(long value) : base(value) { }
        public long LongValue() => Value;
    }

    public sealed class Boolean : Boxed<bool>
    {
        public Boolean(bool value) : base(value) { }
        public bool BooleanValue() => Value;
    }

    public sealed class Double : Boxed<double>
    {
        public Double(double value) : base(value) { }
        public double DoubleValue() => Value;
    }
}
