/*
 * Turns a cover type into a priority by casting the numeric value of its category.
 */
namespace App.Claims
{
    internal static class CoverTypeMapper
    {
        public static Priority ToPriority(CoverType coverType) => (Priority)coverType.ToCategory();
    }
}
