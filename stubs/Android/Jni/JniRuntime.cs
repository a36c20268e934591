// Stand-in for the Java VM behind Mono.Android's JNI layer (JNIEnv, JValue, JNINativeWrapper, the Java
// collection adapters). There is no JVM here: each call a binding makes is recorded in JniCallLog
// (class, method, signature, arguments) and answered with a default (null handle, 0, false, "").
// Strings and arrays handed to the VM are kept in a handle table so they can be read back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

namespace Android.Runtime
{
    public sealed record JniCall(string ClassName, string Method, string Signature, object[] Arguments);

    public static class JniCallLog
    {
        private static readonly List<JniCall> Calls = new List<JniCall>();

        public static IReadOnlyList<JniCall> Entries
        {
            get { lock (Calls) return Calls.ToArray(); }
        }

        public static void Clear()
        {
            lock (Calls) Calls.Clear();
        }

        internal static void Add(string className, string method, string signature, object[] arguments)
        {
            lock (Calls) Calls.Add(new JniCall(className, method, signature, arguments));
        }
    }

    /// <summary>The VM's side: handles for strings, arrays and classes it was given, and default answers.</summary>
    internal static class JavaVM
    {
        private static long nextHandle = 0x1000;
        private static readonly Dictionary<IntPtr, object> Values = new Dictionary<IntPtr, object>();
        private static readonly Dictionary<string, IntPtr> Classes = new Dictionary<string, IntPtr>();
        private static readonly List<(string ClassName, string Name, string Signature)> Methods = new List<(string, string, string)>();

        public static IntPtr NewHandle() => new IntPtr(Interlocked.Increment(ref nextHandle));

        public static IntPtr Put(object value)
        {
            if (value == null) return IntPtr.Zero;
            var handle = NewHandle();
            lock (Values) Values[handle] = value;
            return handle;
        }

        public static object Get(IntPtr handle)
        {
            lock (Values) return Values.TryGetValue(handle, out var value) ? value : null;
        }

        /// <summary>Drops a string or array reference; class references stay for the life of the VM.</summary>
        public static void Release(IntPtr handle)
        {
            lock (Values)
            {
                if (Values.TryGetValue(handle, out var value) && !(value is JavaClassName)) Values.Remove(handle);
            }
        }

        public static IntPtr Class(string jniName)
        {
            lock (Classes)
            {
                if (!Classes.TryGetValue(jniName, out var handle))
                {
                    Classes[jniName] = handle = Put(new JavaClassName(jniName));
                }
                return handle;
            }
        }

        public static string ClassName(IntPtr classHandle) => (Get(classHandle) as JavaClassName)?.Name;

        public static IntPtr Method(string className, string name, string signature)
        {
            lock (Methods)
            {
                Methods.Add((className, name, signature));
                return new IntPtr(Methods.Count);
            }
        }

        public static (string ClassName, string Name, string Signature) Method(IntPtr id)
        {
            lock (Methods) return id.ToInt64() > 0 && id.ToInt64() <= Methods.Count ? Methods[(int)id.ToInt64() - 1] : (null, null, null);
        }

        /// <summary>What a handle stands for in the log: the string, array or peer it names.</summary>
        public static object Describe(IntPtr handle)
        {
            if (handle == IntPtr.Zero) return null;
            return Get(handle) ?? (object)Java.Lang.Object.PeekObject(handle) ?? handle;
        }

        /// <summary>The parameter kinds of a JNI signature: 'L' for references and arrays, else the primitive letter.</summary>
        public static List<char> Parameters(string signature)
        {
            var kinds = new List<char>();
            if (string.IsNullOrEmpty(signature) || signature[0] != '(') return kinds;
            for (int i = 1; i < signature.Length && signature[i] != ')'; i++)
            {
                char c = signature[i];
                bool array = false;
                while (c == '[') { array = true; c = signature[++i]; }
                if (c == 'L') i = signature.IndexOf(';', i);
                kinds.Add(array ? 'L' : c);
            }
            return kinds;
        }

        public static string ReturnType(string signature)
        {
            int close = signature?.IndexOf(')') ?? -1;
            return close < 0 ? "V" : signature.Substring(close + 1);
        }

        public static unsafe object[] Arguments(string signature, JValue* args)
        {
            var kinds = Parameters(signature);
            var result = new object[kinds.Count];
            for (int i = 0; args != null && i < kinds.Count; i++)
            {
                result[i] = Read(kinds[i], args[i].Z, args[i].I, args[i].J, args[i].F, args[i].D, args[i].L);
            }
            return result;
        }

        public static unsafe object[] Arguments(string signature, Java.Interop.JniArgumentValue* args)
        {
            var kinds = Parameters(signature);
            var result = new object[kinds.Count];
            for (int i = 0; args != null && i < kinds.Count; i++)
            {
                result[i] = Read(kinds[i], args[i].z, args[i].i, args[i].j, args[i].f, args[i].d, args[i].l);
            }
            return result;
        }

        private static object Read(char kind, byte z, int i, long j, float f, double d, IntPtr l) => kind switch
        {
            'Z' => z != 0,
            'B' or 'C' or 'S' or 'I' => i,
            'J' => j,
            'F' => f,
            'D' => d,
            _ => Describe(l),
        };

        /// <summary>Records a call and gives the default reference for its return type (an empty string for String).</summary>
        public static IntPtr Call(string className, string name, string signature, object[] arguments)
        {
            JniCallLog.Add(className, name, signature, arguments);
            return ReturnType(signature) == "Ljava/lang/String;" ? Put(string.Empty) : IntPtr.Zero;
        }

        public static string ClassOf(IntPtr instance)
        {
            var peer = Java.Lang.Object.PeekObject(instance);
            if (peer == null) return "java/lang/Object";
            for (var type = peer.GetType(); type != null; type = type.BaseType)
            {
                var register = (RegisterAttribute)Attribute.GetCustomAttribute(type, typeof(RegisterAttribute), false);
                if (register != null) return register.Name;
            }
            return "java/lang/Object";
        }

        private sealed record JavaClassName(string Name);
    }

    [StructLayout(LayoutKind.Explicit)]
    public struct JValue
    {
        [FieldOffset(0)] internal byte Z;
        [FieldOffset(0)] internal int I;
        [FieldOffset(0)] internal long J;
        [FieldOffset(0)] internal float F;
        [FieldOffset(0)] internal double D;
        [FieldOffset(0)] internal IntPtr L;

        public JValue(bool value) : this() { Z = value ? (byte)1 : (byte)0; }
        public JValue(int value) : this() { I = value; }
        public JValue(long value) : this() { J = value; }
        public JValue(float value) : this() { F = value; }
        public JValue(double value) : this() { D = value; }
        public JValue(IntPtr value) : this() { L = value; }
        public JValue(IJavaObject value) : this() { L = value?.Handle ?? IntPtr.Zero; }
    }

    public static class JNINativeWrapper
    {
        /// <summary>
        /// Returns the delegate unwrapped; Mono.Android wraps it so that a managed exception thrown
        /// during a call from Java goes to the runtime's unhandled-exception handling.
        /// </summary>
        public static Delegate CreateDelegate(Delegate dlg) => dlg;
    }

    public static unsafe class JNIEnv
    {
        /// <summary>
        /// Never fails here, and GetMethodID below never fails either, appending a new id on every
        /// lookup even for a name and signature already seen; a JVM gives one id per method and
        /// throws for an unknown class or method.
        /// </summary>
        public static IntPtr FindClass(string className) => JavaVM.Class(className.Replace('.', '/'));

        /// <summary>
        /// A handle with no managed peer, including one made by NewString or NewArray, is reported
        /// as java/lang/Object here; a JVM reports its real class, such as java.lang.String.
        /// </summary>
        public static IntPtr GetObjectClass(IntPtr jobject) => JavaVM.Class(JavaVM.ClassOf(jobject));

        public static string GetClassNameFromInstance(IntPtr jobject) => JavaVM.ClassOf(jobject).Replace('/', '.');

        /// <summary>
        /// Always true in this stub; JNI checks the object's class against jclass.
        /// </summary>
        public static bool IsInstanceOf(IntPtr jobject, IntPtr jclass) => true;

        public static IntPtr GetMethodID(IntPtr jclass, string name, string signature) => JavaVM.Method(JavaVM.ClassName(jclass), name, signature);

        public static IntPtr GetStaticMethodID(IntPtr jclass, string name, string signature) => GetMethodID(jclass, name, signature);

        /// <summary>
        /// Returns the same handle rather than a new reference, so deleting the global ref also
        /// drops a string or array that the local handle still names; in JNI each reference is
        /// deleted on its own.
        /// </summary>
        public static IntPtr NewGlobalRef(IntPtr jobject) => jobject;

        public static void DeleteGlobalRef(IntPtr jobject) => JavaVM.Release(jobject);

        public static void DeleteLocalRef(IntPtr jobject) => JavaVM.Release(jobject);

        public static IntPtr NewString(string text) => JavaVM.Put(text);

        public static string GetString(IntPtr value, JniHandleOwnership transfer)
        {
            var o = JavaVM.Get(value);
            if (transfer == JniHandleOwnership.TransferLocalRef) JavaVM.Release(value);
            return o as string ?? (o == null ? (Java.Lang.Object.PeekObject(value) as Java.Lang.ICharSequence)?.ToString() : null);
        }

        public static IntPtr ToLocalJniHandle(IJavaObject value) => value?.Handle ?? IntPtr.Zero;

        public static IntPtr ToLocalJniHandle(object value) => value switch
        {
            null => IntPtr.Zero,
            IJavaObject peer => peer.Handle,
            _ => JavaVM.Put(value),
        };

        public static IntPtr StartCreateInstance(string jniClassName, string signature, params JValue[] args)
        {
            var handle = JavaVM.NewHandle();
            fixed (JValue* a = args)
            {
                JniCallLog.Add(jniClassName, "<init>", signature, JavaVM.Arguments(signature, a));
            }
            return handle;
        }

        public static void FinishCreateInstance(IntPtr instance, string signature, params JValue[] args) { }

        private static IntPtr Invoke(IntPtr instance, IntPtr method, JValue* args)
        {
            var (className, name, signature) = JavaVM.Method(method);
            return JavaVM.Call(className ?? JavaVM.ClassOf(instance), name, signature, JavaVM.Arguments(signature, args));
        }

        public static void CallVoidMethod(IntPtr jobject, IntPtr jmethod, JValue* args) => Invoke(jobject, jmethod, args);
        public static void CallVoidMethod(IntPtr jobject, IntPtr jmethod) => Invoke(jobject, jmethod, null);
        public static IntPtr CallObjectMethod(IntPtr jobject, IntPtr jmethod, JValue* args) => Invoke(jobject, jmethod, args);
        public static IntPtr CallObjectMethod(IntPtr jobject, IntPtr jmethod) => Invoke(jobject, jmethod, null);
        public static bool CallBooleanMethod(IntPtr jobject, IntPtr jmethod, JValue* args) { Invoke(jobject, jmethod, args); return false; }
        public static bool CallBooleanMethod(IntPtr jobject, IntPtr jmethod) => CallBooleanMethod(jobject, jmethod, null);
        public static int CallIntMethod(IntPtr jobject, IntPtr jmethod, JValue* args) { Invoke(jobject, jmethod, args); return 0; }
        public static int CallIntMethod(IntPtr jobject, IntPtr jmethod) => CallIntMethod(jobject, jmethod, null);
        public static long CallLongMethod(IntPtr jobject, IntPtr jmethod, JValue* args) { Invoke(jobject, jmethod, args); return 0; }
        public static long CallLongMethod(IntPtr jobject, IntPtr jmethod) => CallLongMethod(jobject, jmethod, null);

        public static IntPtr NewArray<T>(T[] array) => array == null ? IntPtr.Zero : JavaVM.Put(array.Clone());

        public static void CopyArray<T>(IntPtr src, T[] dest)
        {
            if (JavaVM.Get(src) is Array source && dest != null)
            {
                Array.Copy(source, dest, Math.Min(source.Length, dest.Length));
            }
        }

        public static void CopyArray<T>(T[] src, IntPtr dest)
        {
            if (JavaVM.Get(dest) is Array target && src != null)
            {
                Array.Copy(src, target, Math.Min(src.Length, target.Length));
            }
        }

        public static Array GetArray(IntPtr array, JniHandleOwnership transfer, Type elementType)
        {
            if (!(JavaVM.Get(array) is Array source)) return null;
            if (transfer == JniHandleOwnership.TransferLocalRef) JavaVM.Release(array);
            var result = Array.CreateInstance(elementType, source.Length);
            Array.Copy(source, result, source.Length);
            return result;
        }

        public static T[] GetArray<T>(IntPtr array) => (T[])GetArray(array, JniHandleOwnership.DoNotTransfer, typeof(T));
    }

    /// <summary>Java collections as the VM sees them: a handle to a managed copy.</summary>
    public static partial class JavaList
    {
        public static IList FromJniHandle(IntPtr handle, JniHandleOwnership transfer) => JavaVM.Get(handle) as IList;
        public static IntPtr ToLocalJniHandle(IList items) => items == null ? IntPtr.Zero : JavaVM.Put(items);
    }

    public static partial class JavaList<T>
    {
        public static IList<T> FromJniHandle(IntPtr handle, JniHandleOwnership transfer) => JavaVM.Get(handle) as IList<T>;
        public static IntPtr ToLocalJniHandle(IList<T> items) => items == null ? IntPtr.Zero : JavaVM.Put(items);
    }

    public static partial class JavaSet
    {
        public static ICollection FromJniHandle(IntPtr handle, JniHandleOwnership transfer) => JavaVM.Get(handle) as ICollection;
        public static IntPtr ToLocalJniHandle(ICollection items) => items == null ? IntPtr.Zero : JavaVM.Put(items);
    }

    public static partial class JavaSet<T>
    {
        public static ICollection<T> FromJniHandle(IntPtr handle, JniHandleOwnership transfer) => JavaVM.Get(handle) as ICollection<T>;
        public static IntPtr ToLocalJniHandle(ICollection<T> items) => items == null ? IntPtr.Zero : JavaVM.Put(items);
    }

    public static partial class JavaCollection<T>
    {
        public static ICollection<T> FromJniHandle(IntPtr handle, JniHandleOwnership transfer) => JavaVM.Get(handle) as ICollection<T>;
        public static IntPtr ToLocalJniHandle(ICollection<T> items) => items == null ? IntPtr.Zero : JavaVM.Put(items);
    }

    public static partial class JavaDictionary
    {
        public static IDictionary FromJniHandle(IntPtr handle, JniHandleOwnership transfer) => JavaVM.Get(handle) as IDictionary;
        public static IntPtr ToLocalJniHandle(IDictionary items) => items == null ? IntPtr.Zero : JavaVM.Put(items);
    }

    public static partial class JavaDictionary<K, V>
    {
        public static IDictionary<K, V> FromJniHandle(IntPtr handle, JniHandleOwnership transfer) => JavaVM.Get(handle) as IDictionary<K, V>;
        public static IntPtr ToLocalJniHandle(IDictionary<K, V> items) => items == null ? IntPtr.Zero : JavaVM.Put(items);
    }

    /// <summary>Resource id fix-up that the app's Resource designer classes call; ids are already final here.</summary>
    public static partial class ResourceIdManager
    {
        public static void UpdateIdValues() { }
    }

    public static partial class Extensions
    {
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject
        {
            return instance == null ? null : instance as TResult ?? Java.Lang.Object.GetObject<TResult>(instance.Handle, JniHandleOwnership.DoNotTransfer);
        }
    }
}
