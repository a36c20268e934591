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
    }
}
