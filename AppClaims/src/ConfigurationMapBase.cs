/*
 * Builds, once per instance, two lookup tables of configuration values for derived classes: one of
 * single strings, one of string arrays. Both are keyed by ConfigurationKeys names, and neither is
 * replaced after construction.
 */
using System.Collections.Generic;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;

namespace App.Claims
{
    /// <summary>
    /// Base class holding the configuration settings.
    /// </summary>
    internal abstract class ConfigurationMapBase
    {
        /// <summary>
        /// Filled at construction from ConfigurationDefaults; derived classes can read it but not
        /// reassign it.
        /// </summary>
        protected Dictionary<string, string> StringSettings { get; private set; }

        protected Dictionary<string, string[]> ArraySettings { get; private set; }

        /// <summary>
        /// Runs before any derived constructor body, so both dictionaries are already populated
        /// when subclasses start using them.
        /// </summary>
        protected ConfigurationMapBase()
        {
            Init();
        }

        private void Init()
        {
            this.StringSettings = BuildStringSettings();
            this.ArraySettings = BuildArraySettings();
        }

        /// <summary>
        /// Keys are enum names from ToString, so lookups must use the same text. The redirect scope
        /// and certificate entries reuse the primary arrays; only the endpoint certificates have a
        /// separate redirect array.
        /// </summary>
        private static Dictionary<string, string[]> BuildArraySettings()
        {
            return new Dictionary<string, string[]>
            {
                {
                    ConfigurationKeys.BravavelApiMPublicEndpointExpectedCertificates.ToString(), CertificateEndpoints.BravavelApiMPublicEndpointExpectedCertificatesArray
                },
                {
                    ConfigurationKeys.BlueKeyScopes.ToString(), AuthorityResolver.BlueKeyScopesArray
                },
                {
                    ConfigurationKeys.BlueKeyCertificates.ToString(), AuthorityResolver.BlueKeyCertificatesArray
                },
                {
                    ConfigurationKeys.Redirect_BravavelApiMPublicEndpointExpectedCertificates.ToString(), CertificateEndpoints.Redirect_BravavelApiMPublicEndpointExpectedCertificatesArray
                },
                {
                    ConfigurationKeys.Redirect_BlueKeyScopes.ToString(), AuthorityResolver.BlueKeyScopesArray
                },
                {
                    ConfigurationKeys.Redirect_BlueKeyCertificates.ToString(), AuthorityResolver.BlueKeyCertificatesArray
                }
            };
        }

        private static Dictionary<string, string> BuildStringSettings()
        {
            var result = new Dictionary<string, string>();

            // Both calls fill the same dictionary, with the redirect values added after the
            // defaults.
            ConfigurationDefaults.PopulateConfigurationValues(result);
            ConfigurationDefaults.PopulateRedirectConfigurationValues(result);

            return result;
        }
    }
}
