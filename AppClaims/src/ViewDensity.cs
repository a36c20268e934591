/*
 * Three densities; Docked, Floating and Normal alias Compact, Regular and Spacious, at values 0 to
 * 2.
 */
namespace App.Claims
{
    public enum ViewDensity
    {
        Compact,
        Regular,
        Spacious,
        /// <summary>
        /// ToString on an aliased value may return either name.
        /// </summary>
        Docked = Compact,
        Floating = Regular,
        Normal = Spacious,
    }
}
