/*
 * Dotted key recording whether the flow came from a successful PIN change.
 */
namespace App.Claims
{
    internal static class StorageKey
    {
        public const string HasFlowFromPinChangeSuccessfully = "pin.hasFlowFromPinChangeSuccessfully";
    }
}
