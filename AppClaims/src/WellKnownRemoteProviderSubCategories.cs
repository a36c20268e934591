/*
 * String constants for provider sub-categories, one per field. Each value is the constant's name
 * without its RemoteSubCategory or SubCategory ending. Because they are const strings, they can
 * also serve as switch case labels.
 */
namespace App.Claims
{
    /// <summary>
    /// Provider sub-categories as the provider search service names them.
    /// </summary>
    internal static class WellKnownRemoteProviderSubCategories
    {
        /// <summary>
        /// The first five values are not in alphabetical order; the list from Anaesthetist on is.
        /// </summary>
        public const string ChiropractorRemoteSubCategory = "Chiropractor";

        public const string DentistRemoteSubCategory = "Dentist";

        public const string PodiatristRemoteSubCategory = "Podiatrist";

        public const string OpticianRemoteSubCategory = "Optician";

        /// <summary>
        /// This name has no Remote in it; refer to it as PhysiotherapistSubCategory.
        /// </summary>
        public const string PhysiotherapistSubCategory = "Physiotherapist";

        /// <summary>
        /// From here to the end the values run alphabetically, so a new entry's place is easy to
        /// keep.
        /// </summary>
        public const string AnaesthetistRemoteSubCategory = "Anaesthetist";

        public const string ArtificialConceptionRemoteSubCategory = "ArtificialConception";

        public const string CardiologistRemoteSubCategory = "Cardiologist";

        public const string CardiothoracicSurgeonRemoteSubCategory = "CardiothoracicSurgeon";

        public const string DermatologistRemoteSubCategory = "Dermatologist";

        public const string DiagnosticRemoteSubCategory = "Diagnostic";

        public const string EarNoseThroatSurgeonRemoteSubCategory = "EarNoseThroatSurgeon";

        public const string EndocrinologistRemoteSubCategory = "Endocrinologist";

        public const string EyeSurgeonRemoteSubCategory = "EyeSurgeon";

        public const string GastroenterologistRemoteSubCategory = "Gastroenterologist";

        /// <summary>
        /// GeneralMedicine, GeneralPhysician and GeneralPractitioner are three separate values;
        /// none stands in for another.
        /// </summary>
        public const string GeneralMedicineRemoteSubCategory = "GeneralMedicine";

        public const string GeneralPhysicianRemoteSubCategory = "GeneralPhysician";

        public const string GeneralPractitionerRemoteSubCategory = "GeneralPractitioner";

        public const string GeriatricianRemoteSubCategory = "Geriatrician";

        /// <summary>
        /// Values keep the spelling shown, as in Haematologist, Anaesthetist and Paediatrician; a
        /// string spelt another way is a different value.
        /// </summary>
        public const string HaematologistRemoteSubCategory = "Haematologist";

        public const string InfectiousDiseasesSpecialistRemoteSubCategory = "InfectiousDiseasesSpecialist";

        public const string IntensiveCareSpecialistRemoteSubCategory = "IntensiveCareSpecialist";

        public const string NeurologistRemoteSubCategory = "Neurologist";

        public const string NeurosurgeonRemoteSubCategory = "Neurosurgeon";

        /// <summary>
        /// One value covers both named specialties, written as a single word with no separator.
        /// </summary>
        public const string ObstetricsGynaecologyRemoteSubCategory = "ObstetricsGynaecology";

        public const string OralSurgeonRemoteSubCategory = "OralSurgeon";

        public const string OrthopaedicSurgeonRemoteSubCategory = "OrthopaedicSurgeon";

        public const string PaediatricianRemoteSubCategory = "Paediatrician";

        public const string PaediatricSurgeonRemoteSubCategory = "PaediatricSurgeon";

        public const string PlasticSurgeonRemoteSubCategory = "PlasticSurgeon";

        public const string PsychiatristRemoteSubCategory = "Psychiatrist";

        public const string RadiotherapistRemoteSubCategory = "Radiotherapist";

        public const string RehabilitationSpecialistRemoteSubCategory = "RehabilitationSpecialist";

        public const string RenalPhysicianRemoteSubCategory = "RenalPhysician";

        public const string RespiratoryPhysicianRemoteSubCategory = "RespiratoryPhysician";

        public const string RheumatologistRemoteSubCategory = "Rheumatologist";

        /// <summary>
        /// Surgeon is a value of its own, apart from the specific ones such as OralSurgeon or
        /// VascularSurgeon.
        /// </summary>
        public const string SurgeonRemoteSubCategory = "Surgeon";

        public const string UrologistRemoteSubCategory = "Urologist";

        public const string VascularSurgeonRemoteSubCategory = "VascularSurgeon";
    }
}
