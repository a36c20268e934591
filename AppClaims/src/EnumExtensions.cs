namespace App.Claims
{
    using System;
    using System.ComponentModel;
    using System.Resources;
    using System.Reflection;

    /// <summary>
    /// Enum Extensions.
    /// </summary>
    internal static class EnumExtensions
    {
        /// <summary>
        /// Get Description attribute value of the enumeration value.
        /// </summary>
        /// <param name="enumValue">Enumeration Value.</param>
        /// <returns>Value of the description attribute if any or else null.</returns>
        public static string GetDescription(this Enum enumValue)
        {
            // Flag combinations or values without a named member give no field, so null is
            // returned.
            FieldInfo fieldInfo = enumValue.GetType().GetField(enumValue.ToString());
            if (fieldInfo == null)
            {
                return null;
            }

            // Only a DescriptionAttribute on the enum member counts; members without one return
            // null.
            DescriptionAttribute attribute = (DescriptionAttribute)fieldInfo.GetCustomAttribute(typeof(DescriptionAttribute));
            if (attribute == null)
            {
                return null;
            }

            return attribute.Description;
        }
    }
}
