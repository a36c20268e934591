// Stand-in for Mono.Android's java.io bindings that the bindings and the app name.
using System;
using Android.Runtime;

namespace Java.IO
{
    public partial interface ISerializable : IJavaObject
    {
    }

    [Register("java/io/File", DoNotGenerateAcw = true)]
    public partial class File : Java.Lang.Object, ISerializable
    {
        public File(string pathname) { Path = pathname; }

        public string Path { get; }

        public string AbsolutePath => System.IO.Path.GetFullPath(Path);

        public override string ToString() => Path;
    }
}
