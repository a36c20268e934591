/*
 * Provider specialties and services, valued 0 to 43 in declared order, with Empty as zero.
 */
namespace Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider
{
    public enum ProviderType
    {
        /// <summary>
        /// Zero, so an unset ProviderType holds Empty.
        /// </summary>
        Empty,
        Chiropractor,
        Dentist,
        Podiatry,
        Optical,
        Physiotherapist,
        LivingWellGym,
        Anaesthetist,
        ArtificialConception,
        Cardiologist,
        CardiothoracicSurgeon,
        ClinicalGeneticist,
        Dermatologist,
        Diagnostic,
        EarNoseThroatSurgeon,
        Endocrinologist,
        EyeSurgeon,
        Gastroenterologist,
        GeneralMedicine,
        GeneralPhysician,
        MedicalPractitioner,
        Geriatrician,
        Haematologist,
        InfectiousDiseasesSpecialist,
        IntensiveCareSpecialist,
        Neurologist,
        Neurosurgeon,
        ObstetricsGynaecology,
        Oncologist,
        OralSurgeon,
        OrthopaedicSurgeon,
        /// <summary>
        /// Other sits mid-list at value 31, not at the end, so a range check on numeric values must
        /// not treat it as the last member.
        /// </summary>
        Other,
        Paediatrician,
        PaediatricSurgeon,
        PlasticSurgeon,
        Psychiatrist,
        Radiotherapist,
        RehabilitationSpecialist,
        RenalPhysician,
        RespiratoryPhysician,
        Rheumatologist,
        Surgeon,
        Urologist,
        /// <summary>
        /// VascularSurgeon is 43; inserting a member above it renumbers every later one.
        /// </summary>
        VascularSurgeon,
    }
}
