namespace App.Claims
{
#pragma warning disable SA1602 // Enumeration items should be documented
    /// <summary>
    /// Kind of job error.
    /// </summary>
    public enum JobErrorKind
    {
        /// <summary>
        /// Transient is 0, so an unset JobErrorKind reads as Transient.
        /// </summary>
        Transient,
        Permanent,
        Unknown,
    }
}
