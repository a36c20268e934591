/*
 * Reflection helpers that classify a Type: whether it is a Nullable<T> type, an enum, or a given
 * base type or a class derived from it.
 */
using System;
using System.Reflection;

namespace App.Claims
{
    internal static class TypeExtensions
    {
        /// <summary>
        /// Only this method checks for null; the other two throw NullReferenceException on a null
        /// type. Example: int? is nullable, int is not.
        /// </summary>
        public static bool IsNullableType(this Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException(StringTable3.GetString(94741));
            }

            return
                type.GetTypeInfo().IsGenericType &&
                type.GetTypeInfo().GetGenericTypeDefinition() == typeof(Nullable<>);
        }

        public static bool IsEnumType(this Type type)
        {
            return type.GetTypeInfo().IsEnum;
        }

        public static bool IsSameOrSubclassOf(this Type type, Type baseType)
        {
            // IsSubclassOf excludes the type itself and ignores interface implementation, hence
            // the separate equality check.
            return type.IsSubclassOf(baseType) || type == baseType;
        }
    }
}
