namespace App.Claims
{
    using System;
    using System.Reflection;

    /// <summary>
    /// Type Extensions
    /// </summary>
    internal static class TypeExtensions
    {
        /// <summary>
        /// Check that the type is a nullable end type.
        /// </summary>
        /// <param name="type">The type to check.</param>
        /// <returns>Boolean indicating if its a nullable type</returns>
        public static bool IsNullableType(this Type type)
        {
            if (type == null)
            {
                // The string passed here becomes the parameter name of the exception, not its
                // message.
                throw new ArgumentNullException("Type must not be null");
            }

            // This is true only for a closed Nullable<T> such as int?. Reference types give false.
            return type.GetTypeInfo().IsGenericType && type.GetTypeInfo().GetGenericTypeDefinition() == typeof(Nullable<>);
        }

        /// <summary>
        /// Check to see if the type given is an enum
        /// </summary>
        /// <param name="type">The type to check.</param>
        /// <returns>Boolean indicating if its an enum type</returns>
        public static bool IsEnumType(this Type type)
        {
            // A null type is not guarded here, unlike in IsNullableType.
            return type.GetTypeInfo().IsEnum;
        }

        /// <summary>
        /// Determines if we're a subclass of a particular type.
        /// </summary>
        /// <param name="source">The source type.</param>
        /// <param name="destination">The destination type.</param>
        /// <returns>If we're a subclass of a particular type, or of the same type.</returns>
        public static bool IsSameOrSubclassOf(this Type source, Type destination)
        {
            // IsSubclassOf does not follow interfaces, so a class implementing an interface gives
            // false for that interface.
            return source.IsSubclassOf(destination) || source == destination;
        }
    }
}
