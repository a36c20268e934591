/*
 * Wraps a Java Batching object for managed code. Each constructor creates the Java instance
 * through JNI and binds this peer to it. Every property and method then forwards to the Java
 * getter, setter or method with the matching JNI signature. All calls go through the static
 * _members table, which resolves the Java class and caches method lookups. The object carries
 * three integers: batch size, maximum queue size and expiration. Copy returns a new Java-backed
 * instance and leaves this one unchanged.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Android.Runtime;
using Java.Interop;
using Java.Lang;

namespace Com.Tealium.Core.Settings
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.tealium.core.settings']/class[@name='Batching']"
	[global::Android.Runtime.Register ("com/tealium/core/settings/Batching", DoNotGenerateAcw=true)]
	public sealed class Batching : global::Java.Lang.Object {
		/// <summary>
		/// Returns the same Java class handle that ThresholdClass exposes, taken from the shared
		/// _members table, so every instance sees one class reference.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Used when an existing Java object is wrapped: no new Java instance is created, and
		/// transfer decides whether this peer takes over the given reference.
		/// </summary>
		internal Batching (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.tealium.core.settings']/class[@name='Batching']/constructor[@name='Batching' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe Batching () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero handle means this peer is being bound to a Java object that already
			// exists. Returning here avoids creating a second Java instance and replacing the
			// handle.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// SetHandle must run before FinishCreateInstance, because the Java constructor
				// call needs this peer to already hold its reference. TransferLocalRef lets the
				// peer take over the local reference returned by StartCreateInstance.
				JniObjectReference o = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
				SetHandle (o.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			} finally {
			}
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.tealium.core.settings']/class[@name='Batching']/constructor[@name='Batching' and count(parameter)=3 and parameter[1][@type='int'] and parameter[2][@type='int'] and parameter[3][@type='int']]"
		[Register (".ctor", "(III)V", "")]
		public unsafe Batching (int batchSize, int maxQueueSize, int expiration) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			try {
				// Argument slots must follow the (III) signature order exactly: batchSize, then
				// maxQueueSize, then expiration. Swapping two would silently assign the wrong
				// field, since all three are ints.
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (batchSize);
				__args [1] = new JniArgumentValue (maxQueueSize);
				__args [2] = new JniArgumentValue (expiration);
				JniObjectReference o = _members.InstanceMethods.StartCreateInstance ("(III)V", GetType (), __args);
				SetHandle (o.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(III)V", this, __args);
			} finally {
			}
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.tealium.core.settings']/class[@name='Batching']/constructor[@name='Batching' and count(parameter)=5 and parameter[1][@type='int'] and parameter[2][@type='int'] and parameter[3][@type='int'] and parameter[4][@type='int'] and parameter[5][@type='kotlin.jvm.internal.DefaultConstructorMarker']]"
		[Register (".ctor", "(IIIILkotlin/jvm/internal/DefaultConstructorMarker;)V", "")]
		public unsafe Batching (int p0, int p1, int p2, int p3, global::Kotlin.Jvm.Internal.DefaultConstructorMarker? p4) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Mirrors Kotlin's synthetic default-argument constructor. By that convention p3 is a
			// bitmask of parameters to replace with their defaults. For example, p3 = 6 (binary
			// 110) keeps p0 and defaults p1 and p2, and p4 is normally null.
			if (Handle != IntPtr.Zero)
				return;

			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [5];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1);
				__args [2] = new JniArgumentValue (p2);
				__args [3] = new JniArgumentValue (p3);
				// A null marker is passed as a null Java reference (IntPtr.Zero).
				__args [4] = new JniArgumentValue ((p4 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p4).Handle);
				JniObjectReference o = _members.InstanceMethods.StartCreateInstance ("(IIIILkotlin/jvm/internal/DefaultConstructorMarker;)V", GetType (), __args);
				SetHandle (o.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(IIIILkotlin/jvm/internal/DefaultConstructorMarker;)V", this, __args);
			} finally {
				// Keeps p4 reachable until the JNI calls have finished, so its handle cannot be
				// released while Java is still using it.
				global::System.GC.KeepAlive (p4);
			}
		}

		/// <summary>
		/// Shared by all instances. It binds the JNI class name to this managed type and caches the
		/// method IDs used by every call below.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/tealium/core/settings/Batching", typeof (Batching));
		// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.core.settings']/class[@name='Batching']/field[@name='maxBatchSize']"
		[Register ("maxBatchSize")]
		public const int MaxBatchSize = (int) 10;

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers? JniPeerMembers {
			get { return _members; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			// Tells the runtime which Java class member lookups are resolved against; here it is
			// the class held by _members.
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.core.settings']/class[@name='Batching']/method[@name='getBatchSize' and count(parameter)=0]"
		public unsafe int BatchSize {
			[Register ("getBatchSize", "()I", "")]
			get {
				const global::System.String __id = "getBatchSize.()I";
				// A nonvirtual call is used. Because the class is sealed, no managed override can
				// exist to be bypassed.
				var __rm = _members.InstanceMethods.InvokeNonvirtualInt32Method (__id, this, null);
				return __rm;
			}
			[Register ("setBatchSize", "(I)V", "")]
			set {
				const global::System.String __id = "setBatchSize.(I)V";
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// The value is wrapped as the single int argument that the (I)V setter signature
				// expects.
				__args [0] = new JniArgumentValue (value);
				_members.InstanceMethods.InvokeNonvirtualVoidMethod (__id, this, __args);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.core.settings']/class[@name='Batching']/method[@name='getExpiration' and count(parameter)=0]"
		public unsafe int Expiration {
			[Register ("getExpiration", "()I", "")]
			get {
				const global::System.String __id = "getExpiration.()I";
				var __rm = _members.InstanceMethods.InvokeNonvirtualInt32Method (__id, this, null);
				return __rm;
			}
			[Register ("setExpiration", "(I)V", "")]
			set {
				const global::System.String __id = "setExpiration.(I)V";
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (value);
				_members.InstanceMethods.InvokeNonvirtualVoidMethod (__id, this, __args);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.core.settings']/class[@name='Batching']/method[@name='getMaxQueueSize' and count(parameter)=0]"
		public unsafe int MaxQueueSize {
			[Register ("getMaxQueueSize", "()I", "")]
			get {
				const global::System.String __id = "getMaxQueueSize.()I";
				var __rm = _members.InstanceMethods.InvokeNonvirtualInt32Method (__id, this, null);
				return __rm;
			}
			[Register ("setMaxQueueSize", "(I)V", "")]
			set {
				const global::System.String __id = "setMaxQueueSize.(I)V";
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (value);
				_members.InstanceMethods.InvokeNonvirtualVoidMethod (__id, this, __args);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.core.settings']/class[@name='Batching']/method[@name='component1' and count(parameter)=0]"
		[Register ("component1", "()I", "")]
		public unsafe int Component1 ()
		{
			// Under Kotlin's component convention, this returns the first primary-constructor
			// property as an int.
			const global::System.String __id = "component1.()I";

			var __rm = _members.InstanceMethods.InvokeNonvirtualInt32Method (__id, this, null);
			return __rm;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.core.settings']/class[@name='Batching']/method[@name='component2' and count(parameter)=0]"
		[Register ("component2", "()I", "")]
		public unsafe int Component2 ()
		{
			const global::System.String __id = "component2.()I";

			var __rm = _members.InstanceMethods.InvokeNonvirtualInt32Method (__id, this, null);
			return __rm;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.core.settings']/class[@name='Batching']/method[@name='component3' and count(parameter)=0]"
		[Register ("component3", "()I", "")]
		public unsafe int Component3 ()
		{
			const global::System.String __id = "component3.()I";

			var __rm = _members.InstanceMethods.InvokeNonvirtualInt32Method (__id, this, null);
			return __rm;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.core.settings']/class[@name='Batching']/method[@name='copy' and count(parameter)=3 and parameter[1][@type='int'] and parameter[2][@type='int'] and parameter[3][@type='int']]"
		[Register ("copy", "(III)Lcom/tealium/core/settings/Batching;", "")]
		public unsafe global::Com.Tealium.Core.Settings.Batching? Copy (int batchSize, int maxQueueSize, int expiration)
		{
			const global::System.String __id = "copy.(III)Lcom/tealium/core/settings/Batching;";
			JniArgumentValue* __args = stackalloc JniArgumentValue [3];
			__args [0] = new JniArgumentValue (batchSize);
			__args [1] = new JniArgumentValue (maxQueueSize);
			__args [2] = new JniArgumentValue (expiration);
			// Java builds a new Batching from the three values, and this instance is not modified.
			var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, __args);
			// Wraps the returned local reference in a managed peer and takes ownership of it,
			// releasing the local reference.
			return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Settings.Batching> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
		}
	}
}
