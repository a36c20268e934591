// Constants of binding enums, read as the binding reads enum constants: through their static fields.
using Android.Runtime;
using Java.Interop;

namespace Com.Tealium.Core
{
    public sealed partial class Environment
    {
        /// <summary>
        /// Binds to the Java class by its JNI name. StaticFields finds a field by a "NAME.Ltype;"
        /// key, so a wrong key fails only when the property is read.
        /// </summary>
        static readonly JniPeerMembers _members = new XAPeerMembers("com/tealium/core/Environment", typeof(Environment));

        /// <summary>
        /// Each read fetches the Java static field again. GetObject with TransferLocalRef takes
        /// over the returned local reference and hands back a managed peer for that Java object.
        /// </summary>
        [Register("PROD")]
        public static Environment Prod => Java.Lang.Object.GetObject<Environment>(_members.StaticFields.GetObjectValue("PROD.Lcom/tealium/core/Environment;").Handle, JniHandleOwnership.TransferLocalRef);
    }

    public sealed partial class LogLevel
    {
        static readonly JniPeerMembers _members = new XAPeerMembers("com/tealium/core/LogLevel", typeof(LogLevel));

        /// <summary>
        /// Uses the same lookup as Prod, keyed by the field name and the descriptor of this enum's
        /// own type.
        /// </summary>
        [Register("VERBOSE")]
        public static LogLevel Verbose => Java.Lang.Object.GetObject<LogLevel>(_members.StaticFields.GetObjectValue("VERBOSE.Lcom/tealium/core/LogLevel;").Handle, JniHandleOwnership.TransferLocalRef);

        [Register("SILENT")]
        public static LogLevel Silent => Java.Lang.Object.GetObject<LogLevel>(_members.StaticFields.GetObjectValue("SILENT.Lcom/tealium/core/LogLevel;").Handle, JniHandleOwnership.TransferLocalRef);
    }
}
