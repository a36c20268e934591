namespace App.Claims
{
    using System.Threading.Tasks;

    /// <summary>
    /// APIs the Authentication service.
    /// </summary>
    public interface IPinningService
    {
        /// <summary>
        /// Gets the pinning keys for the given security scope asynchronous.
        /// </summary>
        /// <param name="securityScope">The security scope.</param>
        /// <returns>A task representing the asynchronous operation. The result is an array of pinning keys.</returns>
        Task<string[]> GetPinningKeysAsync(SecurityScope securityScope);

        /// <summary>
        /// Gets the security scope for URI asynchronous.
        /// </summary>
        /// <param name="uri">The uri.</param>
        /// <returns>A task representing the asynchronous operation. The result is the security scope.</returns>
        Task<SecurityScope> GetSecurityScopeForUriAsync(string uri);
    }

    /// <summary>
    /// Security scope.
    /// </summary>
    public enum SecurityScope
    {
        /// <summary>
        /// The Ios development api.
        /// </summary>
        First,

        /// <summary>
        /// The Android development api.
        /// </summary>
        Second,

        /// <summary>
        /// Production api.
        /// </summary>
        Third,

        /// <summary>
        /// Production tls website.
        /// </summary>
        Fourth,

        /// <summary>
        /// Production api without client certificate.
        /// </summary>
        Fifth,
    }
}
