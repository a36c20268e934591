/*
 * API response whose result is an array of service messages.
 */
namespace App.Claims
{
    public interface IApiResponse
    {
        ServiceMessage[] Result { get; }
    }
}
