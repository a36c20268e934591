/*
 * Wraps common .NET primitives and strings in their Java.Lang counterparts so that they can be
 * passed to Android APIs. Null input, and any type without a case below, yields null.
 */
using System;
using Java.Lang;
using Boolean = Java.Lang.Boolean;
using Byte = Java.Lang.Byte;
using Double = Java.Lang.Double;
using Float = Java.Lang.Float;
using Integer = Java.Lang.Integer;
using Long = Java.Lang.Long;
using Object = Java.Lang.Object;
using Short = Java.Lang.Short;
using String = Java.Lang.String;

namespace App.Claims
{
    public static class JavaObjectExtensions
    {
        public static Object ToJavaObject(this object obj)
        {
            try
            {
                if (obj == null)
                    return null;

                switch (obj)
                {
                    case bool b:
                        return new Boolean(b);
                    // Only signed sbyte maps to Java Byte. An unsigned byte has no case and falls
                    // through to the default branch.
                    case sbyte sb:
                        return new Byte(sb);
                    case char c:
                        return new Character(c);
                    case short s:
                        return new Short(s);
                    case int i:
                        return new Integer(i);
                    case long l:
                        return new Long(l);
                    case float f:
                        return new Float(f);
                    case double d:
                        return new Double(d);
                    case string str:
                        return new String(str);
                    default:
                        // Thrown only to reach the catch below, so callers receive null rather
                        // than an exception.
                        throw new ArgumentException($"Couldn't convert {obj.GetType()} to an appropriate java counterpart");
                }
            }
            catch (System.Exception)
            {
                return null;
            }
        }
    }
}
