/*
 * Translates claim extras categories and groups into SupportedItemKind values through two static
 * lookup tables. ProfessionCategories works on individual ExtrasCategory values and
 * ServiceCategories on the broader ExtrasGroup values. The two tables agree wherever a group and
 * its categories share a kind, such as Dental, DentalGeneral and DentalMajor all mapping to Item4.
 */
using System.Collections.Generic;

#nullable enable

namespace App.Claims
{
    internal static class CategoryLookup
    {
        /// <summary>
        /// Many-to-one: all six natural therapies map to Item9, and PhysiotherapyChiropractor and
        /// PhysioChiroPodiatry both map to Item13, so a kind cannot be turned back into a single
        /// category. Categories not listed have no entry, so the indexer throws
        /// KeyNotFoundException for them while TryGetValue returns false.
        /// </summary>
        public static readonly IDictionary<ExtrasCategory, SupportedItemKind> ProfessionCategories =
            new Dictionary<ExtrasCategory, SupportedItemKind>
            {
                { ExtrasCategory.ChiropracticOsteopathy, SupportedItemKind.Item2 },
                { ExtrasCategory.DentalGeneral, SupportedItemKind.Item4 },
                { ExtrasCategory.DentalMajor, SupportedItemKind.Item4 },
                { ExtrasCategory.DentalOrthodontics, SupportedItemKind.Item12 },
                { ExtrasCategory.Dietary, SupportedItemKind.Item5 },
                { ExtrasCategory.OtherEye, SupportedItemKind.Item6 },
                { ExtrasCategory.OtherOccupationalTherapy, SupportedItemKind.Item10 },
                { ExtrasCategory.OtherSpeechTherapy, SupportedItemKind.Item18 },
                { ExtrasCategory.NaturalTherapiesAcupuncture, SupportedItemKind.Item9 },
                { ExtrasCategory.NaturalTherapiesExercisePhysiology, SupportedItemKind.Item9 },
                { ExtrasCategory.NaturalTherapiesHomeopathy, SupportedItemKind.Item9 },
                { ExtrasCategory.NaturalTherapiesIridology, SupportedItemKind.Item9 },
                { ExtrasCategory.NaturalTherapiesMassage, SupportedItemKind.Item9 },
                { ExtrasCategory.NaturalTherapiesNaturopathy, SupportedItemKind.Item9 },
                { ExtrasCategory.Optical, SupportedItemKind.Item11 },
                { ExtrasCategory.PhysiotherapyPhysiotherapy, SupportedItemKind.Item15 },
                { ExtrasCategory.PhysiotherapyChiropractor, SupportedItemKind.Item13 },
                { ExtrasCategory.Podiatry, SupportedItemKind.Item16 },
                { ExtrasCategory.Psychology, SupportedItemKind.Item17 },
                { ExtrasCategory.PhysioChiroPodiatry, SupportedItemKind.Item13 },
            };

        /// <summary>
        /// Other maps to Item3, which no ExtrasCategory reaches, while the Other categories each
        /// get their own kind (OtherEye to Item6, OtherSpeechTherapy to Item18). A claim can
        /// therefore resolve to a different kind by group than by category. readonly fixes only the
        /// dictionary reference, not its entries.
        /// </summary>
        public static readonly IDictionary<ExtrasGroup, SupportedItemKind> ServiceCategories =
            new Dictionary<ExtrasGroup, SupportedItemKind>
            {
                { ExtrasGroup.Chiropractic, SupportedItemKind.Item2 },
                { ExtrasGroup.Dental, SupportedItemKind.Item4 },
                { ExtrasGroup.Dietary, SupportedItemKind.Item5 },
                { ExtrasGroup.NaturalTherapies, SupportedItemKind.Item9 },
                { ExtrasGroup.Optical, SupportedItemKind.Item11 },
                { ExtrasGroup.Other, SupportedItemKind.Item3 },
                { ExtrasGroup.Physiotherapy, SupportedItemKind.Item15 },
                { ExtrasGroup.Podiatry, SupportedItemKind.Item16 },
                { ExtrasGroup.Psychology, SupportedItemKind.Item17 },
                { ExtrasGroup.PhysioChiroPodiatry, SupportedItemKind.Item13 },
            };
    }
}
