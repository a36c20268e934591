/*
 * Lets managed code supply a dispatch filter for the Java side by subclassing. When Java calls
 * shouldDrop or shouldQueue, a registered native callback finds the managed peer and invokes the
 * virtual ShouldDrop or ShouldQueue, so a managed override decides the answer. Without an
 * override, the base methods call the Java implementation, and the threshold check in the invoke
 * helper makes that call non-virtual so it does not loop back into managed code. The public
 * constructor creates the Java object for the concrete managed type so that callbacks reach it.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using IntPtr = System.IntPtr;

using Android.Runtime;
using Java.Interop;
using Com.Tealium.Internal.Data;

namespace Com.Tealium.Library
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.tealium.library']/class[@name='DispatchValidator']"
	[global::Android.Runtime.Register ("com/tealium/library/DispatchValidator", DoNotGenerateAcw=true)]
	public abstract class DispatchValidator : global::Java.Lang.Object {
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		protected DispatchValidator (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <summary>
		/// Callback delegates, created lazily and then reused for every later registration.
		/// </summary>
		static Delegate cb_shouldDrop_Lcom_tealium_internal_data_Dispatch_;
		static Delegate cb_shouldQueue_Lcom_tealium_internal_data_Dispatch_Z;
#pragma warning disable 0169

		/// <summary>
		/// Named in ShouldDrop's Register attribute. The runtime calls it to get the delegate it
		/// binds to the Java native method.
		/// </summary>
		static Delegate GetShouldDrop_Lcom_tealium_internal_data_Dispatch_Handler ()
		{
			if (cb_shouldDrop_Lcom_tealium_internal_data_Dispatch_ is null)
				cb_shouldDrop_Lcom_tealium_internal_data_Dispatch_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_Z) n_ShouldDrop_Lcom_tealium_internal_data_Dispatch_);
			return cb_shouldDrop_Lcom_tealium_internal_data_Dispatch_;
		}

		/// <summary>
		/// Entry point for Java calls to shouldDrop. Java owns both incoming references, so both
		/// are looked up with DoNotTransfer and are not released here.
		/// </summary>
		static bool n_ShouldDrop_Lcom_tealium_internal_data_Dispatch_ (IntPtr jnienv, IntPtr native__this, IntPtr native_dispatch)
		{
			global::Com.Tealium.Library.DispatchValidator __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Library.DispatchValidator> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Com.Tealium.Internal.Data.Dispatch? dispatch = global::Java.Lang.Object.GetObject<global::Com.Tealium.Internal.Data.Dispatch> (native_dispatch, JniHandleOwnership.DoNotTransfer);
			// Virtual call, so a managed subclass's override gives the result that is returned to
			// Java.
			bool __ret = __this.ShouldDrop (dispatch);
			return __ret;
		}

		[Register ("shouldDrop", "(Lcom/tealium/internal/data/Dispatch;)Z", "GetShouldDrop_Lcom_tealium_internal_data_Dispatch_Handler")]
		protected virtual unsafe bool ShouldDrop (global::Com.Tealium.Internal.Data.Dispatch? dispatch)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null dispatch is passed to Java as a null reference.
				__args [0] = new JniArgumentValue ((dispatch == null) ? IntPtr.Zero : ((global::Java.Lang.Object) dispatch).Handle);
				// If the instance is a managed subclass, the virtual invoke helper calls the Java
				// base method non-virtually, so a subclass that calls base.ShouldDrop does not
				// recurse into itself.
				return _members.InstanceMethods.InvokeVirtualBooleanMethod ("shouldDrop.(Lcom/tealium/internal/data/Dispatch;)Z", this, __args);
			} finally {
				// Keeps the dispatch wrapper reachable until the Java call returns, so its handle
				// stays valid during the call.
				GC.KeepAlive (dispatch);
			}
		}

		static Delegate GetShouldQueue_Lcom_tealium_internal_data_Dispatch_ZHandler ()
		{
			if (cb_shouldQueue_Lcom_tealium_internal_data_Dispatch_Z is null)
				cb_shouldQueue_Lcom_tealium_internal_data_Dispatch_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLZ_Z) n_ShouldQueue_Lcom_tealium_internal_data_Dispatch_Z);
			return cb_shouldQueue_Lcom_tealium_internal_data_Dispatch_Z;
		}

		static bool n_ShouldQueue_Lcom_tealium_internal_data_Dispatch_Z (IntPtr jnienv, IntPtr native__this, IntPtr native_dispatch, bool shouldQueue)
		{
			global::Com.Tealium.Library.DispatchValidator __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Library.DispatchValidator> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Com.Tealium.Internal.Data.Dispatch? dispatch = global::Java.Lang.Object.GetObject<global::Com.Tealium.Internal.Data.Dispatch> (native_dispatch, JniHandleOwnership.DoNotTransfer);
			// Passes Java's shouldQueue flag through unchanged, and the override's return value
			// goes back to Java.
			bool __ret = __this.ShouldQueue (dispatch, shouldQueue);
			return __ret;
		}

		/// <summary>
		/// Register must keep the descriptor "(Lcom/tealium/internal/data/Dispatch;Z)Z" and this
		/// handler name together.
		/// </summary>
		[Register ("shouldQueue", "(Lcom/tealium/internal/data/Dispatch;Z)Z", "GetShouldQueue_Lcom_tealium_internal_data_Dispatch_ZHandler")]
		protected virtual unsafe bool ShouldQueue (global::Com.Tealium.Internal.Data.Dispatch? dispatch, bool shouldQueue)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue ((dispatch == null) ? IntPtr.Zero : ((global::Java.Lang.Object) dispatch).Handle);
				__args [1] = new JniArgumentValue (shouldQueue);
				return _members.InstanceMethods.InvokeVirtualBooleanMethod ("shouldQueue.(Lcom/tealium/internal/data/Dispatch;Z)Z", this, __args);
			} finally {
				GC.KeepAlive (dispatch);
			}
		}
#pragma warning restore 0169

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.tealium.library']/class[@name='DispatchValidator']/constructor[@name='DispatchValidator' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe DispatchValidator ()
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Non-zero when Java already created this object and the runtime is only attaching the
			// managed peer; in that case no second Java instance is made.
			if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
				return;

			const string __id = "()V";
			
			// Uses the runtime managed type, so a subclass gets a Java object whose calls route
			// back to that subclass.
			var __return = _members.InstanceMethods.StartCreateInstance (__id, ((object) this).GetType (), null);
			// The wrapper takes ownership of the new local reference before the constructor runs.
			SetHandle (__return.Handle, JniHandleOwnership.TransferLocalRef);
			// Runs the Java no-argument constructor on the object that was just allocated.
			_members.InstanceMethods.FinishCreateInstance (__id, this, null);
		}
		private static readonly global::Java.Interop.JniPeerMembers _members = new XAPeerMembers ("com/tealium/library/DispatchValidator", typeof (DispatchValidator));
	}
}
