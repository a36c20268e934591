namespace App.Claims
{
    /// <summary>
    /// Return URL request.
    /// </summary>
    internal sealed class ReturnUrlRequest
    {
        /// <summary>
        /// Gets or sets return URL.
        /// </summary>
        public string ReturnUrl { get; set; }
    }
}
