namespace App.Claims
{
    /// <summary>
    /// A claim flow that can pay by cheque to an address.
    /// </summary>
    public interface IChequeClaim
    {
        string ChequeSendToAddress { get; set; }
    }
}
