namespace App.Claims
{
    using System;
    using System.ComponentModel;
    using System.Reflection;

    /// <summary>
    /// Enum Extensions.
    /// </summary>
    internal static class EnumExtensions
    {
        /// <summary>
        /// Gets the value of the <see cref="DescriptionAttribute"/> of an enum member.
        /// </summary>
        /// <param name="theEnum">The <see cref="Enum"/>.</param>
        /// <returns>Returns the description, or null when there is none.</returns>
        public static string? GetDescription(this Enum theEnum)
        {
            // Flags combinations or undefined values have no matching field and so give null.
            FieldInfo? field = theEnum.GetType().GetField(theEnum.ToString());
            if (field == null)
            {
                return null;
            }

            // Members without a Description attribute give null rather than their name.
            var attribute = (DescriptionAttribute?)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            if (attribute == null)
            {
                return null;
            }

            return attribute.Description;
        }
    }
}
