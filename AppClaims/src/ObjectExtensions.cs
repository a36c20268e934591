/*
 * Gives callers a string-table message for a non-null object and null for a null one, whatever the
 * flag's value.
 */
namespace App.Claims
{
    using JetBrains.Annotations;

    internal static class ObjectExtensions
    {
        public static string GetNullMessage([CanBeNull] this object obj, bool isCaseSensitiveContainerEditor = true)
        {
            if (isCaseSensitiveContainerEditor)
            {
                return obj != null ? StringTable3.Get(94090) : (string)null;
            }

            return obj != null ? StringTable3.Get(94090) : (string)null;
        }
    }
}
