namespace App.Claims
{
    internal static class ValidAttachmentsExtensions
    {
        // No file gives this list; it is the one the claim flows beside it accept.
        public static readonly string[] StandardExtensions = { ".jpg", ".jpeg", ".png", ".gif", ".pdf", ".bmp" };
    }
}
