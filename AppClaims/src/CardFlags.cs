using System;

namespace App.Claims
{
    /// <summary>
    /// Feature flags of the remote configuration, as bits of its toggled and included values.
    /// </summary>
    [Flags]
    public enum CardFlags
    {
        None = 0,
        Digital = 1 << 0,
        Wallet = 1 << 1,
        Physical = 1 << 2,
        Virtual = 1 << 3,
        Premium = 1 << 4,
        Family = 1 << 5,
        Joint = 1 << 6,
        Student = 1 << 7,
        Corporate = 1 << 8,
    }
}
