/*
 * Creates a byte array of salt of the requested length.
 */
namespace App.Claims
{
    interface ISaltGenerator
    {
        byte[] CreateSaltBytes(int length);
    }
}
