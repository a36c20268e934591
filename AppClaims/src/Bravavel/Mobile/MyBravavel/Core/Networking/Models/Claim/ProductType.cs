/*
 * Flags enum: Hospital 1, Ancillary 2 and Ambulance 4 are single bits, and each combined name is
 * their OR, for example Hospital|Ambulance = 5.
 */
using System;

namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim
{
    [Flags]
    public enum ProductType
    {
        Unknown = 0,
        Hospital = 1,
        Ancillary = 2,
        HospitalAndAncillary = 3,
        Ambulance = 4,
        HospitalWithAmbulance = 5,
        AncillaryWithAmbulance = 6,
        HospitalAndAncillaryWithAmbulance = 7
    }
}
