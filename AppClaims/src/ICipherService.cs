namespace App.Claims
{
    using System.IO;
    using System.Threading.Tasks;

    /// <summary>
    /// Encrypts and decrypts streams.
    /// </summary>
    internal interface ICipherService
    {
        /// <summary>
        /// Encrypts a stream.
        /// </summary>
        /// <param name="input">The plain stream.</param>
        /// <returns>The encrypted stream.</returns>
        Task<Stream> EncryptAsync(Stream input);

        /// <summary>
        /// Decrypts a stream.
        /// </summary>
        /// <param name="input">The encrypted stream.</param>
        /// <returns>The plain stream.</returns>
        Task<Stream> DecryptAsync(Stream input);
    }
}
