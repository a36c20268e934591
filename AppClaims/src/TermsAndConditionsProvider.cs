/*
 * Exposes legal texts read from embedded resources in the assembly of the provider's base type,
 * and caches each text on first access. Each property fills its backing field through
 * ReadResource. GetTermsAndConditionsForFlow maps a claim flow type to one of those properties.
 * The registration text is read again on every call and is not cached. Subclasses supply the
 * digital-card terms and the licences.
 */
namespace App.Claims
{
    using System.IO;
    using System.Reflection;
    using System.Threading.Tasks;
    using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Flows;

    /// <summary>
    ///     Provides the terms and conditions texts stored as embedded resources.
    /// </summary>
    public abstract class TermsAndConditionsProvider : ITermsProvider
    {
        private const string ResourcePrefix = "Bravavel.Mobile.MyBravavel.Core.Services.Legalese.";

        private string oshcClaimImportantInformation;
        private string oshcClaimTermsAndConditions;
        private string oshcMedicalClaimTermsAndConditions;
        private string claimTermsAndConditions;
        private string dentalClaimTermsAndConditions;
        private string genericClaimTermsAndConditions;
        private string pharmacyClaimTermsAndConditions;
        private string domesticMedicalClaimTermsAndConditions;

        protected TermsAndConditionsProvider()
        {
        }

        public abstract string DigitalCardsTermsAndConditions { get; }

        /// <summary>
        /// The ??= assignment reads the resource only once. ReadResource returns an empty string,
        /// not null, on failure, so a failed read is cached as well and is not retried.
        /// </summary>
        public string OshcMedicalClaimTermsAndConditions =>
            this.oshcMedicalClaimTermsAndConditions ??= this.ReadResource(StringTable3.Get(59777));

        public string OshcClaimImportantInformation =>
            this.oshcClaimImportantInformation ??= this.ReadResource(StringTable3.Get(59758));

        public string OshcClaimTermsAndConditions =>
            this.oshcClaimTermsAndConditions ??= this.ReadResource(StringTable3.Get(59723));

        public string ClaimTermsAndConditions =>
            this.claimTermsAndConditions ??= this.ReadResource(StringTable3.Get(59733));

        public string DentalClaimTermsAndConditions =>
            this.dentalClaimTermsAndConditions ??= this.ReadResource(StringTable3.Get(59653));

        public string GenericClaimTermsAndConditions =>
            this.genericClaimTermsAndConditions ??= this.ReadResource(StringTable3.Get(59642));

        public string PharmacyClaimTermsAndConditions =>
            this.pharmacyClaimTermsAndConditions ??= this.ReadResource(StringTable3.Get(59600));

        public string DomesticMedicalClaimTermsAndConditions =>
            this.domesticMedicalClaimTermsAndConditions ??= this.ReadResource(StringTable3.Get(60353));

        public abstract Task<string> GetLicencesAsync();

        public string GetTermsAndConditionsForFlow(ClaimFlowType flowType)
        {
            // Retail dental and retail orthodontic flows share the dental text. Any flow not
            // listed here falls back to the general claim text.
            switch (flowType)
            {
                case ClaimFlowType.OshcMedicalProvider:
                    return this.OshcMedicalClaimTermsAndConditions;
                case ClaimFlowType.Generic:
                    return this.GenericClaimTermsAndConditions;
                case ClaimFlowType.RetailDental:
                case ClaimFlowType.RetailOrthodontic:
                    return this.DentalClaimTermsAndConditions;
                case ClaimFlowType.Pharmacy:
                    return this.PharmacyClaimTermsAndConditions;
                case ClaimFlowType.DomesticMedical:
                    return this.DomesticMedicalClaimTermsAndConditions;
                default:
                    return this.ClaimTermsAndConditions;
            }
        }

        public virtual Task<string> GetRegistrationTermsAndConditionsAsync()
        {
            return Task.FromResult(this.ReadResource(StringTable3.Get(60307)));
        }

        private string ReadResource(string resourceName)
        {
            try
            {
                // BaseType is used so that the lookup targets the assembly of the runtime type's
                // direct base. For a direct subclass of this class, that is this class's own
                // assembly.
                var assembly = this.GetType().GetTypeInfo().BaseType.GetTypeInfo().Assembly;
                // The full manifest name is a string-table prefix followed by resourceName. A name
                // that does not match gives a null stream and an empty result.
                using (var stream = assembly.GetManifestResourceStream(StringTable3.Get(60323) + resourceName))
                {
                    if (stream != null)
                    {
                        using (var reader = new StreamReader(stream))
                        {
                            // The whole text is read, and every occurrence of one string-table
                            // value is replaced with another before the text is returned.
                            return reader.ReadToEnd().Replace(StringTable3.Get(60312), StringTable3.Get(60318));
                        }
                    }
                }
            }
            catch
            {
            }

            // Any exception while locating or reading the resource is swallowed, so callers get an
            // empty string instead of an error.
            return string.Empty;
        }
    }
}
