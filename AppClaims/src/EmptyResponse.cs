namespace App.Claims
{
    /// <summary>
    /// Message without any content.
    /// </summary>
    internal sealed class EmptyResponse : MessageBase
    {
    }
}
