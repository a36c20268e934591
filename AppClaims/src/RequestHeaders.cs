namespace App.Claims
{
    /// <summary>
    /// Names of the request headers that tie a hand-built request to the session and the call.
    /// </summary>
    internal static class RequestHeaders
    {
        public const string SequenceId = SessionRefreshHandler.SessionHeaderName;

        public const string CorrelationId = ResilientHandler.CorrelationHeader;
    }
}
