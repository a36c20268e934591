/*
 * Defines extras categories and groups, whose wire names come from EnumMember values for
 * serializers that honour them, plus an internal provider of descriptions for either. Each
 * category code starts with a group code: for example, DENT_MAJ falls under DENT, and PHCH is both
 * a category and a group.
 */
using System.Runtime.Serialization;
using System.Threading.Tasks;

namespace App.Claims
{
    /// <summary>
    /// Values are implicit, counting from 0 in declaration order, so inserting a member renumbers
    /// later ones wherever they are stored as integers. The EnumMember strings stay the same.
    /// </summary>
    public enum ExtrasCategory
    {
        [EnumMember(Value = "CHIR_CHIR")]
        ChiropracticOsteopathy,
        [EnumMember(Value = "DENT_GEN")]
        DentalGeneral,
        [EnumMember(Value = "DENT_MAJ")]
        DentalMajor,
        [EnumMember(Value = "DENT_ORTH")]
        DentalOrthodontics,
        [EnumMember(Value = "DIET_DIET")]
        Dietary,
        [EnumMember(Value = "NT_MASS")]
        NaturalTherapiesMassage,
        [EnumMember(Value = "NT_EXPH")]
        NaturalTherapiesExercisePhysiology,
        [EnumMember(Value = "NT_HOME")]
        NaturalTherapiesHomeopathy,
        [EnumMember(Value = "NT_NATU")]
        NaturalTherapiesNaturopathy,
        [EnumMember(Value = "NT_ACUP")]
        NaturalTherapiesAcupuncture,
        [EnumMember(Value = "NT_IRID")]
        NaturalTherapiesIridology,
        [EnumMember(Value = "OPTI_OPTI")]
        Optical,
        [EnumMember(Value = "OTHER_EYE")]
        OtherEye,
        [EnumMember(Value = "OTHER_OCC")]
        OtherOccupationalTherapy,
        [EnumMember(Value = "OTHER_SPEE")]
        OtherSpeechTherapy,
        /// <summary>
        /// Its code starts with PHYS, so it falls under Physiotherapy, not Chiropractic.
        /// </summary>
        [EnumMember(Value = "PHYS_CHIR")]
        PhysiotherapyChiropractor,
        [EnumMember(Value = "PHYS_PHYS")]
        PhysiotherapyPhysiotherapy,
        [EnumMember(Value = "PODI_PODI")]
        Podiatry,
        [EnumMember(Value = "PSYC_PSYC")]
        Psychology,
        /// <summary>
        /// Same code as the PhysioChiroPodiatry group; the PHCH_ categories below extend it.
        /// </summary>
        [EnumMember(Value = "PHCH")]
        PhysioChiroPodiatry,
        [EnumMember(Value = "DENT_EXAM")]
        SimpleStartDentalExamination,
        [EnumMember(Value = "DENT_FLOU")]
        SimpleStartDentalFluoride,
        [EnumMember(Value = "DENT_SCAL")]
        SimpleStartDentalScaleAndClean,
        [EnumMember(Value = "DENT_XRAY")]
        SimpleStartDentalXRay,
        [EnumMember(Value = "PHCH_PH")]
        SimpleStartPhysio,
        [EnumMember(Value = "PHCH_CH")]
        SimpleStartChiro,
        [EnumMember(Value = "PHCH_POD")]
        SimpleStartPodiatry,
    }

    /// <summary>
    /// Group codes are the parts of ExtrasCategory codes before the underscore.
    /// </summary>
    public enum ExtrasGroup
    {
        [EnumMember(Value = "CHIR")]
        Chiropractic,
        [EnumMember(Value = "DENT")]
        Dental,
        [EnumMember(Value = "DIET")]
        Dietary,
        [EnumMember(Value = "NT")]
        NaturalTherapies,
        [EnumMember(Value = "OPTI")]
        Optical,
        [EnumMember(Value = "OTHER")]
        Other,
        [EnumMember(Value = "PHYS")]
        Physiotherapy,
        [EnumMember(Value = "PODI")]
        Podiatry,
        [EnumMember(Value = "PSYC")]
        Psychology,
        [EnumMember(Value = "PHCH")]
        PhysioChiroPodiatry,
    }

    internal interface IExtrasDescriptionProvider
    {
        /// <summary>
        /// A bare null argument matches both overloads and does not compile, so callers must cast
        /// it, for example (ExtrasGroup?)null.
        /// </summary>
        Task<string> GetExtrasDescriptionAsync(ExtrasGroup? group);

        Task<string> GetExtrasDescriptionAsync(ExtrasCategory? category);
    }
}
