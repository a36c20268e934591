/*
 * Wraps a boxed .NET primitive or string in the matching Java.Lang boxed object for Android Java
 * APIs. It returns null for null input, for an unsupported type, or if construction fails.
 */
namespace App.Claims;

public static class JavaObjectExtensions
{
    /// <summary>
    /// Convert an object to java.lang.Object
    /// </summary>
    /// <param name="value">The value to convert</param>
    /// <returns>The java.lang.Object representation of the value</returns>
    public static Java.Lang.Object? ToJavaObject(this object value)
    {
        // Any outcome other than a successful wrap gives null, because the catch below swallows
        // both the ArgumentException for unsupported types and any failure in a Java constructor.
        try
        {
            if (value is null)
            {
                return null;
            }

            if (value is bool boolValue)
            {
                return new Java.Lang.Boolean(boolValue);
            }

            // Only sbyte matches here, so an unsigned byte, like decimal or ushort, falls through
            // to the exception and comes back as null.
            if (value is sbyte byteValue)
            {
                return new Java.Lang.Byte(byteValue);
            }

            if (value is char charValue)
            {
                return new Java.Lang.Character(charValue);
            }

            if (value is short shortValue)
            {
                return new Java.Lang.Short(shortValue);
            }

            if (value is int intValue)
            {
                return new Java.Lang.Integer(intValue);
            }

            if (value is long longValue)
            {
                return new Java.Lang.Long(longValue);
            }

            if (value is float floatValue)
            {
                return new Java.Lang.Float(floatValue);
            }

            if (value is double doubleValue)
            {
                return new Java.Lang.Double(doubleValue);
            }

            if (value is not string stringValue)
            {
                throw new System.ArgumentException($"{StringTable3.Get(27911)}{value.GetType()}{StringTable3.Get(27952)}");
            }

            return new Java.Lang.String(stringValue);
        }
        catch (System.Exception)
        {
            return null;
        }
    }
}
