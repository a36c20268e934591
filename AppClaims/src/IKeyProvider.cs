namespace App.Claims
{
    using System.Threading.Tasks;

    /// <summary>
    /// Provides the encryption key.
    /// </summary>
    internal interface IKeyProvider
    {
        /// <summary>
        /// Gets the key.
        /// </summary>
        /// <returns>The key bytes.</returns>
        Task<byte[]> GetKeyAsync();
    }
}
