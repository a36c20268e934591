// Stand-in for Android.Util.Log: log lines go to the device's standard error.
using System;

namespace Android.Util
{
    public static partial class Log
    {
        public static int Debug(string tag, string msg) => Write("D", tag, msg);
        public static int Debug(string tag, string format, params object[] args) => Write("D", tag, Format(format, args));
        public static int Info(string tag, string msg) => Write("I", tag, msg);
        public static int Info(string tag, string format, params object[] args) => Write("I", tag, Format(format, args));
        public static int Warn(string tag, string msg) => Write("W", tag, msg);
        public static int Warn(string tag, string format, params object[] args) => Write("W", tag, Format(format, args));
        public static int Error(string tag, string msg) => Write("E", tag, msg);
        public static int Error(string tag, string format, params object[] args) => Write("E", tag, Format(format, args));
        public static int Verbose(string tag, string msg) => Write("V", tag, msg);
        public static int Wtf(string tag, string msg) => Write("F", tag, msg);
        /// <summary>
        /// Always true, unlike Android, where Debug and Verbose are off for a tag by default.
        /// </summary>
        public static bool IsLoggable(string tag, LogPriority level) => true;

        private static string Format(string format, object[] args)
        {
            if (args == null || args.Length == 0) return format;
            try { return string.Format(format, args); } catch (FormatException) { return format + " " + string.Join(" ", args); }
        }

        private static int Write(string level, string tag, string msg)
        {
            Console.Error.WriteLine(level + "/" + tag + ": " + msg);
            // Android returns the number of bytes written; this always gives 0.
            return 0;
        }
    }

    public enum LogPriority
    {
        Verbose = 2,
        Debug = 3,
        Info = 4,
        Warn = 5,
        Error = 6,
        Assert = 7,
    }
}
