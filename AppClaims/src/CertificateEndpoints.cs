/*
 * Holds the expected certificate lists for the public endpoint and its redirect; both are empty
 * arrays.
 */
namespace App.Claims
{
    internal static class CertificateEndpoints
    {
        public static readonly string[] BravavelApiMPublicEndpointExpectedCertificatesArray = new string[0];
        public static readonly string[] Redirect_BravavelApiMPublicEndpointExpectedCertificatesArray = new string[0];
    }
}
