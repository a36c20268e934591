/*
 * Adds chainable, overridable setters to the nested Config peer, each forwarding to the Java
 * method of the same name and returning the Config that Java hands back. Every setter comes as a
 * trio: the public virtual method that managed callers use, a static n_ callback that Java invokes
 * when the object is a managed subclass that overrides the method, and a Get...Handler connector,
 * named in the Register attribute, that builds and caches the callback delegate. The static cb_
 * fields hold those cached delegates and are shared by all Config instances. String arguments
 * become JNI local references before each call and are deleted afterwards, while bool and long
 * values pass through directly.
 */
using System;
using Android.Runtime;

namespace Com.Tealium.Library
{
    public partial class Tealium
    {
        public partial class Config
        {
            /// <summary>
            /// One cached delegate per setter, filled lazily by the matching connector below; each
            /// stays null until Java first asks for that callback and is then reused.
            /// </summary>
            static Delegate? cb_setCookieManagerEnabled_Z, cb_setDatasourceId_Ljava_lang_String_, cb_setForceOverrideLogLevel_Ljava_lang_String_, cb_setMinutesBetweenSessionId_J, cb_setOverrideCollectDispatchUrl_Ljava_lang_String_, cb_setOverridePublishSettingsUrl_Ljava_lang_String_, cb_setOverrideS2SLegacyDispatchUrl_Ljava_lang_String_, cb_setOverrideTagManagementUrl_Ljava_lang_String_, cb_setRemoteCommandEnabled_Z;

            /// <summary>
            /// Register ties this method to the Java setCookieManagerEnabled with JNI signature (Z)
            /// returning Tealium$Config, where Z is a Java boolean, and names the connector the
            /// runtime calls when a managed subclass overrides it.
            /// </summary>
            [Register ("setCookieManagerEnabled", "(Z)Lcom/tealium/library/Tealium$Config;", "GetSetCookieManagerEnabled_ZHandler")]
            public virtual unsafe Com.Tealium.Library.Tealium.Config SetCookieManagerEnabled(bool isCookieManagerEnabled)
            {
                // Method name and JNI signature joined by a dot; _members uses this string to look
                // up and cache the Java method ID, so it must match the Java method exactly or the
                // lookup fails at run time.
                const string __id = "setCookieManagerEnabled.(Z)Lcom/tealium/library/Tealium$Config;";
                // The argument block lives on the stack only for this call, so nothing needs
                // freeing afterwards; its length must equal the parameter count in the signature,
                // here one.
                Java.Interop.JniArgumentValue* __args = stackalloc Java.Interop.JniArgumentValue[1];
                // A bool maps directly to a JNI boolean, so unlike the string setters no local
                // reference is created or deleted.
                __args [0] = new Java.Interop.JniArgumentValue (isCookieManagerEnabled);
                // A virtual call lets a Java override take effect; when the instance is a managed
                // subclass, the peer machinery calls nonvirtually instead, so that
                // base.SetCookieManagerEnabled from an override reaches the Java code rather than
                // recursing into the override.
                var __result = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
                // TransferLocalRef hands the returned reference to the wrapper, which releases it;
                // returning the Config allows chaining such as
                // config.SetCookieManagerEnabled(false).SetRemoteCommandEnabled(true).
                return global::Java.Lang.Object.GetObject<Com.Tealium.Library.Tealium.Config> (__result.Handle, JniHandleOwnership.TransferLocalRef)!;
            }

            /// <summary>
            /// Entry point Java reaches through the cached delegate when setCookieManagerEnabled is
            /// called on an object whose class overrides it in managed code; it turns the raw
            /// handles back into managed values and dispatches to the virtual method so the
            /// override runs.
            /// </summary>
            static IntPtr n_SetCookieManagerEnabled_Z (IntPtr jnienv, IntPtr native__this, bool isCookieManagerEnabled)
            {
                // DoNotTransfer because the this reference belongs to the calling JNI frame;
                // deleting it here would invalidate it for Java.
                Com.Tealium.Library.Tealium.Config __this = global::Java.Lang.Object.GetObject<Com.Tealium.Library.Tealium.Config> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
                // Java expects a local reference as the return value, so the managed Config result
                // is converted into one that the JNI frame will own.
                return JNIEnv.ToLocalJniHandle (__this.SetCookieManagerEnabled (isCookieManagerEnabled));
            }

            /// <summary>
            /// Connector named in the Register attribute; the runtime calls it by name for a
            /// managed subclass, and the delegate shape (env, this, bool) returning IntPtr must
            /// match n_SetCookieManagerEnabled_Z.
            /// </summary>
            static Delegate GetSetCookieManagerEnabled_ZHandler ()
            {
                // Builds the delegate only on first request; JNINativeWrapper.CreateDelegate wraps
                // the callback so managed exceptions are handled at the JNI boundary instead of
                // escaping into native code.
                if (cb_setCookieManagerEnabled_Z == null)
                    cb_setCookieManagerEnabled_Z = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool, IntPtr>) n_SetCookieManagerEnabled_Z);
                return cb_setCookieManagerEnabled_Z;
            }

            /// <summary>
            /// Same pattern as the boolean setter, but the Ljava/lang/String; parameter requires
            /// creating and releasing a Java string around the call.
            /// </summary>
            [Register ("setDatasourceId", "(Ljava/lang/String;)Lcom/tealium/library/Tealium$Config;", "GetSetDatasourceId_Ljava_lang_String_Handler")]
            public virtual unsafe Com.Tealium.Library.Tealium.Config SetDatasourceId(string dataSourceId)
            {
                const string __id = "setDatasourceId.(Ljava/lang/String;)Lcom/tealium/library/Tealium$Config;";
                // Creates a JNI local reference to a Java copy of the managed string; it is made
                // before the try, so the finally only runs once the reference exists.
                IntPtr native_dataSourceId = JNIEnv.NewString (dataSourceId);
                // The try makes sure the string reference is deleted even when the Java method
                // throws, since local references otherwise pile up until the thread returns to
                // Java.
                try {
                    Java.Interop.JniArgumentValue* __args = stackalloc Java.Interop.JniArgumentValue[1];
                    __args [0] = new Java.Interop.JniArgumentValue (native_dataSourceId);
                    var __result = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
                    return global::Java.Lang.Object.GetObject<Com.Tealium.Library.Tealium.Config> (__result.Handle, JniHandleOwnership.TransferLocalRef)!;
                } finally {
                    // Frees only the argument string; the returned Config was already wrapped with
                    // its own reference, so it is unaffected.
                    JNIEnv.DeleteLocalRef (native_dataSourceId);
                }
            }

            /// <summary>
            /// Callback for Java calls to setDatasourceId on a managed subclass; the third IntPtr
            /// is the Java string argument.
            /// </summary>
            static IntPtr n_SetDatasourceId_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_dataSourceId)
            {
                Com.Tealium.Library.Tealium.Config __this = global::Java.Lang.Object.GetObject<Com.Tealium.Library.Tealium.Config> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
                // Copies the Java string into a managed string without taking ownership, because
                // the argument reference belongs to the calling frame.
                string? dataSourceId = JNIEnv.GetString (native_dataSourceId, JniHandleOwnership.DoNotTransfer);
                // The ! only silences the nullable warning; a null Java string arrives here as
                // null and is passed on unchanged to the override.
                return JNIEnv.ToLocalJniHandle (__this.SetDatasourceId (dataSourceId!));
            }

            /// <summary>
            /// Connector for setDatasourceId; the delegate takes three IntPtr values, matching the
            /// env, this and string parameters of the callback.
            /// </summary>
            static Delegate GetSetDatasourceId_Ljava_lang_String_Handler ()
            {
                if (cb_setDatasourceId_Ljava_lang_String_ == null)
                    cb_setDatasourceId_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_SetDatasourceId_Ljava_lang_String_);
                return cb_setDatasourceId_Ljava_lang_String_;
            }

            /// <summary>
            /// Binds setForceOverrideLogLevel; the level is passed to Java as a plain string with
            /// no checking on the managed side.
            /// </summary>
            [Register ("setForceOverrideLogLevel", "(Ljava/lang/String;)Lcom/tealium/library/Tealium$Config;", "GetSetForceOverrideLogLevel_Ljava_lang_String_Handler")]
            public virtual unsafe Com.Tealium.Library.Tealium.Config SetForceOverrideLogLevel(string forceOverrideLogLevel)
            {
                const string __id = "setForceOverrideLogLevel.(Ljava/lang/String;)Lcom/tealium/library/Tealium$Config;";
                // Java string copy of the level, released in the finally below.
                IntPtr native_forceOverrideLogLevel = JNIEnv.NewString (forceOverrideLogLevel);
                try {
                    Java.Interop.JniArgumentValue* __args = stackalloc Java.Interop.JniArgumentValue[1];
                    __args [0] = new Java.Interop.JniArgumentValue (native_forceOverrideLogLevel);
                    var __result = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
                    return global::Java.Lang.Object.GetObject<Com.Tealium.Library.Tealium.Config> (__result.Handle, JniHandleOwnership.TransferLocalRef)!;
                } finally {
                    JNIEnv.DeleteLocalRef (native_forceOverrideLogLevel);
                }
            }

            /// <summary>
            /// Callback used when a managed subclass overrides SetForceOverrideLogLevel.
            /// </summary>
            static IntPtr n_SetForceOverrideLogLevel_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_forceOverrideLogLevel)
            {
                Com.Tealium.Library.Tealium.Config __this = global::Java.Lang.Object.GetObject<Com.Tealium.Library.Tealium.Config> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
                string? forceOverrideLogLevel = JNIEnv.GetString (native_forceOverrideLogLevel, JniHandleOwnership.DoNotTransfer);
                return JNIEnv.ToLocalJniHandle (__this.SetForceOverrideLogLevel (forceOverrideLogLevel!));
            }

            /// <summary>
            /// Connector returning the cached callback for setForceOverrideLogLevel.
            /// </summary>
            static Delegate GetSetForceOverrideLogLevel_Ljava_lang_String_Handler ()
            {
                if (cb_setForceOverrideLogLevel_Ljava_lang_String_ == null)
                    cb_setForceOverrideLogLevel_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_SetForceOverrideLogLevel_Ljava_lang_String_);
                return cb_setForceOverrideLogLevel_Ljava_lang_String_;
            }

            /// <summary>
            /// J in the signature is a Java long, so the C# long parameter passes through as a
            /// 64-bit value with no conversion.
            /// </summary>
            [Register ("setMinutesBetweenSessionId", "(J)Lcom/tealium/library/Tealium$Config;", "GetSetMinutesBetweenSessionId_JHandler")]
            public virtual unsafe Com.Tealium.Library.Tealium.Config SetMinutesBetweenSessionId(long minutesBetweenSessionId)
            {
                const string __id = "setMinutesBetweenSessionId.(J)Lcom/tealium/library/Tealium$Config;";
                Java.Interop.JniArgumentValue* __args = stackalloc Java.Interop.JniArgumentValue[1];
                // For example, SetMinutesBetweenSessionId(30) puts the 64-bit value 30 into the
                // single argument slot; no range check happens here, so negative or very large
                // values reach Java as they are.
                __args [0] = new Java.Interop.JniArgumentValue (minutesBetweenSessionId);
                var __result = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
                return global::Java.Lang.Object.GetObject<Com.Tealium.Library.Tealium.Config> (__result.Handle, JniHandleOwnership.TransferLocalRef)!;
            }

            /// <summary>
            /// Callback for setMinutesBetweenSessionId on managed subclasses; the long arrives as a
            /// plain value, so only the this handle needs converting.
            /// </summary>
            static IntPtr n_SetMinutesBetweenSessionId_J (IntPtr jnienv, IntPtr native__this, long minutesBetweenSessionId)
            {
                Com.Tealium.Library.Tealium.Config __this = global::Java.Lang.Object.GetObject<Com.Tealium.Library.Tealium.Config> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
                return JNIEnv.ToLocalJniHandle (__this.SetMinutesBetweenSessionId (minutesBetweenSessionId));
            }

            /// <summary>
            /// Connector whose delegate uses long for the third parameter, matching the J argument.
            /// </summary>
            static Delegate GetSetMinutesBetweenSessionId_JHandler ()
            {
                if (cb_setMinutesBetweenSessionId_J == null)
                    cb_setMinutesBetweenSessionId_J = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, long, IntPtr>) n_SetMinutesBetweenSessionId_J);
                return cb_setMinutesBetweenSessionId_J;
            }

            /// <summary>
            /// Binds setOverrideCollectDispatchUrl; the managed parameter name differs from the
            /// method name, but JNI only cares about the argument's position.
            /// </summary>
            [Register ("setOverrideCollectDispatchUrl", "(Ljava/lang/String;)Lcom/tealium/library/Tealium$Config;", "GetSetOverrideCollectDispatchUrl_Ljava_lang_String_Handler")]
            public virtual unsafe Com.Tealium.Library.Tealium.Config SetOverrideCollectDispatchUrl(string overrideDispatchURL)
            {
                const string __id = "setOverrideCollectDispatchUrl.(Ljava/lang/String;)Lcom/tealium/library/Tealium$Config;";
                // The URL text is not parsed or validated here; it reaches Java exactly as given.
                IntPtr native_overrideDispatchURL = JNIEnv.NewString (overrideDispatchURL);
                try {
                    Java.Interop.JniArgumentValue* __args = stackalloc Java.Interop.JniArgumentValue[1];
                    __args [0] = new Java.Interop.JniArgumentValue (native_overrideDispatchURL);
                    var __result = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
                    return global::Java.Lang.Object.GetObject<Com.Tealium.Library.Tealium.Config> (__result.Handle, JniHandleOwnership.TransferLocalRef)!;
                } finally {
                    JNIEnv.DeleteLocalRef (native_overrideDispatchURL);
                }
            }

            /// <summary>
            /// Callback for overrides of SetOverrideCollectDispatchUrl, using the same string
            /// conversion as the other string setters.
            /// </summary>
            static IntPtr n_SetOverrideCollectDispatchUrl_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_overrideDispatchURL)
            {
                Com.Tealium.Library.Tealium.Config __this = global::Java.Lang.Object.GetObject<Com.Tealium.Library.Tealium.Config> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
                string? overrideDispatchURL = JNIEnv.GetString (native_overrideDispatchURL, JniHandleOwnership.DoNotTransfer);
                return JNIEnv.ToLocalJniHandle (__this.SetOverrideCollectDispatchUrl (overrideDispatchURL!));
            }

            /// <summary>
            /// Connector for setOverrideCollectDispatchUrl.
            /// </summary>
            static Delegate GetSetOverrideCollectDispatchUrl_Ljava_lang_String_Handler ()
            {
                if (cb_setOverrideCollectDispatchUrl_Ljava_lang_String_ == null)
                    cb_setOverrideCollectDispatchUrl_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_SetOverrideCollectDispatchUrl_Ljava_lang_String_);
                return cb_setOverrideCollectDispatchUrl_Ljava_lang_String_;
            }

            /// <summary>
            /// Binds setOverridePublishSettingsUrl with the same string-in, Config-out shape.
            /// </summary>
            [Register ("setOverridePublishSettingsUrl", "(Ljava/lang/String;)Lcom/tealium/library/Tealium$Config;", "GetSetOverridePublishSettingsUrl_Ljava_lang_String_Handler")]
            public virtual unsafe Com.Tealium.Library.Tealium.Config SetOverridePublishSettingsUrl(string overridePublishSettingsURL)
            {
                const string __id = "setOverridePublishSettingsUrl.(Ljava/lang/String;)Lcom/tealium/library/Tealium$Config;";
                // This local reference is released in the finally even if the call throws.
                IntPtr native_overridePublishSettingsURL = JNIEnv.NewString (overridePublishSettingsURL);
                try {
                    Java.Interop.JniArgumentValue* __args = stackalloc Java.Interop.JniArgumentValue[1];
                    __args [0] = new Java.Interop.JniArgumentValue (native_overridePublishSettingsURL);
                    var __result = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
                    return global::Java.Lang.Object.GetObject<Com.Tealium.Library.Tealium.Config> (__result.Handle, JniHandleOwnership.TransferLocalRef)!;
                } finally {
                    JNIEnv.DeleteLocalRef (native_overridePublishSettingsURL);
                }
            }

            /// <summary>
            /// Callback for overrides of SetOverridePublishSettingsUrl.
            /// </summary>
            static IntPtr n_SetOverridePublishSettingsUrl_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_overridePublishSettingsURL)
            {
                Com.Tealium.Library.Tealium.Config __this = global::Java.Lang.Object.GetObject<Com.Tealium.Library.Tealium.Config> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
                string? overridePublishSettingsURL = JNIEnv.GetString (native_overridePublishSettingsURL, JniHandleOwnership.DoNotTransfer);
                return JNIEnv.ToLocalJniHandle (__this.SetOverridePublishSettingsUrl (overridePublishSettingsURL!));
            }

            /// <summary>
            /// Connector for setOverridePublishSettingsUrl.
            /// </summary>
            static Delegate GetSetOverridePublishSettingsUrl_Ljava_lang_String_Handler ()
            {
                if (cb_setOverridePublishSettingsUrl_Ljava_lang_String_ == null)
                    cb_setOverridePublishSettingsUrl_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_SetOverridePublishSettingsUrl_Ljava_lang_String_);
                return cb_setOverridePublishSettingsUrl_Ljava_lang_String_;
            }

            /// <summary>
            /// Binds setOverrideS2SLegacyDispatchUrl; the Register name and the __id string must
            /// spell the Java method identically for the lookup to succeed.
            /// </summary>
            [Register ("setOverrideS2SLegacyDispatchUrl", "(Ljava/lang/String;)Lcom/tealium/library/Tealium$Config;", "GetSetOverrideS2SLegacyDispatchUrl_Ljava_lang_String_Handler")]
            public virtual unsafe Com.Tealium.Library.Tealium.Config SetOverrideS2SLegacyDispatchUrl(string overrideS2SLegacyURL)
            {
                const string __id = "setOverrideS2SLegacyDispatchUrl.(Ljava/lang/String;)Lcom/tealium/library/Tealium$Config;";
                // Java copy of the URL, deleted after the call.
                IntPtr native_overrideS2SLegacyURL = JNIEnv.NewString (overrideS2SLegacyURL);
                try {
                    Java.Interop.JniArgumentValue* __args = stackalloc Java.Interop.JniArgumentValue[1];
                    __args [0] = new Java.Interop.JniArgumentValue (native_overrideS2SLegacyURL);
                    var __result = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
                    return global::Java.Lang.Object.GetObject<Com.Tealium.Library.Tealium.Config> (__result.Handle, JniHandleOwnership.TransferLocalRef)!;
                } finally {
                    JNIEnv.DeleteLocalRef (native_overrideS2SLegacyURL);
                }
            }

            /// <summary>
            /// Callback for overrides of SetOverrideS2SLegacyDispatchUrl.
            /// </summary>
            static IntPtr n_SetOverrideS2SLegacyDispatchUrl_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_overrideS2SLegacyURL)
            {
                Com.Tealium.Library.Tealium.Config __this = global::Java.Lang.Object.GetObject<Com.Tealium.Library.Tealium.Config> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
                string? overrideS2SLegacyURL = JNIEnv.GetString (native_overrideS2SLegacyURL, JniHandleOwnership.DoNotTransfer);
                return JNIEnv.ToLocalJniHandle (__this.SetOverrideS2SLegacyDispatchUrl (overrideS2SLegacyURL!));
            }

            /// <summary>
            /// Connector for setOverrideS2SLegacyDispatchUrl.
            /// </summary>
            static Delegate GetSetOverrideS2SLegacyDispatchUrl_Ljava_lang_String_Handler ()
            {
                if (cb_setOverrideS2SLegacyDispatchUrl_Ljava_lang_String_ == null)
                    cb_setOverrideS2SLegacyDispatchUrl_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_SetOverrideS2SLegacyDispatchUrl_Ljava_lang_String_);
                return cb_setOverrideS2SLegacyDispatchUrl_Ljava_lang_String_;
            }

            /// <summary>
            /// Binds setOverrideTagManagementUrl with the same string handling as the other URL
            /// setters.
            /// </summary>
            [Register ("setOverrideTagManagementUrl", "(Ljava/lang/String;)Lcom/tealium/library/Tealium$Config;", "GetSetOverrideTagManagementUrl_Ljava_lang_String_Handler")]
            public virtual unsafe Com.Tealium.Library.Tealium.Config SetOverrideTagManagementUrl(string overrideTagManagementUrl)
            {
                const string __id = "setOverrideTagManagementUrl.(Ljava/lang/String;)Lcom/tealium/library/Tealium$Config;";
                IntPtr native_overrideTagManagementUrl = JNIEnv.NewString (overrideTagManagementUrl);
                try {
                    Java.Interop.JniArgumentValue* __args = stackalloc Java.Interop.JniArgumentValue[1];
                    __args [0] = new Java.Interop.JniArgumentValue (native_overrideTagManagementUrl);
                    var __result = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
                    return global::Java.Lang.Object.GetObject<Com.Tealium.Library.Tealium.Config> (__result.Handle, JniHandleOwnership.TransferLocalRef)!;
                } finally {
                    JNIEnv.DeleteLocalRef (native_overrideTagManagementUrl);
                }
            }

            /// <summary>
            /// Callback for overrides of SetOverrideTagManagementUrl.
            /// </summary>
            static IntPtr n_SetOverrideTagManagementUrl_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_overrideTagManagementUrl)
            {
                Com.Tealium.Library.Tealium.Config __this = global::Java.Lang.Object.GetObject<Com.Tealium.Library.Tealium.Config> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
                string? overrideTagManagementUrl = JNIEnv.GetString (native_overrideTagManagementUrl, JniHandleOwnership.DoNotTransfer);
                return JNIEnv.ToLocalJniHandle (__this.SetOverrideTagManagementUrl (overrideTagManagementUrl!));
            }

            /// <summary>
            /// Connector for setOverrideTagManagementUrl.
            /// </summary>
            static Delegate GetSetOverrideTagManagementUrl_Ljava_lang_String_Handler ()
            {
                if (cb_setOverrideTagManagementUrl_Ljava_lang_String_ == null)
                    cb_setOverrideTagManagementUrl_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_SetOverrideTagManagementUrl_Ljava_lang_String_);
                return cb_setOverrideTagManagementUrl_Ljava_lang_String_;
            }

            /// <summary>
            /// Binds setRemoteCommandEnabled, the second boolean setter; like
            /// SetCookieManagerEnabled it needs no local reference cleanup.
            /// </summary>
            [Register ("setRemoteCommandEnabled", "(Z)Lcom/tealium/library/Tealium$Config;", "GetSetRemoteCommandEnabled_ZHandler")]
            public virtual unsafe Com.Tealium.Library.Tealium.Config SetRemoteCommandEnabled(bool isRemoteCommandEnabled)
            {
                const string __id = "setRemoteCommandEnabled.(Z)Lcom/tealium/library/Tealium$Config;";
                Java.Interop.JniArgumentValue* __args = stackalloc Java.Interop.JniArgumentValue[1];
                __args [0] = new Java.Interop.JniArgumentValue (isRemoteCommandEnabled);
                var __result = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
                return global::Java.Lang.Object.GetObject<Com.Tealium.Library.Tealium.Config> (__result.Handle, JniHandleOwnership.TransferLocalRef)!;
            }

            /// <summary>
            /// Callback for overrides of SetRemoteCommandEnabled, dispatching to the virtual
            /// method.
            /// </summary>
            static IntPtr n_SetRemoteCommandEnabled_Z (IntPtr jnienv, IntPtr native__this, bool isRemoteCommandEnabled)
            {
                Com.Tealium.Library.Tealium.Config __this = global::Java.Lang.Object.GetObject<Com.Tealium.Library.Tealium.Config> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
                return JNIEnv.ToLocalJniHandle (__this.SetRemoteCommandEnabled (isRemoteCommandEnabled));
            }

            /// <summary>
            /// Connector for setRemoteCommandEnabled; its delegate carries bool as the third
            /// parameter.
            /// </summary>
            static Delegate GetSetRemoteCommandEnabled_ZHandler ()
            {
                if (cb_setRemoteCommandEnabled_Z == null)
                    cb_setRemoteCommandEnabled_Z = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool, IntPtr>) n_SetRemoteCommandEnabled_Z);
                return cb_setRemoteCommandEnabled_Z;
            }
        }
    }
}
