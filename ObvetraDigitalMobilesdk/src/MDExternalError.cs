/*
 * Wraps a Java error class and its nested Java enum so .NET code can construct the error and read
 * the enum's constants, error code and message through JNI. Every member resolves its Java class,
 * fields and methods through a static JniPeerMembers instance keyed by a JNI class name, so the
 * name and signature strings here must match the Java side exactly. Construction is a three-step
 * JNI sequence: start the Java object, adopt its handle, then run the Java constructor. Enum
 * constants are read from Java static fields on each property access. ValueOf and Values call the
 * Java enum's static methods and wrap the results as managed peers, and the nested type keeps its
 * own peer members, separate from the outer class's.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Obvetra.Digital.Mobilesdk
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDExternalError']"
	[global::Android.Runtime.Register ("com/obvetra/digital/mobilesdk/MDExternalError", DoNotGenerateAcw=true)]
	public partial class MDExternalError : global::Obvetra.Digital.Mobilesdk.ObvetraDigitalError, global::Java.IO.ISerializable
	{
		/// <summary>
		/// Exposes the jclass held by _members for the outer Java class. The reference is owned by
		/// _members' peer type, so callers must not release it.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Every JNI lookup on this type goes through these members. Overriding them makes
		/// inherited calls resolve against MDExternalError rather than ObvetraDigitalError.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsableAttribute (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// ThresholdClass and ThresholdType tell the Java.Lang.Object base where this binding's own
		/// Java class sits. A call made on a managed subclass can then be routed to the Java
		/// implementation of MDExternalError instead of back into the override.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsableAttribute (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// Managed counterpart of ThresholdClass; both come from the same _members, so they always
		/// describe the same class.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsableAttribute (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps a Java object that already exists instead of creating one. transfer says whether
		/// the wrapper takes over the given reference (TransferLocalRef) or leaves it with the
		/// caller (DoNotTransfer).
		/// </summary>
		protected MDExternalError (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <summary>
		/// Single static lookup table for this class, using the JNI form of the name with slashes.
		/// A misspelt name only shows up at runtime, when the first field or method is resolved
		/// through it.
		/// </summary>
		static readonly global::Java.Interop.JniPeerMembers _members =  new XAPeerMembers ("com/obvetra/digital/mobilesdk/MDExternalError", typeof (MDExternalError));

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDExternalError']/constructor[@name='MDExternalError' and count(parameter)=1 and parameter[1][@type='com.obvetra.digital.mobilesdk.MDExternalError.ExternalError']]"
		[Register (".ctor", "(Lcom/obvetra/digital/mobilesdk/MDExternalError$ExternalError;)V", "")]
		protected unsafe MDExternalError (global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError p0) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// The base call passed IntPtr.Zero, so a non-zero Handle here means the base chain has
			// already bound this object to a Java instance. In that case the constructor returns
			// without creating another one.
			if (Handle != IntPtr.Zero)
				return;

			// The try/finally keeps p0 reachable until the JNI calls that read its handle have
			// finished, even if creation throws.
			try {
				// Reserves one JNI argument slot on the stack, matching the single parameter in
				// the signature string; there is no heap allocation and nothing to free.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null p0 is passed to Java as a null reference. Otherwise p0's existing handle
				// is borrowed, not duplicated or handed over.
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				// Allocates the Java object for GetType(), so a managed subclass is created as its
				// own Java type rather than as plain MDExternalError. The signature must match the
				// Java constructor that takes an ExternalError.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Lcom/obvetra/digital/mobilesdk/MDExternalError$ExternalError;)V", GetType (), __args);
				// Adopts the returned local reference before the Java constructor runs. Any
				// callback from that constructor into managed code then finds this wrapper already
				// bound.
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				// Runs the Java constructor with the same signature and arguments. The order
				// Start, SetHandle, Finish must be kept.
				_members.InstanceMethods.FinishCreateInstance ("(Lcom/obvetra/digital/mobilesdk/MDExternalError$ExternalError;)V", this, __args);
			} finally {
				// Without this, the GC could collect p0, releasing its Java reference, after its
				// handle was copied into __args but before Java used it.
				global::System.GC.KeepAlive (p0);
			}
		}

		[global::Android.Runtime.Register ("com/obvetra/digital/mobilesdk/MDExternalError$ExternalError", DoNotGenerateAcw=true)]
		public sealed partial class ExternalError : global::Java.Lang.Enum
		{

			// Metadata.xml XPath field reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDExternalError']/class[@name='MDExternalError.ExternalError']/field[@name='API_TOKEN_NOT_VALID']"
			[Register ("API_TOKEN_NOT_VALID")]
			public static global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError ApiTokenNotValid {
				// Each constant getter goes back to Java on every access; nothing is cached on the
				// managed side. Repeated reads in a loop each cost one JNI static-field read plus
				// a wrapper lookup.
				get {
					// The lookup key is the Java field name, a dot, then the field's JNI type
					// descriptor. The field name keeps the Java constant's spelling even though
					// the property uses .NET casing.
					const string __id = "API_TOKEN_NOT_VALID.Lcom/obvetra/digital/mobilesdk/MDExternalError$ExternalError;";

					// Uses ExternalError's own _members, not the outer class's, so the static
					// field is read from the enum class.
					var __v = _members.StaticFields.GetObjectValue (__id);
					// TransferLocalRef hands the returned local reference to the wrapper so it is
					// released. A null handle comes back as null.
					return global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDExternalError']/class[@name='MDExternalError.ExternalError']/field[@name='APPLICATION_IS_NULL']"
			[Register ("APPLICATION_IS_NULL")]
			public static global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError ApplicationIsNull {
				// Same read-and-wrap pattern as ApiTokenNotValid; only the field name inside __id
				// differs.
				get {
					const string __id = "APPLICATION_IS_NULL.Lcom/obvetra/digital/mobilesdk/MDExternalError$ExternalError;";

					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDExternalError']/class[@name='MDExternalError.ExternalError']/field[@name='APP_IS_IN_BG']"
			[Register ("APP_IS_IN_BG")]
			public static global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError AppIsInBg {
				// The Register attribute above carries the Java field name, which is how the
				// binding ties this property back to APP_IS_IN_BG.
				get {
					const string __id = "APP_IS_IN_BG.Lcom/obvetra/digital/mobilesdk/MDExternalError$ExternalError;";

					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDExternalError']/class[@name='MDExternalError.ExternalError']/field[@name='AUTHORIZATION_FAILED_17']"
			[Register ("AUTHORIZATION_FAILED_17")]
			public static global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError AuthorizationFailed17 {
				// The numeric suffixes are part of the Java field names, and each one is a
				// separate enum constant. Comparing through Equals or ErrorCode checks the Java
				// side rather than .NET object identity.
				get {
					const string __id = "AUTHORIZATION_FAILED_17.Lcom/obvetra/digital/mobilesdk/MDExternalError$ExternalError;";

					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDExternalError']/class[@name='MDExternalError.ExternalError']/field[@name='AUTHORIZATION_FAILED_18']"
			[Register ("AUTHORIZATION_FAILED_18")]
			public static global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError AuthorizationFailed18 {
				// Another distinct AUTHORIZATION_FAILED_ constant, read the same way as the one
				// above.
				get {
					const string __id = "AUTHORIZATION_FAILED_18.Lcom/obvetra/digital/mobilesdk/MDExternalError$ExternalError;";

					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDExternalError']/class[@name='MDExternalError.ExternalError']/field[@name='AUTHORIZATION_FAILED_19']"
			[Register ("AUTHORIZATION_FAILED_19")]
			public static global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError AuthorizationFailed19 {
				get {
					const string __id = "AUTHORIZATION_FAILED_19.Lcom/obvetra/digital/mobilesdk/MDExternalError$ExternalError;";

					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDExternalError']/class[@name='MDExternalError.ExternalError']/field[@name='AUTHORIZATION_FAILED_20']"
			[Register ("AUTHORIZATION_FAILED_20")]
			public static global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError AuthorizationFailed20 {
				get {
					const string __id = "AUTHORIZATION_FAILED_20.Lcom/obvetra/digital/mobilesdk/MDExternalError$ExternalError;";

					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDExternalError']/class[@name='MDExternalError.ExternalError']/field[@name='FORM_DISPLAY_TIMEOUT']"
			[Register ("FORM_DISPLAY_TIMEOUT")]
			public static global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError FormDisplayTimeout {
				// If a field name in __id does not exist in the Java class, the field-ID lookup
				// fails with a Java NoSuchFieldError instead of returning null.
				get {
					const string __id = "FORM_DISPLAY_TIMEOUT.Lcom/obvetra/digital/mobilesdk/MDExternalError$ExternalError;";

					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDExternalError']/class[@name='MDExternalError.ExternalError']/field[@name='FORM_INCORRECT_INVITATION_TYPE']"
			[Register ("FORM_INCORRECT_INVITATION_TYPE")]
			public static global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError FormIncorrectInvitationType {
				// Like every getter here, this needs the enum class to be loadable through
				// _members on first use.
				get {
					const string __id = "FORM_INCORRECT_INVITATION_TYPE.Lcom/obvetra/digital/mobilesdk/MDExternalError$ExternalError;";

					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDExternalError']/class[@name='MDExternalError.ExternalError']/field[@name='FORM_INVALID_ENGAGEMENT_ID']"
			[Register ("FORM_INVALID_ENGAGEMENT_ID")]
			public static global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError FormInvalidEngagementId {
				get {
					const string __id = "FORM_INVALID_ENGAGEMENT_ID.Lcom/obvetra/digital/mobilesdk/MDExternalError$ExternalError;";

					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDExternalError']/class[@name='MDExternalError.ExternalError']/field[@name='FORM_IS_ALREADY_DISPLAYED']"
			[Register ("FORM_IS_ALREADY_DISPLAYED")]
			public static global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError FormIsAlreadyDisplayed {
				get {
					const string __id = "FORM_IS_ALREADY_DISPLAYED.Lcom/obvetra/digital/mobilesdk/MDExternalError$ExternalError;";

					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDExternalError']/class[@name='MDExternalError.ExternalError']/field[@name='FORM_IS_NOT_AVAILABLE']"
			[Register ("FORM_IS_NOT_AVAILABLE")]
			public static global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError FormIsNotAvailable {
				get {
					const string __id = "FORM_IS_NOT_AVAILABLE.Lcom/obvetra/digital/mobilesdk/MDExternalError$ExternalError;";

					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDExternalError']/class[@name='MDExternalError.ExternalError']/field[@name='FORM_NOT_EXISTS_OR_NOT_PUBLISH']"
			[Register ("FORM_NOT_EXISTS_OR_NOT_PUBLISH")]
			public static global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError FormNotExistsOrNotPublish {
				get {
					const string __id = "FORM_NOT_EXISTS_OR_NOT_PUBLISH.Lcom/obvetra/digital/mobilesdk/MDExternalError$ExternalError;";

					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDExternalError']/class[@name='MDExternalError.ExternalError']/field[@name='NO_INTERNET_CONNECTION_AVAILABLE']"
			[Register ("NO_INTERNET_CONNECTION_AVAILABLE")]
			public static global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError NoInternetConnectionAvailable {
				// The unsuffixed NO_INTERNET_CONNECTION_AVAILABLE and the _11 to _14 variants
				// below are separate Java fields. None of them is an alias of another.
				get {
					const string __id = "NO_INTERNET_CONNECTION_AVAILABLE.Lcom/obvetra/digital/mobilesdk/MDExternalError$ExternalError;";

					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDExternalError']/class[@name='MDExternalError.ExternalError']/field[@name='NO_INTERNET_CONNECTION_AVAILABLE_11']"
			[Register ("NO_INTERNET_CONNECTION_AVAILABLE_11")]
			public static global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError NoInternetConnectionAvailable11 {
				get {
					const string __id = "NO_INTERNET_CONNECTION_AVAILABLE_11.Lcom/obvetra/digital/mobilesdk/MDExternalError$ExternalError;";

					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDExternalError']/class[@name='MDExternalError.ExternalError']/field[@name='NO_INTERNET_CONNECTION_AVAILABLE_12']"
			[Register ("NO_INTERNET_CONNECTION_AVAILABLE_12")]
			public static global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError NoInternetConnectionAvailable12 {
				get {
					const string __id = "NO_INTERNET_CONNECTION_AVAILABLE_12.Lcom/obvetra/digital/mobilesdk/MDExternalError$ExternalError;";

					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDExternalError']/class[@name='MDExternalError.ExternalError']/field[@name='NO_INTERNET_CONNECTION_AVAILABLE_13']"
			[Register ("NO_INTERNET_CONNECTION_AVAILABLE_13")]
			public static global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError NoInternetConnectionAvailable13 {
				// Numbered variant read by its own field name; its ErrorCode comes from Java, not
				// from the suffix.
				get {
					const string __id = "NO_INTERNET_CONNECTION_AVAILABLE_13.Lcom/obvetra/digital/mobilesdk/MDExternalError$ExternalError;";

					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDExternalError']/class[@name='MDExternalError.ExternalError']/field[@name='NO_INTERNET_CONNECTION_AVAILABLE_14']"
			[Register ("NO_INTERNET_CONNECTION_AVAILABLE_14")]
			public static global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError NoInternetConnectionAvailable14 {
				get {
					const string __id = "NO_INTERNET_CONNECTION_AVAILABLE_14.Lcom/obvetra/digital/mobilesdk/MDExternalError$ExternalError;";

					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDExternalError']/class[@name='MDExternalError.ExternalError']/field[@name='OS_VERSION_IS_NOT_SUPPORTED']"
			[Register ("OS_VERSION_IS_NOT_SUPPORTED")]
			public static global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError OsVersionIsNotSupported {
				// Reads the OS_VERSION_IS_NOT_SUPPORTED field with the same key format as the
				// other getters.
				get {
					const string __id = "OS_VERSION_IS_NOT_SUPPORTED.Lcom/obvetra/digital/mobilesdk/MDExternalError$ExternalError;";

					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDExternalError']/class[@name='MDExternalError.ExternalError']/field[@name='REQUEST_TIMEOUT']"
			[Register ("REQUEST_TIMEOUT")]
			public static global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError RequestTimeout {
				// Reads REQUEST_TIMEOUT through the same static-field lookup; nothing in this
				// getter differs but the name.
				get {
					const string __id = "REQUEST_TIMEOUT.Lcom/obvetra/digital/mobilesdk/MDExternalError$ExternalError;";

					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDExternalError']/class[@name='MDExternalError.ExternalError']/field[@name='SDK_INITIALIZATION_IN_PROGRESS']"
			[Register ("SDK_INITIALIZATION_IN_PROGRESS")]
			public static global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError SdkInitializationInProgress {
				// The SDK_ constants that follow are each looked up by their exact Java name;
				// renaming the C# property is harmless, but editing __id is not.
				get {
					const string __id = "SDK_INITIALIZATION_IN_PROGRESS.Lcom/obvetra/digital/mobilesdk/MDExternalError$ExternalError;";

					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDExternalError']/class[@name='MDExternalError.ExternalError']/field[@name='SDK_IS_ALREADY_INITIALIZED']"
			[Register ("SDK_IS_ALREADY_INITIALIZED")]
			public static global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError SdkIsAlreadyInitialized {
				get {
					const string __id = "SDK_IS_ALREADY_INITIALIZED.Lcom/obvetra/digital/mobilesdk/MDExternalError$ExternalError;";

					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDExternalError']/class[@name='MDExternalError.ExternalError']/field[@name='SDK_IS_KILLED']"
			[Register ("SDK_IS_KILLED")]
			public static global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError SdkIsKilled {
				get {
					const string __id = "SDK_IS_KILLED.Lcom/obvetra/digital/mobilesdk/MDExternalError$ExternalError;";

					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDExternalError']/class[@name='MDExternalError.ExternalError']/field[@name='SDK_NOT_INITIALIZED']"
			[Register ("SDK_NOT_INITIALIZED")]
			public static global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError SdkNotInitialized {
				get {
					const string __id = "SDK_NOT_INITIALIZED.Lcom/obvetra/digital/mobilesdk/MDExternalError$ExternalError;";

					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDExternalError']/class[@name='MDExternalError.ExternalError']/field[@name='SDK_WAS_STOPPED']"
			[Register ("SDK_WAS_STOPPED")]
			public static global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError SdkWasStopped {
				get {
					const string __id = "SDK_WAS_STOPPED.Lcom/obvetra/digital/mobilesdk/MDExternalError$ExternalError;";

					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDExternalError']/class[@name='MDExternalError.ExternalError']/field[@name='SERVER_COM_ERROR']"
			[Register ("SERVER_COM_ERROR")]
			public static global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError ServerComError {
				// Reads SERVER_COM_ERROR through the shared static-field path.
				get {
					const string __id = "SERVER_COM_ERROR.Lcom/obvetra/digital/mobilesdk/MDExternalError$ExternalError;";

					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDExternalError']/class[@name='MDExternalError.ExternalError']/field[@name='TRANSLATION_FEATURE_IS_DISABLED']"
			[Register ("TRANSLATION_FEATURE_IS_DISABLED")]
			public static global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError TranslationFeatureIsDisabled {
				// The two TRANSLATION_ constants differ only in their field name string.
				get {
					const string __id = "TRANSLATION_FEATURE_IS_DISABLED.Lcom/obvetra/digital/mobilesdk/MDExternalError$ExternalError;";

					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDExternalError']/class[@name='MDExternalError.ExternalError']/field[@name='TRANSLATION_INVALID_FORMAT']"
			[Register ("TRANSLATION_INVALID_FORMAT")]
			public static global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError TranslationInvalidFormat {
				get {
					const string __id = "TRANSLATION_INVALID_FORMAT.Lcom/obvetra/digital/mobilesdk/MDExternalError$ExternalError;";

					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDExternalError']/class[@name='MDExternalError.ExternalError']/field[@name='UNSPECIFIED_CONFIGURATION_ERROR_13']"
			[Register ("UNSPECIFIED_CONFIGURATION_ERROR_13")]
			public static global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError UnspecifiedConfigurationError13 {
				// UNSPECIFIED_CONFIGURATION_ERROR_13 to _16 are four distinct Java fields, each
				// resolved independently.
				get {
					const string __id = "UNSPECIFIED_CONFIGURATION_ERROR_13.Lcom/obvetra/digital/mobilesdk/MDExternalError$ExternalError;";

					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDExternalError']/class[@name='MDExternalError.ExternalError']/field[@name='UNSPECIFIED_CONFIGURATION_ERROR_14']"
			[Register ("UNSPECIFIED_CONFIGURATION_ERROR_14")]
			public static global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError UnspecifiedConfigurationError14 {
				get {
					const string __id = "UNSPECIFIED_CONFIGURATION_ERROR_14.Lcom/obvetra/digital/mobilesdk/MDExternalError$ExternalError;";

					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDExternalError']/class[@name='MDExternalError.ExternalError']/field[@name='UNSPECIFIED_CONFIGURATION_ERROR_15']"
			[Register ("UNSPECIFIED_CONFIGURATION_ERROR_15")]
			public static global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError UnspecifiedConfigurationError15 {
				get {
					const string __id = "UNSPECIFIED_CONFIGURATION_ERROR_15.Lcom/obvetra/digital/mobilesdk/MDExternalError$ExternalError;";

					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDExternalError']/class[@name='MDExternalError.ExternalError']/field[@name='UNSPECIFIED_CONFIGURATION_ERROR_16']"
			[Register ("UNSPECIFIED_CONFIGURATION_ERROR_16")]
			public static global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError UnspecifiedConfigurationError16 {
				get {
					const string __id = "UNSPECIFIED_CONFIGURATION_ERROR_16.Lcom/obvetra/digital/mobilesdk/MDExternalError$ExternalError;";

					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}
			/// <summary>
			/// The jclass of the nested enum, distinct from the outer class_ref despite the shared
			/// name. Code inside ExternalError resolves to this one.
			/// </summary>
			internal static IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			/// <summary>
			/// Points JNI lookups made through the inherited Java.Lang.Enum members at the nested
			/// enum class rather than a base class.
			/// </summary>
			[global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsableAttribute (global::System.ComponentModel.EditorBrowsableState.Never)]
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			/// <summary>
			/// Threshold values for the enum class, both taken from the nested _members so they
			/// stay consistent with each other.
			/// </summary>
			[global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsableAttribute (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override IntPtr ThresholdClass {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			[global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsableAttribute (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// The only constructor, and it is internal because Java creates enum constants itself.
			/// Managed code only ever wraps existing constants, as the getters, ValueOf and Values
			/// do.
			/// </summary>
			internal ExternalError (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			/// <summary>
			/// The '$' separates the nested class in the JNI name; the enum class is only found
			/// under that form.
			/// </summary>
			static readonly global::Java.Interop.JniPeerMembers _members =  new XAPeerMembers ("com/obvetra/digital/mobilesdk/MDExternalError$ExternalError", typeof (ExternalError));

			// Metadata.xml XPath method reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDExternalError']/class[@name='MDExternalError.ExternalError']/method[@name='getErrorCode' and count(parameter)=0]"
			public unsafe int ErrorCode {
				[Register ("getErrorCode", "()I", "")]
				get {
					// Calls the Java getErrorCode on each read through virtual dispatch. The value
					// is whatever the Java constant reports, with no mapping on the managed side.
					return _members.InstanceMethods.InvokeAbstractInt32Method ("getErrorCode.()I", this, null);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDExternalError']/class[@name='MDExternalError.ExternalError']/method[@name='getMessage' and count(parameter)=0]"
			protected unsafe string Message {
				[Register ("getMessage", "()Ljava/lang/String;", "")]
				get {
					// Visible only within ExternalError. GetString turns the returned local
					// jstring into a .NET string and releases the reference; a Java null gives a
					// null string.
					return JNIEnv.GetString (_members.InstanceMethods.InvokeAbstractObjectMethod ("getMessage.()Ljava/lang/String;", this, null).Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDExternalError']/class[@name='MDExternalError.ExternalError']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("valueOf", "(Ljava/lang/String;)Lcom/obvetra/digital/mobilesdk/MDExternalError$ExternalError;", "")]
			public static unsafe global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError ValueOf (string p0)
			{
				// Creates a temporary Java string for the name. A null p0 becomes a null
				// reference, which Java's enum valueOf rejects with an exception.
				IntPtr native_p0 = JNIEnv.NewString (p0);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_p0);
					// An unknown name makes Java's valueOf throw IllegalArgumentException, which
					// reaches .NET as a Java exception. Names are case-sensitive Java spellings,
					// e.g. "SDK_NOT_INITIALIZED" works but "SdkNotInitialized" does not.
					var __rm = _members.StaticMethods.InvokeObjectMethod ("valueOf.(Ljava/lang/String;)Lcom/obvetra/digital/mobilesdk/MDExternalError$ExternalError;", __args);
					return global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Runs even when valueOf throws, so the temporary string's local reference is
					// freed either way; JNI allows only a limited number of local references per
					// frame.
					JNIEnv.DeleteLocalRef (native_p0);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDExternalError']/class[@name='MDExternalError.ExternalError']/method[@name='values' and count(parameter)=0]"
			[Register ("values", "()[Lcom/obvetra/digital/mobilesdk/MDExternalError$ExternalError;", "")]
			public static unsafe global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError[] Values ()
			{
				const string __id = "values.()[Lcom/obvetra/digital/mobilesdk/MDExternalError$ExternalError;";
				// Java's values() returns a fresh array on each call, so this is a JNI round trip
				// every time.
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
				// GetArray copies the Java array into a new .NET array of wrappers and takes over
				// the local array reference. Changing the returned array does not affect the enum.
				return (global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError[]) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (global::Obvetra.Digital.Mobilesdk.MDExternalError.ExternalError));
			}

		}
	}
}
