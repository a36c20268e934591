namespace App.Claims
{
    public enum CoverType
    {
        /// <summary>
        /// Hospital is the zero value and so the default for an unset field.
        /// </summary>
        Hospital,
        Extras,
        Combined,
        Basic,
        Premium,
        Ancillary,
        Travel,
        Other,

        // The other version's names, by the values the running MembershipService gives them.
        Unknown = Travel,
        AgeLimitReached = Other,
        HighValue = Hospital,
        ExemptStandard = Extras,
        ExemptEnhanced = Combined,
        OrganisationStandard = Basic,
        OrganisationEnhanced = Premium,
        IndividualEnhanced = Ancillary,
        IndividualStandard = Travel,
    }
}
