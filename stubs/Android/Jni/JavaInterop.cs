// Stand-in for Java.Interop's peer members (JniPeerMembers, JniObjectReference, JniArgumentValue) and
// Mono.Android's XAPeerMembers. Each method, field or constructor a binding reaches through them is
// recorded in JniCallLog and answered with a default; object creation gets a fresh handle.
using System;
using System.Runtime.InteropServices;
using Android.Runtime;

namespace Java.Interop
{
    public interface IJavaPeerable : IDisposable
    {
        JniPeerMembers JniPeerMembers { get; }
    }

    /// <summary>Names a managed method that Java (e.g. a web view's script bridge) calls.</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor, AllowMultiple = false)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute() { }
        public ExportAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    public enum JniObjectReferenceType
    {
        Invalid = 0,
        Local = 1,
        Global = 2,
        WeakGlobal = 3,
    }

    public struct JniObjectReference
    {
        public JniObjectReference(IntPtr handle, JniObjectReferenceType type = JniObjectReferenceType.Local)
        {
            Handle = handle;
            Type = type;
        }

        public IntPtr Handle { get; }
        public JniObjectReferenceType Type { get; }
        public bool IsValid => Handle != IntPtr.Zero;
    }

    [StructLayout(LayoutKind.Explicit)]
    public struct JniArgumentValue
    {
        [FieldOffset(0)] internal byte z;
        [FieldOffset(0)] internal int i;
        [FieldOffset(0)] internal long j;
        [FieldOffset(0)] internal float f;
        [FieldOffset(0)] internal double d;
        [FieldOffset(0)] internal IntPtr l;

        public JniArgumentValue(bool value) : this() { z = value ? (byte)1 : (byte)0; }
        public JniArgumentValue(sbyte value) : this() { i = value; }
        public JniArgumentValue(char value) : this() { i = value; }
        public JniArgumentValue(short value) : this() { i = value; }
        public JniArgumentValue(int value) : this() { i = value; }
        public JniArgumentValue(long value) : this() { j = value; }
        public JniArgumentValue(float value) : this() { f = value; }
        public JniArgumentValue(double value) : this() { d = value; }
        public JniArgumentValue(IntPtr value) : this() { l = value; }
        public JniArgumentValue(JniObjectReference value) : this() { l = value.Handle; }
        public JniArgumentValue(IJavaObject value) : this() { l = value?.Handle ?? IntPtr.Zero; }
    }

    public sealed class JniType
    {
        internal JniType(string name)
        {
            Name = name;
            // Any name gets a class handle here, and the same name always gets the same handle;
            // Java.Interop throws when the class cannot be found.
            PeerReference = new JniObjectReference(JavaVM.Class(name), JniObjectReferenceType.Global);
        }

        public string Name { get; }
        public JniObjectReference PeerReference { get; }
    }

    public partial class JniPeerMembers
    {
        private JniType type;

        public JniPeerMembers(string jniPeerTypeName, Type managedPeerType, bool isInterface = false)
        {
            JniPeerTypeName = jniPeerTypeName;
            ManagedPeerType = managedPeerType;
            InstanceMethods = new JniInstanceMethods(this);
            StaticMethods = new JniStaticMethods(this);
            StaticFields = new JniStaticFields(this);
            InstanceFields = new JniInstanceFields(this);
        }

        public string JniPeerTypeName { get; }
        public Type ManagedPeerType { get; }
        public JniType JniPeerType => type ??= new JniType(JniPeerTypeName);
        public JniInstanceMethods InstanceMethods { get; }
        public JniStaticMethods StaticMethods { get; }
        public JniStaticFields StaticFields { get; }
        public JniInstanceFields InstanceFields { get; }

        /// <summary>Records "name.signature" against this class; returns the default reference for the return type.</summary>
        internal unsafe JniObjectReference Record(string encodedMember, JniArgumentValue* args)
        {
            int dot = encodedMember.IndexOf('.');
            string name = dot < 0 ? encodedMember : encodedMember.Substring(0, dot);
            string signature = dot < 0 ? string.Empty : encodedMember.Substring(dot + 1);
            // A method whose signature returns java.lang.String gets a reference to an empty
            // string; every other result is a null handle. Field reads pass an encoded name with
            // no parentheses, so even a String field such as "name.Ljava/lang/String;" reads as a
            // null reference, where a JVM would return the field's value.
            return new JniObjectReference(JavaVM.Call(JniPeerTypeName, name, signature, JavaVM.Arguments(signature, args)));
        }
    }

    public sealed unsafe class JniInstanceMethods
    {
        private readonly JniPeerMembers members;

        internal JniInstanceMethods(JniPeerMembers members) { this.members = members; }

        public JniObjectReference StartCreateInstance(string constructorSignature, Type declaringType, JniArgumentValue* parameters)
        {
            // The constructor runs no Java code in this stub: it is only logged, and the handle
            // returned next names no object, so JavaVM.Get on it gives null.
            members.Record("<init>." + constructorSignature, parameters);
            return new JniObjectReference(JavaVM.NewHandle());
        }

        public void FinishCreateInstance(string constructorSignature, IJavaPeerable self, JniArgumentValue* parameters) { }

        public void InvokeVirtualVoidMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => members.Record(encodedMember, parameters);
        public void InvokeNonvirtualVoidMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => members.Record(encodedMember, parameters);
        public void InvokeAbstractVoidMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => members.Record(encodedMember, parameters);

        public JniObjectReference InvokeVirtualObjectMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => members.Record(encodedMember, parameters);
        public JniObjectReference InvokeNonvirtualObjectMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => members.Record(encodedMember, parameters);
        public JniObjectReference InvokeAbstractObjectMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => members.Record(encodedMember, parameters);

        /// <summary>
        /// Boolean, int, long and float methods answer false or 0 whatever the Java method would
        /// return, so code branching on these results always takes the false or zero path.
        /// </summary>
        public bool InvokeVirtualBooleanMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) { members.Record(encodedMember, parameters); return false; }
        public bool InvokeNonvirtualBooleanMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) { members.Record(encodedMember, parameters); return false; }
        public bool InvokeAbstractBooleanMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) { members.Record(encodedMember, parameters); return false; }

        public int InvokeVirtualInt32Method(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) { members.Record(encodedMember, parameters); return 0; }
        public int InvokeNonvirtualInt32Method(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) { members.Record(encodedMember, parameters); return 0; }
        public int InvokeAbstractInt32Method(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) { members.Record(encodedMember, parameters); return 0; }

        public long InvokeVirtualInt64Method(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) { members.Record(encodedMember, parameters); return 0; }
        public long InvokeNonvirtualInt64Method(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) { members.Record(encodedMember, parameters); return 0; }
        public long InvokeAbstractInt64Method(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) { members.Record(encodedMember, parameters); return 0; }

        public float InvokeAbstractSingleMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) { members.Record(encodedMember, parameters); return 0; }
    }

    public sealed unsafe class JniStaticMethods
    {
        private readonly JniPeerMembers members;

        internal JniStaticMethods(JniPeerMembers members) { this.members = members; }

        public void InvokeVoidMethod(string encodedMember, JniArgumentValue* parameters) => members.Record(encodedMember, parameters);
        public JniObjectReference InvokeObjectMethod(string encodedMember, JniArgumentValue* parameters) => members.Record(encodedMember, parameters);
        public bool InvokeBooleanMethod(string encodedMember, JniArgumentValue* parameters) { members.Record(encodedMember, parameters); return false; }
        public int InvokeInt32Method(string encodedMember, JniArgumentValue* parameters) { members.Record(encodedMember, parameters); return 0; }
    }

    public sealed unsafe class JniStaticFields
    {
        private readonly JniPeerMembers members;

        internal JniStaticFields(JniPeerMembers members) { this.members = members; }

        public JniObjectReference GetObjectValue(string encodedField) => members.Record(encodedField, null);
        public int GetInt32Value(string encodedField) { members.Record(encodedField, null); return 0; }
        public bool GetBooleanValue(string encodedField) { members.Record(encodedField, null); return false; }
    }

    public sealed unsafe class JniInstanceFields
    {
        private readonly JniPeerMembers members;

        internal JniInstanceFields(JniPeerMembers members) { this.members = members; }

        public JniObjectReference GetObjectValue(string encodedField, IJavaPeerable self) => members.Record(encodedField, null);
        public int GetInt32Value(string encodedField, IJavaPeerable self) { members.Record(encodedField, null); return 0; }
    }
}

namespace Android.Runtime
{
    public partial class XAPeerMembers : Java.Interop.JniPeerMembers
    {
        public XAPeerMembers(string jniPeerTypeName, Type managedPeerType) : base(jniPeerTypeName, managedPeerType) { }
        public XAPeerMembers(string jniPeerTypeName, Type managedPeerType, bool isInterface) : base(jniPeerTypeName, managedPeerType, isInterface) { }
    }
}
