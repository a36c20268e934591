/*
 * Lists content types; PDF is the only member.
 */
namespace App.Claims
{
    internal enum ContentType
    {
        Pdf,
    }
}
