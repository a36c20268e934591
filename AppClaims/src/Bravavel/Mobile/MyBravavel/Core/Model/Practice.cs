using System;
using App.Claims;
using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;
using Newtonsoft.Json;

namespace Bravavel.Mobile.MyBravavel.Core.Model
{
    /// <summary>
    /// Practices Model
    /// </summary>
    public sealed class Practice : IEquatable<Practice>
    {
        /// <summary>
        /// Gets or sets a value indicating whether BravavelOwned logic.
        /// </summary>
        public bool IsBravavelOwnedOpticalProvider { get; set; }

        /// <summary>
        /// Gets or sets Practice ID
        /// </summary>
        public string PracticeId { get; set; }

        /// <summary>
        /// Gets or sets practice name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets practice address
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// Gets or sets practice Attributes
        /// </summary>
        public string Attributes { get; set; }

        /// <summary>
        /// Gets or sets a value indicating partnership type
        /// </summary>
        public PartnershipType Type { get; set; }

        /// <summary>
        /// Gets or sets a value indicating distance.
        /// </summary>
        public double Distance { get; set; }

        /// <summary>
        /// Gets or sets practice phone
        /// </summary>
        public string PhoneNumber { get; set; }

        /// <summary>
        /// Gets or sets practice location
        /// </summary>
        public Position Location { get; set; }

        /// <summary>
        /// Gets or sets practice website
        /// </summary>
        public string Web { get; set; }

        /// <summary>
        /// Gets or sets additional info
        /// </summary>
        public string AdditionalInfo { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether provider is a practice.
        /// </summary>
        public bool IsPractice { get; set; }

        /// <summary>
        /// Gets or sets the order priority of practices, used by front end.
        /// </summary>
        public int PriorityOrder { get; set; }

        /// <summary>
        /// Gets or sets Organization name for practices.
        /// </summary>
        public string OrganizationName { get; set; }

        /// <summary>
        /// Converts a provider search result into a Practice.
        /// </summary>
        /// <param name="provider">Provider to Convert</param>
        /// <param name="userLocation">
        /// search location, used to calculate the distance; when null the distance is not set.</param>
        /// <returns>Practice</returns>
        public static Practice FromSearchResult(
            GapCoverProvider provider,
            Position userLocation)
        {
            var addressBuilder = string.Empty;
            if (!string.IsNullOrEmpty(provider.Address1))
            {
                addressBuilder += provider.Address1;
            }

            if (!string.IsNullOrEmpty(provider.Address2))
            {
                addressBuilder = $"{addressBuilder}, {provider.Address2}";
            }

            // Suburb is always appended with a leading separator, so without Address1 or Address2
            // the result starts with ", ".
            addressBuilder = $"{addressBuilder}, {provider.Suburb}";
            // Only the street and suburb part is title-cased; state abbreviation and postcode are
            // appended after this so their casing is kept.
            addressBuilder = StringExtensions.ToPascalCase(addressBuilder, false);
            addressBuilder = $"{addressBuilder}, {provider.StateAbbr}";
            addressBuilder = $"{addressBuilder}, {provider.PostCode}";

            var practice = new Practice
            {
                PracticeId = provider.Id,
                Name = provider.OrgName != null ? StringExtensions.ToPascalCase(provider.OrgName, false) : null,
                Address = addressBuilder,
                Attributes = null,
                PhoneNumber = provider.Phone,
                Location = provider.LocationPoint != null ? new Position
                {
                    Latitude = provider.LocationPoint.Coordinates[1],
                    Longitude = provider.LocationPoint.Coordinates[0]
                } : null,
                Web = NormalizeWebsite(provider.Web),
            };

            // Distance stays 0 when either position is missing, so a 0 can mean "unknown" as well
            // as "same place".
            if (userLocation != null &&
                practice.Location != null)
            {
                practice.Distance = practice.Location.DistanceTo(userLocation);
            }

            // Search results are never marked as partners here.
            practice.Type = PartnershipType.None;

            return practice;
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            // Non-Practice objects and null compare unequal.
            return obj is Practice other && this.Equals(other);
        }

        /// <inheritdoc/>
        public bool Equals(Practice other)
        {
            if (other == null)
            {
                return false;
            }

            var practiceId = other.PracticeId?.Equals(this.PracticeId) ?? false;
            var name = other.Name?.Equals(this.Name) ?? false;
            var address = other.Address?.Equals(this.Address) ?? false;
            // Equal when the addresses match and either the IDs or the names match. A null Address
            // on the argument never compares equal, so two entries without an address are unequal
            // even if their IDs match.
            return (practiceId || name) && address;
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // Hashes the address only, never the ID or name, since two entries can be equal by ID
            // while their names differ, or equal by name while their IDs differ.
            return HashCode.Combine(this.Address);
        }

        /// <summary>
        /// Verify if website is absolute url and if it is not return empty String.
        /// </summary>
        /// <param name="website">The website url.</param>
        /// <returns>Verified url.</returns>
        private static string NormalizeWebsite(string website)
        {
            if (!string.IsNullOrEmpty(website))
            {
                try
                {
                    var url = new UriBuilder(website).Uri;
                    if (url.IsAbsoluteUri)
                    {
                        return url.AbsoluteUri;
                    }
                }
                catch (UriFormatException)
                {
                }
            }

            // Null, empty and unparseable input all give an empty string, never null.
            return string.Empty;
        }
    }
}
