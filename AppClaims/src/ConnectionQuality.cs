/*
 * Three levels of connection quality, ordered from Low (0) to High (2).
 */
namespace App.Claims
{
    internal enum ConnectionQuality
    {
        Low = 0,
        Medium = 1,
        High = 2,
    }
}
