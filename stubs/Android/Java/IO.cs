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

        public File(string parent, string child) : this(System.IO.Path.Combine(parent, child)) { }

        public string Path { get; }

        public string AbsolutePath => System.IO.Path.GetFullPath(Path);

        public bool CreateNewFile()
        {
            if (System.IO.File.Exists(Path)) return false;
            // Check and create are separate steps here, unlike Java's atomic createNewFile, and
            // failures throw .NET exceptions, not IOException.
            System.IO.File.Create(Path).Dispose();
            return true;
        }

        public override string ToString() => Path;
    }

    [Register("java/io/IOException", DoNotGenerateAcw = true)]
    public partial class IOException : Java.Lang.Exception
    {
        public IOException(string message) : base(message) { }
        public IOException(string message, Java.Lang.Throwable cause) : base(message, cause) { }
    }

    public partial class UnsupportedEncodingException : IOException
    {
        public UnsupportedEncodingException(string message) : base(message) { }
    }
}
