using System.Collections.Generic;

namespace App.Claims
{
    /// <summary>
    /// The countries the phone screens offer; only the member's default country, as no list is at hand.
    /// </summary>
    internal static class CountryPhoneData
    {
        public static List<CountryDialCode> CountryPhoneList { get; } = new List<CountryDialCode>
        {
            new CountryDialCode("Australia", "61", "AU"),
        };
    }
}
