// Stand-in for further members of the Android, AndroidX, Java and Maui types (see the other files of stubs/Android)
// that the app's android code calls; plain, nothing drawn, state kept in memory.
using System;

namespace Java.Lang
{
    public partial interface IRunnable : Android.Runtime.IJavaObject
    {
    }

    public partial interface ICharSequence : Android.Runtime.IJavaObject
    {
    }

    public sealed partial class Float : Boxed<float>
    {
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property)]
    public sealed partial class GeneratedEnumAttribute : Attribute
    {
    }
}

namespace Java.Util.Concurrent
{
    public partial interface IExecutor : Android.Runtime.IJavaObject
    {
        void Execute(Java.Lang.IRunnable command);
    }
}

namespace Java.IO
{
    public partial class File : Java.Lang.Object
    {
        public File(File parent, string child) : this(System.IO.Path.Combine(parent.AbsolutePath, child)) { }
    }
}

namespace Java.Lang
{
    public partial class Class : Object
    {
    }
}

namespace Android.Runtime
{
    public static partial class ResourceIdManager
    {
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed partial class PreserveAttribute : Attribute
    {
        public bool AllMembers { get; set; }
        public bool Conditional { get; set; }
    }
}
