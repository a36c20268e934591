/*
 * Account management service that also handles a URL with optional query parameters and returns a
 * boolean.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace App.Claims
{
    public interface IAccountManagementFlow : IAccountManagementService
    {
        Task<bool> ProcessUrlAsync(string url, IDictionary<string, string>? queryParameters, bool isClosedFromWeb);
    }
}
