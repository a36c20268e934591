/*
 * Key name under which credentials are stored.
 */
namespace App.Claims
{
    internal static class StorageConstant
    {
        public const string Credentials = "Credentials";
    }
}
