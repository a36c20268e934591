/*
 * Holds two fixed lookup arrays: PrimaryHosts has eight entries and SecondaryHosts seven
 * identifier strings, created once when the class initializes.
 */
namespace App.Claims;

/// <summary>
/// Fixed lookup tables
/// </summary>
internal static class StringTables
{
    /// <summary>
    /// Eight entries, so valid indexes run 0 through 7.
    /// </summary>
    public static readonly string[] PrimaryHosts = new[]
    {
        string.Empty,
        string.Empty,
        string.Empty,
        string.Empty,
        string.Empty,
        string.Empty,
        string.Empty,
        string.Empty
    };

    /// <summary>
    /// Seven entries, so valid indexes run 0 through 6.
    /// </summary>
    public static readonly string[] SecondaryHosts = new[]
    {
        "2f7cf849-8ec7-4158-ab2d-3f422dcb81ed",
        "f4329279-7b24-4e06-bf19-2f9104bb6f0c",
        "76e57d2a-dc81-48f6-a4d6-698b5f945cd7",
        "637175b2-beae-4388-bb44-0357ef064266",
        "9fc49b18-e687-4fd6-be0c-70c2df57b995",
        "d99fdf01-3d9e-406e-8e19-1a42cf69bc3c",
        "63366147-204f-4693-907b-717db7e3e00f"
    };
}
