/*
 * Holds one shared string constant, Value, for use as a bundle key.
 */
namespace App.Claims
{
    internal static class BundleKey
    {
        public const string Value = "Value";
    }
}
