/*
 * Claim status values under the Flags attribute, including All and a negative Invalid.
 */
using System;

namespace App.Claims
{
    [Flags]
    public enum ClaimStatusFlags
    {
        All = 7,
        Submitted = 2,
        Declined = 5,
        Approved = 4,
        Closed = 6,
        Pending = 3,
        Invalid = -1,
    }
}
