namespace Bravavel.Mobile.MyBravavel.Core.Constants
{
    internal static class Claims
    {
        // No file gives the text: a plain prefix before the claim number.
        public const string Reference = "Ref ";
    }
}
