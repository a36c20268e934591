// Binding types of the feedback SDK that the binding's own files and the app name but that no other file of src/ defines:
// written in the binding's form, each call going through the JNI stand-in.
using System;
using System.Collections.Generic;
using Android.Runtime;
using Java.Interop;

namespace Obvetra.Digital.Mobilesdk
{
    /// <summary>
    /// Exposes static methods of an existing Java class. DoNotGenerateAcw marks the class as a
    /// binding of that Java class, so no Java wrapper class is generated for it.
    /// </summary>
    [Register("com/obvetra/digital/mobilesdk/ObvetraDigital", DoNotGenerateAcw = true)]
    public sealed class ObvetraDigital : Java.Lang.Object
    {
        /// <summary>
        /// Every static call below shares this object, which looks up methods on the Java class by
        /// a "name.signature" id.
        /// </summary>
        static readonly JniPeerMembers _members = new XAPeerMembers("com/obvetra/digital/mobilesdk/ObvetraDigital", typeof(ObvetraDigital));

        /// <summary>
        /// The constructor is internal because the class has only static members; an instance
        /// exists only when the runtime wraps a Java reference.
        /// </summary>
        internal ObvetraDigital(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public override JniPeerMembers JniPeerMembers => _members;

        /// <summary>
        /// All static wrappers go through this method. It copies the handles into JNI argument
        /// values in the order given, which must match the parameter order in the signature inside
        /// id, and then calls the static void method.
        /// </summary>
        static unsafe void Invoke(string id, params IntPtr[] handles)
        {
            // Math.Max keeps at least one slot, so a call with no handles still gets a stack block
            // of nonzero size. Init's three handles take three slots.
            JniArgumentValue* __args = stackalloc JniArgumentValue[Math.Max(handles.Length, 1)];
            for (int i = 0; i < handles.Length; i++)
            {
                __args[i] = new JniArgumentValue(handles[i]);
            }
            _members.StaticMethods.InvokeVoidMethod(id, __args);
        }

        /// <summary>
        /// Anything that is not a Java object, including null, becomes IntPtr.Zero, which JNI
        /// receives as a Java null. Strings are not IJavaObject, so they go through
        /// JNIEnv.NewString instead.
        /// </summary>
        static IntPtr HandleOf(object value) => (value as IJavaObject)?.Handle ?? IntPtr.Zero;

        [Register("init", "(Landroid/app/Application;Ljava/lang/String;Lcom/obvetra/digital/mobilesdk/MDResultCallback;)V", "")]
        public static void Init(global::Android.App.Application p0, string p1, IMDResultCallback p2)
        {
            // NewString creates a local reference that this method owns. The reference is deleted
            // once the call returns, because local references are limited and Java no longer needs
            // the argument.
            IntPtr native_p1 = JNIEnv.NewString(p1);
            Invoke("init.(Landroid/app/Application;Ljava/lang/String;Lcom/obvetra/digital/mobilesdk/MDResultCallback;)V", HandleOf(p0), native_p1, HandleOf(p2));
            JNIEnv.DeleteLocalRef(native_p1);
        }

        [Register("setActivity", "(Landroid/app/Activity;)V", "")]
        public static void SetActivity(global::Android.App.Activity p0) => Invoke("setActivity.(Landroid/app/Activity;)V", HandleOf(p0));

        [Register("setCustomParameter", "(Ljava/lang/String;Ljava/lang/Object;)V", "")]
        public static void SetCustomParameter(string p0, Java.Lang.Object p1)
        {
            IntPtr native_p0 = JNIEnv.NewString(p0);
            Invoke("setCustomParameter.(Ljava/lang/String;Ljava/lang/Object;)V", native_p0, HandleOf(p1));
            JNIEnv.DeleteLocalRef(native_p0);
        }

        [Register("setCustomParameters", "(Ljava/util/Map;)V", "")]
        public static void SetCustomParameters(IDictionary<string, Java.Lang.Object> p0)
        {
            // Turns the dictionary into a local reference to a java.util.Map, which is released
            // after the call like the string arguments.
            IntPtr native_p0 = JavaDictionary<string, Java.Lang.Object>.ToLocalJniHandle(p0);
            Invoke("setCustomParameters.(Ljava/util/Map;)V", native_p0);
            JNIEnv.DeleteLocalRef(native_p0);
        }

        [Register("showForm", "(Ljava/lang/String;Lcom/obvetra/digital/mobilesdk/MDResultCallback;)V", "")]
        public static void ShowForm(string p0, IMDResultCallback p1)
        {
            IntPtr native_p0 = JNIEnv.NewString(p0);
            Invoke("showForm.(Ljava/lang/String;Lcom/obvetra/digital/mobilesdk/MDResultCallback;)V", native_p0, HandleOf(p1));
            JNIEnv.DeleteLocalRef(native_p0);
        }

        /// <summary>
        /// Calls whose arguments are all Java objects need no cleanup, because HandleOf passes each
        /// object's existing handle and creates no new reference.
        /// </summary>
        [Register("closeEngagement", "(Lcom/obvetra/digital/mobilesdk/MDResultCallback;)V", "")]
        public static void CloseEngagement(IMDResultCallback p0) => Invoke("closeEngagement.(Lcom/obvetra/digital/mobilesdk/MDResultCallback;)V", HandleOf(p0));

        /// <summary>
        /// The listener is an abstract class, not an interface, so a caller subclasses
        /// MDFormListener and passes an instance of the subclass.
        /// </summary>
        [Register("setFormListener", "(Lcom/obvetra/digital/mobilesdk/MDFormListener;)V", "")]
        public static void SetFormListener(MDFormListener p0) => Invoke("setFormListener.(Lcom/obvetra/digital/mobilesdk/MDFormListener;)V", HandleOf(p0));
    }

    [Register("com/obvetra/digital/mobilesdk/MDFormListener", DoNotGenerateAcw = true)]
    public abstract class MDFormListener : Java.Lang.Object
    {
        static readonly JniPeerMembers _members = new XAPeerMembers("com/obvetra/digital/mobilesdk/MDFormListener", typeof(MDFormListener));

        /// <summary>
        /// Wraps an existing Java reference, for listener objects created on the Java side.
        /// </summary>
        protected MDFormListener(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>
        /// Creates a listener from managed code in three steps that must stay in this order. The
        /// base call starts with no handle; StartCreateInstance makes the Java object for the
        /// runtime type, so a subclass is created as itself. SetHandle then takes ownership of the
        /// local reference, and FinishCreateInstance runs the Java constructor.
        /// </summary>
        protected unsafe MDFormListener() : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            var __r = _members.InstanceMethods.StartCreateInstance("()V", GetType(), null);
            SetHandle(__r.Handle, JniHandleOwnership.TransferLocalRef);
            _members.InstanceMethods.FinishCreateInstance("()V", this, null);
        }

        public override JniPeerMembers JniPeerMembers => _members;
        /// <summary>
        /// ThresholdClass and ThresholdType name the Java class and the managed type this binding
        /// stands for. The runtime uses them to tell calls on this exact type apart from calls on a
        /// managed subclass.
        /// </summary>
        protected override IntPtr ThresholdClass => _members.JniPeerType.PeerReference.Handle;
        protected override Type ThresholdType => _members.ManagedPeerType;

        /// <summary>
        /// The base bodies are empty, so any event that a subclass does not override is ignored on
        /// the managed side.
        /// </summary>
        [Register("onFormDisplayed", "(Lcom/obvetra/digital/mobilesdk/MDFormListenerData;)V", "")]
        public virtual void OnFormDisplayed(MDFormListenerData p0) { }

        [Register("onFormSubmitted", "(Lcom/obvetra/digital/mobilesdk/MDFormListenerData;)V", "")]
        public virtual void OnFormSubmitted(MDFormListenerData p0) { }
    }

    [Register("com/obvetra/digital/mobilesdk/ObvetraDigitalError", DoNotGenerateAcw = true)]
    public partial class ObvetraDigitalError : Java.Lang.Exception
    {
        static readonly JniPeerMembers _members = new XAPeerMembers("com/obvetra/digital/mobilesdk/ObvetraDigitalError", typeof(ObvetraDigitalError));

        protected ObvetraDigitalError(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public override JniPeerMembers JniPeerMembers => _members;
        protected override IntPtr ThresholdClass => _members.JniPeerType.PeerReference.Handle;
        protected override Type ThresholdType => _members.ManagedPeerType;

        /// <summary>
        /// The value is not cached: each read calls the Java getter through JNI.
        /// </summary>
        public virtual unsafe int ErrorCode
        {
            [Register("getErrorCode", "()I", "")]
            get { return _members.InstanceMethods.InvokeVirtualInt32Method("getErrorCode.()I", this, null); }
        }

        /// <summary>
        /// Replaces the exception message with the result of the Java getter. TransferLocalRef lets
        /// GetString free the local reference after converting it.
        /// </summary>
        public override unsafe string Message
        {
            [Register("getMessage", "()Ljava/lang/String;", "")]
            get { return JNIEnv.GetString(_members.InstanceMethods.InvokeVirtualObjectMethod("getMessage.()Ljava/lang/String;", this, null).Handle, JniHandleOwnership.TransferLocalRef); }
        }
    }

    [Register("com/obvetra/digital/mobilesdk/BaseFormCommunicator", DoNotGenerateAcw = true)]
    public abstract partial class BaseFormCommunicator : Java.Lang.Object
    {
        protected BaseFormCommunicator(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>
        /// Each subclass must supply IsPreviewApp, since the base class gives no default.
        /// </summary>
        protected abstract bool IsPreviewApp { get; }
    }

    [Register("com/obvetra/digital/mobilesdk/MDAppearanceMode", DoNotGenerateAcw = true)]
    public sealed partial class MDAppearanceMode : Java.Lang.Enum
    {
        /// <summary>
        /// Only the wrapping constructor exists and no constants are exposed here, so values of
        /// this Java enum come only from Java.
        /// </summary>
        internal MDAppearanceMode(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    [Register("com/obvetra/digital/mobilesdk/MDFeedbackListenerData", DoNotGenerateAcw = true)]
    public partial class MDFeedbackListenerData : Java.Lang.Object
    {
        /// <summary>
        /// Only the wrapping constructor exists, so instances come only from Java.
        /// </summary>
        protected MDFeedbackListenerData(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}
