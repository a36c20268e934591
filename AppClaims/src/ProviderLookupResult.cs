/*
 * Value type for the result of a provider search. Each of its three factory methods sets Status,
 * and where it applies also Providers or Error.
 */
namespace App.Claims
{
    /// <summary>
    /// Outcome of a provider search.
    /// </summary>
    public struct ProviderLookupResult
    {
        public enum ResultStatus
        {
            None,
            Success,
            Cancelled,
            NetworkError,
            Failed,
            NoConnection = NetworkError,
        }

        public IEnumerable<ProviderDetails> Providers { get; private set; }

        public ResultStatus Status { get; private set; }

        public string Error { get; private set; }

        /// <summary>
        /// Returned when validation fails before any lookup is made; Providers and Error stay null.
        /// </summary>
        public static ProviderLookupResult Invalid() => new ProviderLookupResult { Status = ResultStatus.None };

        public static ProviderLookupResult FromProviders(IEnumerable<ProviderDetails> providers) => new ProviderLookupResult { Status = ResultStatus.Success, Providers = providers };

        /// <summary>
        /// Cancellation takes precedence over the other flags. Otherwise an unexpected exception
        /// maps to NetworkError, which NoConnection aliases, and any other failure maps to Failed.
        /// </summary>
        public static ProviderLookupResult Failure(string error, bool isCancelled, bool isUnexpectedException) => new ProviderLookupResult
        {
            Error = error,
            Status = isCancelled ? ResultStatus.Cancelled : isUnexpectedException ? ResultStatus.NetworkError : ResultStatus.Failed,
        };
    }
}
