namespace App.Claims
{
    /// <summary>
    /// Outcome of an access verification screen; going back from the early-exit screen retries,
    /// exiting abandons.
    /// </summary>
    public enum PolicyCollection
    {
        Dismissed,
        Failed,
        Next,
        Back,
        Exit,
        Retry = Back,
        Abort = Exit,
    }
}
