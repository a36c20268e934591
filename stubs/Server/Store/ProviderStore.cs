// Find-a-provider data: the provider type codes, providers at their locations, localities (postcode and suburb) and the
// fund's branches, seeded around Sydney (the device's location) and Melbourne.
using System.Collections.Generic;
using System.Linq;
using Stubs.Server.Models;

namespace Stubs.Server
{
    public sealed partial class MemoryStore
    {
        public List<ProviderTypeCode> ProviderTypes { get; } = new List<ProviderTypeCode>
        {
            new ProviderTypeCode
            {
                Code = "ExtraProvider", Name = "Extras",
                SubTypes = new[] { ProviderSubType("Dentist"), ProviderSubType("Physiotherapist"), ProviderSubType("Optician"), ProviderSubType("Chiropractor") },
            },
            new ProviderTypeCode { Code = "MedicalProvider", Name = "Medical", SubTypes = new[] { ProviderSubType("GeneralPractitioner"), ProviderSubType("Cardiologist") } },
            new ProviderTypeCode { Code = "Hospital", Name = "Hospitals" },
        };

        public List<Provider> Providers { get; } = new List<Provider>
        {
            ProviderAt("ExtraProvider", "Dentist", "Dr Mia Chen", "Harbour Dental", "1 Sample Lane", "Sydney", "NSW", "2000", -33.8651, 151.2099, "2401001A", "81"),
            ProviderAt("ExtraProvider", "Dentist", "Dr Omar Haddad", "Harbour Dental", "1 Sample Lane", "Sydney", "NSW", "2000", -33.8651, 151.2099, "2401002B", "81"),
            ProviderAt("ExtraProvider", "Dentist", "Dr Grace Lee", "Parramatta Smiles", "40 Example Road", "Parramatta", "NSW", "2150", -33.8150, 151.0011, "2401003C"),
            ProviderAt("ExtraProvider", "Dentist", "Dr Ben Walsh", "Carlton Dental", "9 Sample Street", "Carlton", "VIC", "3053", -37.8001, 144.9671, "2401004D"),
            ProviderAt("ExtraProvider", "Physiotherapist", "Jordan Park", "Surry Hills Physio", "22 Example Street", "Surry Hills", "NSW", "2010", -33.8861, 151.2111, "2401005E", "80"),
            ProviderAt("ExtraProvider", "Optician", null, "Clearview Optical", "5 Sample Arcade", "Sydney", "NSW", "2000", -33.8732, 151.2069, "2401006F", "88"),
            ProviderAt("MedicalProvider", "GeneralPractitioner", "Dr Priya Nair", "City Medical Centre", "70 Example Street", "Sydney", "NSW", "2000", -33.8700, 151.2060, "2401007G"),
            ProviderAt("MedicalProvider", "GeneralPractitioner", "Dr Sean Doyle", "Carlton Family Doctors", "88 Sample Street", "Carlton", "VIC", "3053", -37.8010, 144.9660, "2401008H"),
            ProviderAt("Hospital", string.Empty, null, "Sample Private Hospital", "100 Example Road", "Camperdown", "NSW", "2050", -33.8890, 151.1870, "H0001"),
        };

        public List<Locality> Localities { get; } = new List<Locality>
        {
            LocalityAt("2000", "SYDNEY", "NSW", -33.8688, 151.2093),
            LocalityAt("2010", "SURRY HILLS", "NSW", -33.8861, 151.2111),
            LocalityAt("2050", "CAMPERDOWN", "NSW", -33.8890, 151.1870),
            LocalityAt("2060", "NORTH SYDNEY", "NSW", -33.8390, 151.2070),
            LocalityAt("2150", "PARRAMATTA", "NSW", -33.8150, 151.0011),
            LocalityAt("3000", "MELBOURNE", "VIC", -37.8136, 144.9631),
            LocalityAt("3053", "CARLTON", "VIC", -37.8001, 144.9671),
        };

        public List<Branch> Branches { get; } = new List<Branch>
        {
            new Branch { Id = "B01", BranchName = "Sydney CBD", Address1 = "2 Sample Place", Suburb = "Sydney", StateAbbr = "NSW", PostCode = "2000", Phone = "0290000001", LocationPoint = IndexPointAt(-33.8704, 151.2078) },
            new Branch { Id = "B02", BranchName = "Parramatta", Address1 = "Shop 4", Address2 = "15 Example Road", Suburb = "Parramatta", StateAbbr = "NSW", PostCode = "2150", Phone = "0290000002", LocationPoint = IndexPointAt(-33.8170, 151.0040) },
            new Branch { Id = "B03", BranchName = "Melbourne", Address1 = "3 Sample Walk", Suburb = "Melbourne", StateAbbr = "VIC", PostCode = "3000", Phone = "0390000003", LocationPoint = IndexPointAt(-37.8150, 144.9660) },
        };

        private static ProviderTypeCode ProviderSubType(string code) => new ProviderTypeCode { Code = code, Name = code };

        private static Provider ProviderAt(string category, string subType, string person, string facility, string street, string suburb, string state, string postcode, double latitude, double longitude, string number, params string[] agreements) =>
            new Provider
            {
                Category = category, SubType = subType, PersonName = person, FacilityName = facility, StreetAddress1 = street, Suburb = suburb, State = state,
                Postcode = postcode, Location = new GeoPoint { Latitude = latitude, Longitude = longitude }, ProviderNumber = number, AgreementCodes = agreements,
                FacilityPhone = "6129" + string.Concat(number.Where(char.IsDigit)).PadLeft(6, '0')[^6..], FacilityWebsite = "www." + facility.ToLowerInvariant().Replace(" ", string.Empty) + ".example",
            };

        private static Locality LocalityAt(string postcode, string name, string state, double latitude, double longitude) =>
            new Locality { Id = postcode + "-" + name.Replace(' ', '-'), Postcode = postcode, LocalityName = name, State = state, LocationPoint = IndexPointAt(latitude, longitude) };

        private static IndexPoint IndexPointAt(double latitude, double longitude) => new IndexPoint { Coordinates = new[] { longitude, latitude } };
    }
}
