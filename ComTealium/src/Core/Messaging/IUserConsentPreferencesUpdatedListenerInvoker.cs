/*
 * Wraps a Java com/tealium/core/messaging/UserConsentPreferencesUpdatedListener so managed code
 * can report new consent preferences together with a consent management policy. A static callback
 * lets Java reach a managed implementation of the same interface. The constructor checks the
 * handle and keeps a global reference to the object's class. The single outgoing method caches its
 * method ID and passes two object handles. Dispose releases the class reference.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Tealium.Core.Messaging {
	[global::Android.Runtime.Register ("com/tealium/core/messaging/UserConsentPreferencesUpdatedListener", DoNotGenerateAcw=true)]
	internal class IUserConsentPreferencesUpdatedListenerInvoker : global::Java.Lang.Object, global::Com.Tealium.Core.Messaging.IUserConsentPreferencesUpdatedListener {

		static IntPtr java_class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Set in the constructor and freed in Dispose; OnUserConsentPreferencesUpdated needs it
		/// non-zero to look up its method ID.
		/// </summary>
		IntPtr class_ref;

		public static new IUserConsentPreferencesUpdatedListener GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Messaging.IUserConsentPreferencesUpdatedListener> (handle, transfer);
		}

		/// <summary>
		/// An object that does not implement the listener interface is rejected with
		/// InvalidCastException before the base constructor runs.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.tealium.core.messaging.UserConsentPreferencesUpdatedListener"));
			return handle;
		}

		protected override void Dispose (bool disposing)
		{
			// Zeroing right after the delete means a repeated Dispose skips the delete.
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		public IUserConsentPreferencesUpdatedListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// The class reference is turned into a global one so it lasts beyond this JNI frame,
			// and the local one is freed right away.
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		static Delegate cb_onUserConsentPreferencesUpdated_Lcom_tealium_core_consent_UserConsentPreferences_Lcom_tealium_core_consent_ConsentManagementPolicy_;
#pragma warning disable 0169
		static Delegate GetOnUserConsentPreferencesUpdated_Lcom_tealium_core_consent_UserConsentPreferences_Lcom_tealium_core_consent_ConsentManagementPolicy_Handler ()
		{
			// _JniMarshal_PPLL_V matches the two-object native shape: environment, receiver,
			// preferences reference, policy reference, void return.
			if (cb_onUserConsentPreferencesUpdated_Lcom_tealium_core_consent_UserConsentPreferences_Lcom_tealium_core_consent_ConsentManagementPolicy_ == null)
				cb_onUserConsentPreferencesUpdated_Lcom_tealium_core_consent_UserConsentPreferences_Lcom_tealium_core_consent_ConsentManagementPolicy_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_OnUserConsentPreferencesUpdated_Lcom_tealium_core_consent_UserConsentPreferences_Lcom_tealium_core_consent_ConsentManagementPolicy_);
			return cb_onUserConsentPreferencesUpdated_Lcom_tealium_core_consent_UserConsentPreferences_Lcom_tealium_core_consent_ConsentManagementPolicy_;
		}

		/// <summary>
		/// All three handles are borrowed with DoNotTransfer, so the Java caller keeps ownership
		/// while the managed objects are found or created.
		/// </summary>
		static void n_OnUserConsentPreferencesUpdated_Lcom_tealium_core_consent_UserConsentPreferences_Lcom_tealium_core_consent_ConsentManagementPolicy_ (IntPtr jnienv, IntPtr native__this, IntPtr native_userConsentPreferences, IntPtr native_policy)
		{
			global::Com.Tealium.Core.Messaging.IUserConsentPreferencesUpdatedListener __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Messaging.IUserConsentPreferencesUpdatedListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Com.Tealium.Core.Consent.UserConsentPreferences userConsentPreferences = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Consent.UserConsentPreferences> (native_userConsentPreferences, JniHandleOwnership.DoNotTransfer)!;
			global::Com.Tealium.Core.Consent.IConsentManagementPolicy policy = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Consent.IConsentManagementPolicy> (native_policy, JniHandleOwnership.DoNotTransfer)!;
			__this.OnUserConsentPreferencesUpdated (userConsentPreferences, policy);
		}
#pragma warning restore 0169

		/// <summary>
		/// Per-instance method ID cache; zero until the first call.
		/// </summary>
		IntPtr id_onUserConsentPreferencesUpdated_Lcom_tealium_core_consent_UserConsentPreferences_Lcom_tealium_core_consent_ConsentManagementPolicy_;
		public unsafe void OnUserConsentPreferencesUpdated (global::Com.Tealium.Core.Consent.UserConsentPreferences userConsentPreferences, global::Com.Tealium.Core.Consent.IConsentManagementPolicy policy)
		{
			if (id_onUserConsentPreferencesUpdated_Lcom_tealium_core_consent_UserConsentPreferences_Lcom_tealium_core_consent_ConsentManagementPolicy_ == IntPtr.Zero)
				id_onUserConsentPreferencesUpdated_Lcom_tealium_core_consent_UserConsentPreferences_Lcom_tealium_core_consent_ConsentManagementPolicy_ = JNIEnv.GetMethodID (class_ref, "onUserConsentPreferencesUpdated", "(Lcom/tealium/core/consent/UserConsentPreferences;Lcom/tealium/core/consent/ConsentManagementPolicy;)V");
			// Two slots, one per Java parameter; the array lives only for this call.
			JValue* __args = stackalloc JValue [2];
			// UserConsentPreferences is a class type and exposes Handle directly; null becomes a
			// null Java reference.
			__args [0] = new JValue (userConsentPreferences == null ? IntPtr.Zero : userConsentPreferences.Handle);
			// The policy is an interface, so it is cast to Java.Lang.Object to reach its handle;
			// null is passed as IntPtr.Zero.
			__args [1] = new JValue (policy == null ? IntPtr.Zero : ((global::Java.Lang.Object) policy).Handle);
			JNIEnv.CallVoidMethod  (Handle, id_onUserConsentPreferencesUpdated_Lcom_tealium_core_consent_UserConsentPreferences_Lcom_tealium_core_consent_ConsentManagementPolicy_, __args);
		}

		/// <summary>
		/// Binds the Java interface name to this type for the static class reference and
		/// ThresholdType.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/tealium/core/messaging/UserConsentPreferencesUpdatedListener", typeof (IUserConsentPreferencesUpdatedListenerInvoker));
	}
}
