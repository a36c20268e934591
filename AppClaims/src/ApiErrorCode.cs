/*
 * Lists numeric error codes in blocks of tens starting at 10010, with Unknown set to -1, outside
 * every block.
 */
namespace App.Claims
{
    internal enum ApiErrorCode
    {
        Code10010 = 10010,
        Code10011 = 10011,
        Code10012 = 10012,
        Code10013 = 10013,
        Code10014 = 10014,
        Code10015 = 10015,
        Code10016 = 10016,
        Code10020 = 10020,
        Code10021 = 10021,
        Code10022 = 10022,
        Code10023 = 10023,
        Code10030 = 10030,
        Code10031 = 10031,
        Code10032 = 10032,
        Code10033 = 10033,
        Code10034 = 10034,
        Code10035 = 10035,
        Code10040 = 10040,
        Code10041 = 10041,
        Code10042 = 10042,
        Code10043 = 10043,
        /// <summary>
        /// Casting an unlisted number such as (ApiErrorCode)10017 gives an unnamed value, not
        /// Unknown.
        /// </summary>
        Unknown = -1,
    }
}
