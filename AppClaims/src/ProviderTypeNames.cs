/*
 * Maps provider types to localized display text and to fixed English strings, and builds the two
 * ordered type lists that start with Empty. Both switches list the same 43 types in the same
 * order, and any value they do not list, Empty included, falls to a default that returns an empty
 * string. ProviderSearchCriteria.ProviderTypeDisplayName calls the localized lookup for every
 * category except Doctor and Hospital. The two list builders do not overlap apart from Empty, and
 * LivingWellGym is in neither list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider;

namespace App.Claims
{
    /// <summary>
    /// Holds no state of its own, so every method depends only on its argument, the enum and the
    /// resource strings.
    /// </summary>
    internal static class ProviderTypeNames
    {
        /// <summary>
        /// Reads one AppResources property per type, and the resource key need not match the case
        /// name: MedicalPractitioner reads MedicalGeneralPractitioner. The six types whose keys
        /// begin with Extras are exactly the six that GetSearchableTypes removes.
        /// </summary>
        public static string? GetLocalizedTypeName(ProviderType providerType)
        {
            switch (providerType)
            {
                case ProviderType.Anaesthetist:                 return AppResources.MedicalAnaesthetist;
                case ProviderType.ArtificialConception:         return AppResources.MedicalArtificialConception;
                case ProviderType.Cardiologist:                 return AppResources.MedicalCardiologist;
                case ProviderType.CardiothoracicSurgeon:        return AppResources.MedicalCardiothoracicSurgeon;
                case ProviderType.Chiropractor:                 return AppResources.ExtrasChiropractor;
                case ProviderType.ClinicalGeneticist:           return AppResources.MedicalClinicalGeneticist;
                case ProviderType.Dentist:                      return AppResources.ExtrasDentist;
                case ProviderType.Dermatologist:                return AppResources.MedicalDermatologist;
                case ProviderType.Diagnostic:                   return AppResources.MedicalDiagnostic;
                case ProviderType.EarNoseThroatSurgeon:         return AppResources.MedicalEarNoseThroatSurgeon;
                case ProviderType.Endocrinologist:              return AppResources.MedicalEndocrinologist;
                case ProviderType.EyeSurgeon:                   return AppResources.MedicalEyeSurgeon;
                case ProviderType.Gastroenterologist:           return AppResources.MedicalGastroenterologist;
                case ProviderType.GeneralMedicine:              return AppResources.MedicalGeneralMedicine;
                case ProviderType.GeneralPhysician:             return AppResources.MedicalGeneralPhysician;
                case ProviderType.MedicalPractitioner:          return AppResources.MedicalGeneralPractitioner;
                case ProviderType.Geriatrician:                 return AppResources.MedicalGeriatrician;
                case ProviderType.Haematologist:                return AppResources.MedicalHaematologist;
                case ProviderType.InfectiousDiseasesSpecialist: return AppResources.MedicalInfectiousDiseasesSpecialist;
                case ProviderType.IntensiveCareSpecialist:      return AppResources.MedicalIntensiveCareSpecialist;
                case ProviderType.LivingWellGym:                return AppResources.ExtrasLivingWellGym;
                case ProviderType.Neurologist:                  return AppResources.MedicalNeurologist;
                case ProviderType.Neurosurgeon:                 return AppResources.MedicalNeurosurgeon;
                case ProviderType.ObstetricsGynaecology:        return AppResources.MedicalObstetricsGynaecology;
                case ProviderType.Oncologist:                   return AppResources.MedicalOncologist;
                case ProviderType.Optical:                      return AppResources.ExtrasOptical;
                case ProviderType.OralSurgeon:                  return AppResources.MedicalOralSurgeon;
                case ProviderType.OrthopaedicSurgeon:           return AppResources.MedicalOrthopaedicSurgeon;
                case ProviderType.Other:                        return AppResources.MedicalOther;
                case ProviderType.Paediatrician:                return AppResources.MedicalPaediatrician;
                case ProviderType.PaediatricSurgeon:            return AppResources.MedicalPaediatricSurgeon;
                case ProviderType.Physiotherapist:              return AppResources.ExtrasPhysiotherapist;
                case ProviderType.PlasticSurgeon:               return AppResources.MedicalPlasticSurgeon;
                case ProviderType.Podiatry:                     return AppResources.ExtrasPodiatry;
                case ProviderType.Psychiatrist:                 return AppResources.MedicalPsychiatrist;
                case ProviderType.Radiotherapist:               return AppResources.MedicalRadiotherapist;
                case ProviderType.RehabilitationSpecialist:     return AppResources.MedicalRehabilitationSpecialist;
                case ProviderType.RenalPhysician:               return AppResources.MedicalRenalPhysician;
                case ProviderType.RespiratoryPhysician:         return AppResources.MedicalRespiratoryPhysician;
                case ProviderType.Rheumatologist:               return AppResources.MedicalRheumatologist;
                case ProviderType.Surgeon:                      return AppResources.MedicalSurgeon;
                case ProviderType.Urologist:                    return AppResources.MedicalUrologist;
                case ProviderType.VascularSurgeon:              return AppResources.MedicalVascularSurgeon;
                // Reached by Empty and by any value not listed above, so this branch returns an
                // empty string rather than null.
                default:                                        return string.Empty;
            }
        }

        /// <summary>
        /// Returns a literal per type, so the result is the same whatever the UI language is.
        /// Several literals differ from the enum name: ArtificialConception gives IVF, Diagnostic
        /// gives Pathology, LivingWellGym gives Gym, ObstetricsGynaecology gives Obstetrician and
        /// Other gives Other Accepted Provider. The string therefore cannot be built by splitting
        /// the enum name into words.
        /// </summary>
        public static string? GetTypeApiValue(ProviderType providerType)
        {
            switch (providerType)
            {
                case ProviderType.Anaesthetist:                 return "Anaesthetist";
                case ProviderType.ArtificialConception:         return "IVF";
                case ProviderType.Cardiologist:                 return "Cardiologist";
                case ProviderType.CardiothoracicSurgeon:        return "Cardiothoracic Surgeon";
                case ProviderType.Chiropractor:                 return "Chiropractor";
                case ProviderType.ClinicalGeneticist:           return "Clinical Geneticist";
                case ProviderType.Dentist:                      return "Dentist";
                case ProviderType.Dermatologist:                return "Dermatologist";
                case ProviderType.Diagnostic:                   return "Pathology";
                case ProviderType.EarNoseThroatSurgeon:         return "Ear Nose Throat Surgeon";
                case ProviderType.Endocrinologist:              return "Endocrinologist";
                case ProviderType.EyeSurgeon:                   return "Eye Surgeon";
                case ProviderType.Gastroenterologist:           return "Gastroenterologist";
                case ProviderType.GeneralMedicine:              return "General Medicine";
                case ProviderType.GeneralPhysician:             return "General Physician";
                // The case name and the returned text differ here: MedicalPractitioner maps to
                // General Practitioner, the same wording as its resource key.
                case ProviderType.MedicalPractitioner:          return "General Practitioner";
                case ProviderType.Geriatrician:                 return "Geriatrician";
                case ProviderType.Haematologist:                return "Haematologist";
                case ProviderType.InfectiousDiseasesSpecialist: return "Infectious Diseases Specialist";
                case ProviderType.IntensiveCareSpecialist:      return "Intensive Care Specialist";
                case ProviderType.LivingWellGym:                return "Gym";
                case ProviderType.Neurologist:                  return "Neurologist";
                case ProviderType.Neurosurgeon:                 return "Neurosurgeon";
                case ProviderType.ObstetricsGynaecology:        return "Obstetrician";
                case ProviderType.Oncologist:                   return "Oncologist";
                case ProviderType.Optical:                      return "Optician";
                case ProviderType.OralSurgeon:                  return "Oral Surgeon";
                case ProviderType.OrthopaedicSurgeon:           return "Orthopaedic Surgeon";
                case ProviderType.Other:                        return "Other Accepted Provider";
                case ProviderType.Paediatrician:                return "Paediatrician";
                case ProviderType.PaediatricSurgeon:            return "Paediatric Surgeon";
                case ProviderType.Physiotherapist:              return "Physiotherapist";
                case ProviderType.PlasticSurgeon:               return "Plastic Surgeon";
                case ProviderType.Podiatry:                     return "Podiatrist";
                case ProviderType.Psychiatrist:                 return "Psychiatrist";
                case ProviderType.Radiotherapist:               return "Radiotherapist";
                case ProviderType.RehabilitationSpecialist:     return "Rehabilitation Specialist";
                case ProviderType.RenalPhysician:               return "Renal Physician";
                case ProviderType.RespiratoryPhysician:         return "Respiratory Physician";
                case ProviderType.Rheumatologist:               return "Rheumatologist";
                case ProviderType.Surgeon:                      return "Surgeon";
                case ProviderType.Urologist:                    return "Urologist";
                case ProviderType.VascularSurgeon:              return "Vascular Surgeon";
                // Same fallback as the localized lookup, so an unmapped type gives empty text
                // instead of an exception.
                default:                                        return string.Empty;
            }
        }

        /// <summary>
        /// Builds a new list on every call, so a caller can reorder or trim the result without
        /// changing what later calls return.
        /// </summary>
        public static List<ProviderType> GetSearchableTypes()
        {
            // Enum.GetValues returns the members sorted by their underlying numeric value, and the
            // removals below keep that order for the remaining types.
            List<ProviderType> types = Enum.GetValues(typeof(ProviderType)).Cast<ProviderType>().ToList();
            // List.Remove deletes only the first match and returns false without throwing when the
            // value is absent. These six are the types whose resources begin with Extras; the
            // first five also make up GetFeaturedTypes.
            types.Remove(ProviderType.Chiropractor);
            types.Remove(ProviderType.Dentist);
            types.Remove(ProviderType.Podiatry);
            types.Remove(ProviderType.Optical);
            types.Remove(ProviderType.Physiotherapist);
            types.Remove(ProviderType.LivingWellGym);
            // Removing Empty and then inserting it at index 0 keeps it from appearing twice and
            // puts it first, even if its numeric value would sort it after other members.
            types.Remove(ProviderType.Empty);
            types.Insert(0, ProviderType.Empty);
            return types;
        }

        /// <summary>
        /// Returns a new fixed list on each call, in the order Empty, Chiropractor, Dentist,
        /// Podiatry, Optical, Physiotherapist.
        /// </summary>
        public static List<ProviderType> GetFeaturedTypes()
        {
            List<ProviderType> types = new List<ProviderType>() {
                ProviderType.Chiropractor,
                ProviderType.Dentist,
                ProviderType.Podiatry,
                ProviderType.Optical,
                ProviderType.Physiotherapist };

            // Prepending Empty matches GetSearchableTypes, so index 0 holds Empty in both lists.
            types.Insert(0, ProviderType.Empty);
            return types;
        }
    }
}
