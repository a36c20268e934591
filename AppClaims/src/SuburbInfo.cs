namespace App.Claims;

using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;

/// <summary>
/// Places search Model.
/// </summary>
public sealed class SuburbInfo
{
    /// <summary>
    /// Gets or sets post code.
    /// </summary>
    public string PostCode { get; set; }

    /// <summary>
    /// Gets or sets suburb name.
    /// </summary>
    public string SuburbName { get; set; }

    /// <summary>
    /// Gets or sets suburb state.
    /// </summary>
    public string State { get; set; }

    /// <summary>
    /// Gets or sets suburb geo coordinates.
    /// </summary>
    public Position Position { get; set; }

    /// <summary>
    /// Gets or sets suburb id.
    /// </summary>
    public string SuburbId { get; set; }

    /// <summary>
    /// Converts into string representation.
    /// </summary>
    /// <returns>String Representation.</returns>
    public override string ToString()
    {
        // The result is the postcode, then "&", then the suburb name in Pascal case.
        return string.Format(this.PostCode + "&" + StringExtensions.ToPascalCase(this.SuburbName, false), Array.Empty<object>());
    }

    /// <summary>
    /// Gets Location model object from Suburb.
    /// </summary>
    /// <param name="suburb">Suburb.</param>
    /// <returns>Location model.</returns>
    public static SuburbInfo FromLocality(AddressRecord suburb)
    {
        // Name, postcode, state and id are copied as they are, with no checks.
        var locationModel = new SuburbInfo
        {
            SuburbName = suburb.LocalityName,
            PostCode = suburb.Postcode,
            State = suburb.State,
            SuburbId = suburb.Id,
        };

        // Coordinates are stored longitude first, so index 1 is latitude and index 0 is longitude.
        // Swapping them would misplace the position.
        var latitude = suburb.LocationPoint.Coordinates[1];
        var longitude = suburb.LocationPoint.Coordinates[0];

        locationModel.Position = new Position
        {
            Latitude = latitude,
            Longitude = longitude,
        };

        return locationModel;
    }
}
