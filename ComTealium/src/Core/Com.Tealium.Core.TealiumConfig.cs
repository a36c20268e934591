/*
 * Wraps a Java configuration object so managed code can create one and read or change its settings
 * through JNI. Each public constructor converts its arguments to JNI values, has the shared
 * peer-members table create the Java object for the matching constructor signature, binds the new
 * handle to this wrapper, and then releases the temporary local references. Each property accessor
 * forwards to one Java getter or setter, named by a "name.signature" id, and converts the returned
 * reference back to a managed string, wrapper or collection. Every call goes through the static
 * _members table, so that table must stay keyed to the same JNI class name as the Register
 * attribute on the class.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Tealium.Core {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.tealium.core']/class[@name='TealiumConfig']"
	[global::Android.Runtime.Register ("com/tealium/core/TealiumConfig", DoNotGenerateAcw=true)]
	public sealed class TealiumConfig : global::Java.Lang.Object {
		/// <summary>
		/// JNI handle of the Java class, read from the peer-members table. The "new" modifier hides
		/// the base member of the same name, so code in this assembly gets this class rather than
		/// java.lang.Object.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Gives the base Java.Lang.Object this type's member table, so operations in the base
		/// class work against this class's JNI type instead of java.lang.Object.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// ThresholdClass and ThresholdType both come from _members and give this binding's own JNI
		/// class and managed type. The class is sealed, so no subclass can report a different pair.
		/// </summary>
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

		/// <summary>
		/// Wraps an existing Java object instead of creating one. transfer tells the base
		/// constructor whether to take over and later release the given reference or to leave it
		/// with the caller.
		/// </summary>
		internal TealiumConfig (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Builds a new Java object from the four required settings. The base call with IntPtr.Zero
		/// leaves the wrapper unbound until SetHandle runs below.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Members annotated with 'RequiresUnreferencedCodeAttribute' require dynamically accessing members which may be trimmed.", Justification = "It is okay if these members are not referenced, if they are, unexpected behaviors may occur.")]
		[global::Android.Runtime.Register (".ctor", "(Landroid/app/Application;Ljava/lang/String;Ljava/lang/String;Lcom/tealium/core/Environment;)V", "")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2067:Target parameter argument does not satisfy 'DynamicallyAccessedMembersAttribute' in call to target method. The parameter of method does not have matching annotations.", Justification = "The code paths for constructors that accept Type parameters are unused")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2113:Call 'DynamicallyAccessedMemberTypes' method from the unannotated constructor. 'this' type is unknown", Justification = "The code paths for constructors that accept Type parameters are unused")]
		public unsafe TealiumConfig (global::Android.App.Application application, string accountName, string profileName, global::Com.Tealium.Core.Environment environment)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero handle here means the wrapper was already bound to a Java object before
			// this body ran. Returning early avoids creating a second Java object and losing the
			// first.
			if (Handle != IntPtr.Zero)
				return;

			// Each managed string becomes a JNI local reference, and each one is released in the
			// finally. A null string gives a zero handle, which Java receives as null.
			IntPtr native_accountName = JNIEnv.NewString (accountName);
			IntPtr native_profileName = JNIEnv.NewString (profileName);

			try {
				// This JNI signature picks which Java constructor overload runs: Application, two
				// Strings and an Environment, returning void. Its parameter order and types must
				// match the __args slots one for one.
				const string __id = "(Landroid/app/Application;Ljava/lang/String;Ljava/lang/String;Lcom/tealium/core/Environment;)V";
				// Holds one JniArgumentValue per Java parameter on the stack, so there is nothing
				// to free afterwards. The count of 4 must equal the number of parameters in __id.
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [4];
				// A null managed argument becomes a zero handle, which the Java constructor sees
				// as null. The cast to Java.Lang.Object is what exposes the wrapper's Handle.
				__args [0] = new JniArgumentValue ((application == null) ? IntPtr.Zero : ((global::Java.Lang.Object) application).Handle);
				__args [1] = new JniArgumentValue (native_accountName);
				__args [2] = new JniArgumentValue (native_profileName);
				__args [3] = new JniArgumentValue ((environment == null) ? IntPtr.Zero : ((global::Java.Lang.Object) environment).Handle);
				// Passing GetType() tells the peer layer which managed type is being built. The
				// call returns a reference to the new Java object.
				var __r = _members.InstanceMethods.StartCreateInstance (__id, GetType (), __args);
				// With TransferLocalRef the wrapper takes over that reference, so it is not among
				// the references deleted in the finally. From this line on, Handle is non-zero.
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				// Finishes construction for the same signature and arguments. It must come after
				// SetHandle because it receives this, which is bound only from that point.
				_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
			} finally {
				// Local references are a limited per-thread resource. The Java constructor has
				// already used these strings, so they are released whether construction succeeded
				// or threw.
				JNIEnv.DeleteLocalRef (native_accountName);
				JNIEnv.DeleteLocalRef (native_profileName);
				// Keeps the managed wrappers reachable until the JNI call has returned. Otherwise
				// a collection during the call could finalize them and release the handles that
				// are stored only as raw values in __args.
				GC.KeepAlive (application);
				GC.KeepAlive (environment);
			}
		}

		/// <summary>
		/// Follows the same sequence as the four-argument constructor and adds dataSourceId as a
		/// fifth String. The signature and the number of __args slots grow together.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Members annotated with 'RequiresUnreferencedCodeAttribute' require dynamically accessing members which may be trimmed.", Justification = "It is okay if these members are not referenced, if they are, unexpected behaviors may occur.")]
		[global::Android.Runtime.Register (".ctor", "(Landroid/app/Application;Ljava/lang/String;Ljava/lang/String;Lcom/tealium/core/Environment;Ljava/lang/String;)V", "")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2067:Target parameter argument does not satisfy 'DynamicallyAccessedMembersAttribute' in call to target method. The parameter of method does not have matching annotations.", Justification = "The code paths for constructors that accept Type parameters are unused")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2113:Call 'DynamicallyAccessedMemberTypes' method from the unannotated constructor. 'this' type is unknown", Justification = "The code paths for constructors that accept Type parameters are unused")]
		public unsafe TealiumConfig (global::Android.App.Application application, string accountName, string profileName, global::Com.Tealium.Core.Environment environment, string dataSourceId)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			IntPtr native_accountName = JNIEnv.NewString (accountName);
			IntPtr native_profileName = JNIEnv.NewString (profileName);
			// dataSourceId gets its own local reference and its own DeleteLocalRef in the finally.
			// A null dataSourceId reaches Java as null.
			IntPtr native_dataSourceId = JNIEnv.NewString (dataSourceId);

			try {
				const string __id = "(Landroid/app/Application;Ljava/lang/String;Ljava/lang/String;Lcom/tealium/core/Environment;Ljava/lang/String;)V";
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [5];
				__args [0] = new JniArgumentValue ((application == null) ? IntPtr.Zero : ((global::Java.Lang.Object) application).Handle);
				__args [1] = new JniArgumentValue (native_accountName);
				__args [2] = new JniArgumentValue (native_profileName);
				__args [3] = new JniArgumentValue ((environment == null) ? IntPtr.Zero : ((global::Java.Lang.Object) environment).Handle);
				// Slot 4 must hold the dataSourceId string, to match the fifth entry,
				// Ljava/lang/String;, in __id.
				__args [4] = new JniArgumentValue (native_dataSourceId);
				var __r = _members.InstanceMethods.StartCreateInstance (__id, GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_accountName);
				JNIEnv.DeleteLocalRef (native_profileName);
				JNIEnv.DeleteLocalRef (native_dataSourceId);
				GC.KeepAlive (application);
				GC.KeepAlive (environment);
			}
		}

		/// <summary>
		/// Adds collectors as a java.util.Set. Each wider constructor that follows appends one more
		/// Set parameter to the previous signature.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Members annotated with 'RequiresUnreferencedCodeAttribute' require dynamically accessing members which may be trimmed.", Justification = "It is okay if these members are not referenced, if they are, unexpected behaviors may occur.")]
		[global::Android.Runtime.Register (".ctor", "(Landroid/app/Application;Ljava/lang/String;Ljava/lang/String;Lcom/tealium/core/Environment;Ljava/lang/String;Ljava/util/Set;)V", "")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2067:Target parameter argument does not satisfy 'DynamicallyAccessedMembersAttribute' in call to target method. The parameter of method does not have matching annotations.", Justification = "The code paths for constructors that accept Type parameters are unused")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2113:Call 'DynamicallyAccessedMemberTypes' method from the unannotated constructor. 'this' type is unknown", Justification = "The code paths for constructors that accept Type parameters are unused")]
		public unsafe TealiumConfig (global::Android.App.Application application, string accountName, string profileName, global::Com.Tealium.Core.Environment environment, string dataSourceId, global::System.Collections.Generic.ICollection<global::Com.Tealium.Core.ICollectorFactory> collectors)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			IntPtr native_accountName = JNIEnv.NewString (accountName);
			IntPtr native_profileName = JNIEnv.NewString (profileName);
			IntPtr native_dataSourceId = JNIEnv.NewString (dataSourceId);
			// Converts the managed collection to a local reference to a Java Set of collector
			// factories. Like the strings, that reference is deleted in the finally.
			IntPtr native_collectors = JavaSet<global::Com.Tealium.Core.ICollectorFactory>.ToLocalJniHandle (collectors);

			try {
				const string __id = "(Landroid/app/Application;Ljava/lang/String;Ljava/lang/String;Lcom/tealium/core/Environment;Ljava/lang/String;Ljava/util/Set;)V";
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [6];
				__args [0] = new JniArgumentValue ((application == null) ? IntPtr.Zero : ((global::Java.Lang.Object) application).Handle);
				__args [1] = new JniArgumentValue (native_accountName);
				__args [2] = new JniArgumentValue (native_profileName);
				__args [3] = new JniArgumentValue ((environment == null) ? IntPtr.Zero : ((global::Java.Lang.Object) environment).Handle);
				__args [4] = new JniArgumentValue (native_dataSourceId);
				__args [5] = new JniArgumentValue (native_collectors);
				var __r = _members.InstanceMethods.StartCreateInstance (__id, GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_accountName);
				JNIEnv.DeleteLocalRef (native_profileName);
				JNIEnv.DeleteLocalRef (native_dataSourceId);
				JNIEnv.DeleteLocalRef (native_collectors);
				GC.KeepAlive (application);
				GC.KeepAlive (environment);
				// Besides the reference-typed wrappers, the managed collection itself is kept
				// alive until the Java constructor returns.
				GC.KeepAlive (collectors);
			}
		}

		/// <summary>
		/// Adds dispatchers as a second Set. The two Sets are passed in the order collectors, then
		/// dispatchers, matching the two Ljava/util/Set; entries in __id.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Members annotated with 'RequiresUnreferencedCodeAttribute' require dynamically accessing members which may be trimmed.", Justification = "It is okay if these members are not referenced, if they are, unexpected behaviors may occur.")]
		[global::Android.Runtime.Register (".ctor", "(Landroid/app/Application;Ljava/lang/String;Ljava/lang/String;Lcom/tealium/core/Environment;Ljava/lang/String;Ljava/util/Set;Ljava/util/Set;)V", "")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2067:Target parameter argument does not satisfy 'DynamicallyAccessedMembersAttribute' in call to target method. The parameter of method does not have matching annotations.", Justification = "The code paths for constructors that accept Type parameters are unused")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2113:Call 'DynamicallyAccessedMemberTypes' method from the unannotated constructor. 'this' type is unknown", Justification = "The code paths for constructors that accept Type parameters are unused")]
		public unsafe TealiumConfig (global::Android.App.Application application, string accountName, string profileName, global::Com.Tealium.Core.Environment environment, string dataSourceId, global::System.Collections.Generic.ICollection<global::Com.Tealium.Core.ICollectorFactory> collectors, global::System.Collections.Generic.ICollection<global::Com.Tealium.Core.IDispatcherFactory> dispatchers)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			IntPtr native_accountName = JNIEnv.NewString (accountName);
			IntPtr native_profileName = JNIEnv.NewString (profileName);
			IntPtr native_dataSourceId = JNIEnv.NewString (dataSourceId);
			IntPtr native_collectors = JavaSet<global::Com.Tealium.Core.ICollectorFactory>.ToLocalJniHandle (collectors);
			// Each Set is converted with its own element type. Swapping collectors and dispatchers
			// would still compile, because both become IntPtr, but Java would receive sets of the
			// wrong factory type.
			IntPtr native_dispatchers = JavaSet<global::Com.Tealium.Core.IDispatcherFactory>.ToLocalJniHandle (dispatchers);

			try {
				const string __id = "(Landroid/app/Application;Ljava/lang/String;Ljava/lang/String;Lcom/tealium/core/Environment;Ljava/lang/String;Ljava/util/Set;Ljava/util/Set;)V";
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [7];
				__args [0] = new JniArgumentValue ((application == null) ? IntPtr.Zero : ((global::Java.Lang.Object) application).Handle);
				__args [1] = new JniArgumentValue (native_accountName);
				__args [2] = new JniArgumentValue (native_profileName);
				__args [3] = new JniArgumentValue ((environment == null) ? IntPtr.Zero : ((global::Java.Lang.Object) environment).Handle);
				__args [4] = new JniArgumentValue (native_dataSourceId);
				__args [5] = new JniArgumentValue (native_collectors);
				__args [6] = new JniArgumentValue (native_dispatchers);
				var __r = _members.InstanceMethods.StartCreateInstance (__id, GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_accountName);
				JNIEnv.DeleteLocalRef (native_profileName);
				JNIEnv.DeleteLocalRef (native_dataSourceId);
				JNIEnv.DeleteLocalRef (native_collectors);
				JNIEnv.DeleteLocalRef (native_dispatchers);
				GC.KeepAlive (application);
				GC.KeepAlive (environment);
				GC.KeepAlive (collectors);
				GC.KeepAlive (dispatchers);
			}
		}

		/// <summary>
		/// The widest typed constructor. It takes all three factory Sets, in the order collectors,
		/// dispatchers, modules.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Members annotated with 'RequiresUnreferencedCodeAttribute' require dynamically accessing members which may be trimmed.", Justification = "It is okay if these members are not referenced, if they are, unexpected behaviors may occur.")]
		[global::Android.Runtime.Register (".ctor", "(Landroid/app/Application;Ljava/lang/String;Ljava/lang/String;Lcom/tealium/core/Environment;Ljava/lang/String;Ljava/util/Set;Ljava/util/Set;Ljava/util/Set;)V", "")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2067:Target parameter argument does not satisfy 'DynamicallyAccessedMembersAttribute' in call to target method. The parameter of method does not have matching annotations.", Justification = "The code paths for constructors that accept Type parameters are unused")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2113:Call 'DynamicallyAccessedMemberTypes' method from the unannotated constructor. 'this' type is unknown", Justification = "The code paths for constructors that accept Type parameters are unused")]
		public unsafe TealiumConfig (global::Android.App.Application application, string accountName, string profileName, global::Com.Tealium.Core.Environment environment, string dataSourceId, global::System.Collections.Generic.ICollection<global::Com.Tealium.Core.ICollectorFactory> collectors, global::System.Collections.Generic.ICollection<global::Com.Tealium.Core.IDispatcherFactory> dispatchers, global::System.Collections.Generic.ICollection<global::Com.Tealium.Core.IModuleFactory> modules)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			IntPtr native_accountName = JNIEnv.NewString (accountName);
			IntPtr native_profileName = JNIEnv.NewString (profileName);
			IntPtr native_dataSourceId = JNIEnv.NewString (dataSourceId);
			IntPtr native_collectors = JavaSet<global::Com.Tealium.Core.ICollectorFactory>.ToLocalJniHandle (collectors);
			IntPtr native_dispatchers = JavaSet<global::Com.Tealium.Core.IDispatcherFactory>.ToLocalJniHandle (dispatchers);
			IntPtr native_modules = JavaSet<global::Com.Tealium.Core.IModuleFactory>.ToLocalJniHandle (modules);

			try {
				const string __id = "(Landroid/app/Application;Ljava/lang/String;Ljava/lang/String;Lcom/tealium/core/Environment;Ljava/lang/String;Ljava/util/Set;Ljava/util/Set;Ljava/util/Set;)V";
				// Eight slots: the four base settings, then dataSourceId, then the three Sets,
				// with modules last at index 7.
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [8];
				__args [0] = new JniArgumentValue ((application == null) ? IntPtr.Zero : ((global::Java.Lang.Object) application).Handle);
				__args [1] = new JniArgumentValue (native_accountName);
				__args [2] = new JniArgumentValue (native_profileName);
				__args [3] = new JniArgumentValue ((environment == null) ? IntPtr.Zero : ((global::Java.Lang.Object) environment).Handle);
				__args [4] = new JniArgumentValue (native_dataSourceId);
				__args [5] = new JniArgumentValue (native_collectors);
				__args [6] = new JniArgumentValue (native_dispatchers);
				__args [7] = new JniArgumentValue (native_modules);
				var __r = _members.InstanceMethods.StartCreateInstance (__id, GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_accountName);
				JNIEnv.DeleteLocalRef (native_profileName);
				JNIEnv.DeleteLocalRef (native_dataSourceId);
				JNIEnv.DeleteLocalRef (native_collectors);
				JNIEnv.DeleteLocalRef (native_dispatchers);
				JNIEnv.DeleteLocalRef (native_modules);
				GC.KeepAlive (application);
				GC.KeepAlive (environment);
				GC.KeepAlive (collectors);
				GC.KeepAlive (dispatchers);
				GC.KeepAlive (modules);
			}
		}

		/// <summary>
		/// Binds the Kotlin synthetic constructor whose signature ends in an int and a
		/// DefaultConstructorMarker. Its three collection parameters are untyped ICollection, so
		/// element types are not checked on the managed side.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Members annotated with 'RequiresUnreferencedCodeAttribute' require dynamically accessing members which may be trimmed.", Justification = "It is okay if these members are not referenced, if they are, unexpected behaviors may occur.")]
		[global::Android.Runtime.Register (".ctor", "(Landroid/app/Application;Ljava/lang/String;Ljava/lang/String;Lcom/tealium/core/Environment;Ljava/lang/String;Ljava/util/Set;Ljava/util/Set;Ljava/util/Set;ILkotlin/jvm/internal/DefaultConstructorMarker;)V", "")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2067:Target parameter argument does not satisfy 'DynamicallyAccessedMembersAttribute' in call to target method. The parameter of method does not have matching annotations.", Justification = "The code paths for constructors that accept Type parameters are unused")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2113:Call 'DynamicallyAccessedMemberTypes' method from the unannotated constructor. 'this' type is unknown", Justification = "The code paths for constructors that accept Type parameters are unused")]
		public unsafe TealiumConfig (global::Android.App.Application p0, string p1, string p2, global::Com.Tealium.Core.Environment p3, string p4, global::System.Collections.ICollection p5, global::System.Collections.ICollection p6, global::System.Collections.ICollection p7, int p8, global::Kotlin.Jvm.Internal.DefaultConstructorMarker p9)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			IntPtr native_p1 = JNIEnv.NewString (p1);
			IntPtr native_p2 = JNIEnv.NewString (p2);
			IntPtr native_p4 = JNIEnv.NewString (p4);
			// The non-generic JavaSet.ToLocalJniHandle turns each untyped collection into a Java
			// Set reference. Each of these references is deleted in the finally like the strings.
			IntPtr native_p5 = JavaSet.ToLocalJniHandle (p5);
			IntPtr native_p6 = JavaSet.ToLocalJniHandle (p6);
			IntPtr native_p7 = JavaSet.ToLocalJniHandle (p7);

			try {
				const string __id = "(Landroid/app/Application;Ljava/lang/String;Ljava/lang/String;Lcom/tealium/core/Environment;Ljava/lang/String;Ljava/util/Set;Ljava/util/Set;Ljava/util/Set;ILkotlin/jvm/internal/DefaultConstructorMarker;)V";
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [10];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue (native_p1);
				__args [2] = new JniArgumentValue (native_p2);
				__args [3] = new JniArgumentValue ((p3 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p3).Handle);
				__args [4] = new JniArgumentValue (native_p4);
				__args [5] = new JniArgumentValue (native_p5);
				__args [6] = new JniArgumentValue (native_p6);
				__args [7] = new JniArgumentValue (native_p7);
				// p8 is a plain int, so it is passed by value and needs no reference or release.
				// In Kotlin's convention for this constructor shape, the int is a bit mask marking
				// which parameters take their default values.
				__args [8] = new JniArgumentValue (p8);
				// A null p9 is sent as Java null, the same as any other null reference argument.
				__args [9] = new JniArgumentValue ((p9 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p9).Handle);
				var __r = _members.InstanceMethods.StartCreateInstance (__id, GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p1);
				JNIEnv.DeleteLocalRef (native_p2);
				JNIEnv.DeleteLocalRef (native_p4);
				JNIEnv.DeleteLocalRef (native_p5);
				JNIEnv.DeleteLocalRef (native_p6);
				JNIEnv.DeleteLocalRef (native_p7);
				// Every managed reference argument is kept alive here. That includes the three
				// collections, even though the Set references made from them were already deleted
				// above.
				GC.KeepAlive (p0);
				GC.KeepAlive (p3);
				GC.KeepAlive (p5);
				GC.KeepAlive (p6);
				GC.KeepAlive (p7);
				GC.KeepAlive (p9);
			}
		}

		/// <summary>
		/// Only a getter is bound, so the account name can be given only through a constructor. The
		/// nonvirtual invoke calls exactly the Java TealiumConfig implementation found by the id
		/// string.
		/// </summary>
		public unsafe string AccountName {
			[global::Android.Runtime.Register ("getAccountName", "()Ljava/lang/String;", "")]
			get {
				const string __id = "getAccountName.()Ljava/lang/String;";
				// The null argument pointer fits the empty parameter list in the
				// ()Ljava/lang/String; signature.
				var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
				// GetString turns the returned local reference into a managed string and, because
				// of TransferLocalRef, releases that reference. A Java null comes back as null.
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// GetObject produces a managed Application wrapper for the returned reference and takes
		/// over that reference. There is no setter.
		/// </summary>
		public unsafe global::Android.App.Application Application {
			[global::Android.Runtime.Register ("getApplication", "()Landroid/app/Application;", "")]
			get {
				const string __id = "getApplication.()Landroid/app/Application;";
				var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
				return global::Java.Lang.Object.GetObject<global::Android.App.Application> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Getter only, so the collector set can be supplied only through a constructor.
		/// FromJniHandle gives a managed ICollection over the returned Java Set and takes over its
		/// reference.
		/// </summary>
		public unsafe global::System.Collections.Generic.ICollection<global::Com.Tealium.Core.ICollectorFactory> Collectors {
			[global::Android.Runtime.Register ("getCollectors", "()Ljava/util/Set;", "")]
			get {
				const string __id = "getCollectors.()Ljava/util/Set;";
				var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
				// A zero handle from Java, meaning a null Set, is passed straight to
				// FromJniHandle, and its result is returned unchanged.
				return JavaSet<global::Com.Tealium.Core.ICollectorFactory>.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// A read/write string property. The setter converts the new value to a local reference,
		/// calls setDataSourceId, and releases the reference in the finally even if the Java call
		/// throws.
		/// </summary>
		public unsafe string DataSourceId {
			[global::Android.Runtime.Register ("getDataSourceId", "()Ljava/lang/String;", "")]
			get {
				const string __id = "getDataSourceId.()Ljava/lang/String;";
				var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
			[global::Android.Runtime.Register ("setDataSourceId", "(Ljava/lang/String;)V", "")]
			set {
				const string __id = "setDataSourceId.(Ljava/lang/String;)V";
				// Converts the string before the try, so the finally only ever releases a
				// reference that was actually created. Assigning null sends Java null.
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_value);
					_members.InstanceMethods.InvokeNonvirtualVoidMethod (__id, this, __args);
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		/// <summary>
		/// Boolean values pass straight through a JniArgumentValue. Unlike the string setters, this
		/// creates no reference, so no finally is needed.
		/// </summary>
		public unsafe bool DeepLinkTrackingEnabled {
			[global::Android.Runtime.Register ("getDeepLinkTrackingEnabled", "()Z", "")]
			get {
				const string __id = "getDeepLinkTrackingEnabled.()Z";
				return _members.InstanceMethods.InvokeNonvirtualBooleanMethod (__id, this, null);
			}
			[global::Android.Runtime.Register ("setDeepLinkTrackingEnabled", "(Z)V", "")]
			set {
				const string __id = "setDeepLinkTrackingEnabled.(Z)V";
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
				__args [0] = new JniArgumentValue (value);
				_members.InstanceMethods.InvokeNonvirtualVoidMethod (__id, this, __args);
			}
		}

		/// <summary>
		/// Like Collectors, the dispatcher set has no setter and is read through a managed
		/// ICollection over the Java Set.
		/// </summary>
		public unsafe global::System.Collections.Generic.ICollection<global::Com.Tealium.Core.IDispatcherFactory> Dispatchers {
			[global::Android.Runtime.Register ("getDispatchers", "()Ljava/util/Set;", "")]
			get {
				const string __id = "getDispatchers.()Ljava/util/Set;";
				var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
				return JavaSet<global::Com.Tealium.Core.IDispatcherFactory>.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Read-only, so the Environment supplied to the constructor cannot be changed through this
		/// wrapper.
		/// </summary>
		public unsafe global::Com.Tealium.Core.Environment Environment {
			[global::Android.Runtime.Register ("getEnvironment", "()Lcom/tealium/core/Environment;", "")]
			get {
				const string __id = "getEnvironment.()Lcom/tealium/core/Environment;";
				var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
				return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Environment> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Listeners come back as a managed IList over the returned java.util.List. There is no
		/// setter for this list.
		/// </summary>
		public unsafe global::System.Collections.Generic.IList<global::Com.Tealium.Core.Messaging.IListener> Events {
			[global::Android.Runtime.Register ("getEvents", "()Ljava/util/List;", "")]
			get {
				const string __id = "getEvents.()Ljava/util/List;";
				var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
				return JavaList<global::Com.Tealium.Core.Messaging.IListener>.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Uses the same setter pattern as DataSourceId: the value becomes a local reference, is
		/// passed to setExistingVisitorId, and is released in the finally.
		/// </summary>
		public unsafe string ExistingVisitorId {
			[global::Android.Runtime.Register ("getExistingVisitorId", "()Ljava/lang/String;", "")]
			get {
				const string __id = "getExistingVisitorId.()Ljava/lang/String;";
				var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
			[global::Android.Runtime.Register ("setExistingVisitorId", "(Ljava/lang/String;)V", "")]
			set {
				const string __id = "setExistingVisitorId.(Ljava/lang/String;)V";
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_value);
					_members.InstanceMethods.InvokeNonvirtualVoidMethod (__id, this, __args);
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		/// <summary>
		/// LogLevel is a Java object rather than a number, so the getter wraps the returned
		/// reference and the setter passes a handle.
		/// </summary>
		public unsafe global::Com.Tealium.Core.LogLevel LogLevel {
			[global::Android.Runtime.Register ("getLogLevel", "()Lcom/tealium/core/LogLevel;", "")]
			get {
				const string __id = "getLogLevel.()Lcom/tealium/core/LogLevel;";
				var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
				return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.LogLevel> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
			[global::Android.Runtime.Register ("setLogLevel", "(Lcom/tealium/core/LogLevel;)V", "")]
			set {
				const string __id = "setLogLevel.(Lcom/tealium/core/LogLevel;)V";
				// The try has no local reference to release. It exists only so that GC.KeepAlive
				// runs even when the Java call throws.
				try {
					global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
					// Passes the wrapper's own Handle rather than a new local reference, so
					// nothing has to be deleted. A null value is sent as Java null.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					_members.InstanceMethods.InvokeNonvirtualVoidMethod (__id, this, __args);
				} finally {
					// Keeps value reachable until setLogLevel returns, because only its raw handle
					// sits in __args.
					GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Getter only. The managed side has no way to replace the module set after construction.
		/// </summary>
		public unsafe global::System.Collections.Generic.ICollection<global::Com.Tealium.Core.IModuleFactory> Modules {
			[global::Android.Runtime.Register ("getModules", "()Ljava/util/Set;", "")]
			get {
				const string __id = "getModules.()Ljava/util/Set;";
				var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
				return JavaSet<global::Com.Tealium.Core.IModuleFactory>.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Options come back as an IDictionary with string keys and values typed as
		/// Java.Lang.Object, whatever their actual Java class is.
		/// </summary>
		public unsafe global::System.Collections.Generic.IDictionary<string, global::Java.Lang.Object> Options {
			[global::Android.Runtime.Register ("getOptions", "()Ljava/util/Map;", "")]
			get {
				const string __id = "getOptions.()Ljava/util/Map;";
				var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
				return JavaDictionary<string, global::Java.Lang.Object>.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// The getter wraps the returned LibrarySettings. The setter passes the wrapper's handle
		/// directly, with no local reference to release.
		/// </summary>
		public unsafe global::Com.Tealium.Core.Settings.LibrarySettings OverrideDefaultLibrarySettings {
			[global::Android.Runtime.Register ("getOverrideDefaultLibrarySettings", "()Lcom/tealium/core/settings/LibrarySettings;", "")]
			get {
				const string __id = "getOverrideDefaultLibrarySettings.()Lcom/tealium/core/settings/LibrarySettings;";
				var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
				return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Settings.LibrarySettings> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
			[global::Android.Runtime.Register ("setOverrideDefaultLibrarySettings", "(Lcom/tealium/core/settings/LibrarySettings;)V", "")]
			set {
				const string __id = "setOverrideDefaultLibrarySettings.(Lcom/tealium/core/settings/LibrarySettings;)V";
				try {
					global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
					// value.Handle is read without a cast here, unlike the LogLevel setter. The
					// null check must come first because reading Handle on null would throw.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : value.Handle);
					_members.InstanceMethods.InvokeNonvirtualVoidMethod (__id, this, __args);
				} finally {
					GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Read/write string with the same convert, call and release setter as DataSourceId, which
		/// here targets setOverrideLibrarySettingsUrl.
		/// </summary>
		public unsafe string OverrideLibrarySettingsUrl {
			[global::Android.Runtime.Register ("getOverrideLibrarySettingsUrl", "()Ljava/lang/String;", "")]
			get {
				const string __id = "getOverrideLibrarySettingsUrl.()Ljava/lang/String;";
				var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
			[global::Android.Runtime.Register ("setOverrideLibrarySettingsUrl", "(Ljava/lang/String;)V", "")]
			set {
				const string __id = "setOverrideLibrarySettingsUrl.(Ljava/lang/String;)V";
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_value);
					_members.InstanceMethods.InvokeNonvirtualVoidMethod (__id, this, __args);
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		/// <summary>
		/// Read-only like AccountName, so the profile name can be given only through a constructor.
		/// </summary>
		public unsafe string ProfileName {
			[global::Android.Runtime.Register ("getProfileName", "()Ljava/lang/String;", "")]
			get {
				const string __id = "getProfileName.()Ljava/lang/String;";
				var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Another pass-through boolean. Neither accessor creates a reference or needs
		/// GC.KeepAlive.
		/// </summary>
		public unsafe bool QrTraceEnabled {
			[global::Android.Runtime.Register ("getQrTraceEnabled", "()Z", "")]
			get {
				const string __id = "getQrTraceEnabled.()Z";
				return _members.InstanceMethods.InvokeNonvirtualBooleanMethod (__id, this, null);
			}
			[global::Android.Runtime.Register ("setQrTraceEnabled", "(Z)V", "")]
			set {
				const string __id = "setQrTraceEnabled.(Z)V";
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
				__args [0] = new JniArgumentValue (value);
				_members.InstanceMethods.InvokeNonvirtualVoidMethod (__id, this, __args);
			}
		}

		/// <summary>
		/// Returns a java.io.File wrapper built from the returned reference. There is no setter.
		/// </summary>
		public unsafe global::Java.IO.File TealiumDirectory {
			[global::Android.Runtime.Register ("getTealiumDirectory", "()Ljava/io/File;", "")]
			get {
				const string __id = "getTealiumDirectory.()Ljava/io/File;";
				var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
				return global::Java.Lang.Object.GetObject<global::Java.IO.File> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// The only list property with a setter. The getter wraps the returned Java List, and the
		/// setter converts the managed list into a local List reference.
		/// </summary>
		public unsafe global::System.Collections.Generic.IList<global::Com.Tealium.Core.Events.IEventTrigger> TimedEventTriggers {
			[global::Android.Runtime.Register ("getTimedEventTriggers", "()Ljava/util/List;", "")]
			get {
				const string __id = "getTimedEventTriggers.()Ljava/util/List;";
				var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
				return JavaList<global::Com.Tealium.Core.Events.IEventTrigger>.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
			[global::Android.Runtime.Register ("setTimedEventTriggers", "(Ljava/util/List;)V", "")]
			set {
				const string __id = "setTimedEventTriggers.(Ljava/util/List;)V";
				// Converts the list before the try. The finally then deletes that reference and
				// keeps the managed list alive until setTimedEventTriggers returns.
				IntPtr native_value = JavaList<global::Com.Tealium.Core.Events.IEventTrigger>.ToLocalJniHandle (value);
				try {
					global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_value);
					_members.InstanceMethods.InvokeNonvirtualVoidMethod (__id, this, __args);
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
					GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Pass-through boolean. The getter returns the Java result directly, and the setter passes
		/// value without any conversion.
		/// </summary>
		public unsafe bool UseRemoteLibrarySettings {
			[global::Android.Runtime.Register ("getUseRemoteLibrarySettings", "()Z", "")]
			get {
				const string __id = "getUseRemoteLibrarySettings.()Z";
				return _members.InstanceMethods.InvokeNonvirtualBooleanMethod (__id, this, null);
			}
			[global::Android.Runtime.Register ("setUseRemoteLibrarySettings", "(Z)V", "")]
			set {
				const string __id = "setUseRemoteLibrarySettings.(Z)V";
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
				__args [0] = new JniArgumentValue (value);
				_members.InstanceMethods.InvokeNonvirtualVoidMethod (__id, this, __args);
			}
		}

		/// <summary>
		/// Getter only. Dispatch validators come back as a managed ICollection over the returned
		/// Java Set.
		/// </summary>
		public unsafe global::System.Collections.Generic.ICollection<global::Com.Tealium.Core.Validation.IDispatchValidator> Validators {
			[global::Android.Runtime.Register ("getValidators", "()Ljava/util/Set;", "")]
			get {
				const string __id = "getValidators.()Ljava/util/Set;";
				var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
				return JavaSet<global::Com.Tealium.Core.Validation.IDispatchValidator>.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Read/write string following the DataSourceId pattern, with a null value sent to Java as
		/// null.
		/// </summary>
		public unsafe string VisitorIdentityKey {
			[global::Android.Runtime.Register ("getVisitorIdentityKey", "()Ljava/lang/String;", "")]
			get {
				const string __id = "getVisitorIdentityKey.()Ljava/lang/String;";
				var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
			[global::Android.Runtime.Register ("setVisitorIdentityKey", "(Ljava/lang/String;)V", "")]
			set {
				const string __id = "setVisitorIdentityKey.(Ljava/lang/String;)V";
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_value);
					_members.InstanceMethods.InvokeNonvirtualVoidMethod (__id, this, __args);
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		/// <summary>
		/// Created once, when the type is initialized. It holds the JNI class for the name given in
		/// the Register attribute and resolves the constructors and methods named by each __id
		/// string. Every member above calls through it.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/tealium/core/TealiumConfig", typeof (TealiumConfig));
	}
}
