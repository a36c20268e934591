// Stand-in for Mono.Android's java.lang bindings: boxed values, String and CharSequence, Enum, Class,
// the exceptions the app throws or catches, Runnable, JavaSystem, Math and Character.
using System;
using Android.Runtime;

namespace Java.Lang
{
    public partial interface ICharSequence : IJavaObject
    {
        /// <summary>
        /// An index out of range throws .NET's IndexOutOfRangeException here, where Java throws
        /// StringIndexOutOfBoundsException.
        /// </summary>
        char CharAt(int index) => ToString()[index];
    }

    public partial interface IRunnable : IJavaObject
    {
        void Run();
    }

    /// <summary>A boxed value on the Java side.</summary>
    public partial class Boxed<T> : Object
    {
        public Boxed(T value) { Value = value; }
        public T Value { get; }
        /// <summary>
        /// Text comes from .NET formatting, so it can differ from Java's: a Boolean gives "True"
        /// rather than "true", and Double 1.0 gives "1" rather than "1.0".
        /// </summary>
        public override string ToString() => Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture);
        public override bool Equals(object obj) => obj is Boxed<T> other && Equals(Value, other.Value);
        public override int GetHashCode() => Value?.GetHashCode() ?? 0;
    }

    [Register("java/lang/String", DoNotGenerateAcw = true)]
    public sealed partial class String : Boxed<string>, ICharSequence
    {
        public String() : base(string.Empty) { }
        public String(string value) : base(value) { }
        public int Length() => Value.Length;
        public static implicit operator string(String value) => value?.Value;
    }

    [Register("java/lang/Integer", DoNotGenerateAcw = true)]
    public sealed partial class Integer : Boxed<int>
    {
        public Integer(int value) : base(value) { }
        public int IntValue() => Value;
    }

    [Register("java/lang/Long", DoNotGenerateAcw = true)]
    public sealed partial class Long : Boxed<long>
    {
        public Long(long value) : base(value) { }
        public long LongValue() => Value;
    }

    [Register("java/lang/Boolean", DoNotGenerateAcw = true)]
    public sealed partial class Boolean : Boxed<bool>
    {
        public Boolean(bool value) : base(value) { }
        public bool BooleanValue() => Value;
    }

    [Register("java/lang/Double", DoNotGenerateAcw = true)]
    public sealed partial class Double : Boxed<double>
    {
        public Double(double value) : base(value) { }
        public double DoubleValue() => Value;
    }

    [Register("java/lang/Float", DoNotGenerateAcw = true)]
    public sealed partial class Float : Boxed<float>
    {
        public Float(float value) : base(value) { }
        public float FloatValue() => Value;
    }

    [Register("java/lang/Short", DoNotGenerateAcw = true)]
    public sealed partial class Short : Boxed<short>
    {
        public Short(short value) : base(value) { }
    }

    [Register("java/lang/Byte", DoNotGenerateAcw = true)]
    public sealed partial class Byte : Boxed<sbyte>
    {
        public Byte(sbyte value) : base(value) { }
    }

    [Register("java/lang/Character", DoNotGenerateAcw = true)]
    public sealed partial class Character : Boxed<char>
    {
        public Character(char value) : base(value) { }

        /// <summary>Java's directionality codes: 0 left-to-right, 1 right-to-left, 2 right-to-left Arabic, -1 undefined.</summary>
        public static sbyte GetDirectionality(char ch)
        {
            // Only these ranges are mapped, so every other letter gives 0 and every non-letter -1,
            // whereas Java also returns codes such as European number (3) or whitespace (12).
            if (ch >= '\u0600' && ch <= '\u06FF' || ch >= '\u0750' && ch <= '\u077F') return 2;
            if (ch >= '\u0590' && ch <= '\u05FF') return 1;
            return char.IsLetter(ch) ? (sbyte)0 : (sbyte)-1;
        }
    }

    [Register("java/lang/Enum", DoNotGenerateAcw = true)]
    public abstract partial class Enum : Object
    {
        protected Enum(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    [Register("java/lang/Class", DoNotGenerateAcw = true)]
    public sealed partial class Class : Object
    {
        private Class(Type type) { Type = type; }

        public Type Type { get; }

        /// <summary>
        /// Gives the managed type's full name, not the Java class name that Class.getName returns.
        /// </summary>
        public string Name => Type.FullName;

        public static Class FromType(Type type) => new Class(type);
    }

    [Register("java/lang/Runnable", DoNotGenerateAcw = true)]
    public sealed partial class Runnable : Object, IRunnable
    {
        private readonly Action handler;

        public Runnable(Action handler) { this.handler = handler; }

        public void Run() => handler?.Invoke();
    }

    public static partial class JavaSystem
    {
        public static long CurrentTimeMillis() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }

    public static partial class Math
    {
        public static double Abs(double a) => System.Math.Abs(a);
        public static double Floor(double a) => System.Math.Floor(a);
        public static int Max(int a, int b) => System.Math.Max(a, b);
        public static float Max(float a, float b) => System.Math.Max(a, b);
    }

    [Register("java/lang/Exception", DoNotGenerateAcw = true)]
    public partial class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
        public Exception(string message, Throwable cause) : base(message, cause) { }
        protected Exception(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    [Register("java/lang/RuntimeException", DoNotGenerateAcw = true)]
    public partial class RuntimeException : Exception
    {
        public RuntimeException() { }
        public RuntimeException(string message) : base(message) { }
        protected RuntimeException(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    [Register("java/lang/IllegalArgumentException", DoNotGenerateAcw = true)]
    public partial class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException() { }
        public IllegalArgumentException(string message) : base(message) { }
    }

    [Register("java/lang/IllegalStateException", DoNotGenerateAcw = true)]
    public partial class IllegalStateException : RuntimeException
    {
        public IllegalStateException() { }
        public IllegalStateException(string message) : base(message) { }
    }

    [Register("java/lang/IndexOutOfBoundsException", DoNotGenerateAcw = true)]
    public partial class IndexOutOfBoundsException : RuntimeException
    {
        public IndexOutOfBoundsException() { }
        public IndexOutOfBoundsException(string message) : base(message) { }
    }

    [Register("java/lang/NullPointerException", DoNotGenerateAcw = true)]
    public partial class NullPointerException : RuntimeException
    {
        public NullPointerException() { }
        public NullPointerException(string message) : base(message) { }
    }
}
