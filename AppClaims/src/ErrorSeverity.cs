namespace App.Claims
{
    /// <summary>
    /// The severity of an error.
    /// </summary>
    internal enum ErrorSeverity
    {
        /// <summary>
        /// Low severity.
        /// </summary>
        Low = 0,

        /// <summary>
        /// Medium severity.
        /// </summary>
        Medium = 1,

        /// <summary>
        /// High severity.
        /// </summary>
        High = 2,
    }
}
