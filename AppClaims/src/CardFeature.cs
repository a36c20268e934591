/*
 * Defines combinable bit flags for card features; the values 2, 256 and 1024 have no member.
 */
namespace App.Claims
{
    using System;

    [Flags]
    public enum CardFeature
    {
        Flag1 = 1,
        Flag4 = 4,
        Flag8 = 8,
        Flag16 = 16,
        Flag32 = 32,
        Flag64 = 64,
        Flag128 = 128,
        Flag512 = 512,
        Flag2048 = 2048,
        Flag4096 = 4096,
        Flag8192 = 8192,
    }
}
