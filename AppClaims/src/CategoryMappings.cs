/*
 * Provides two static lookup tables that turn a claim's category into the icon shown for it: one
 * keyed by the fine-grained detailed category, the other by the broader profession category.
 * Several keys share one icon, so neither table can be inverted to get a category back from an
 * icon.
 */
#region using

using System.Collections.Generic;

#endregion

namespace App.Claims;

internal static class CategoryMappings {
  /// <summary>
  /// Many detailed categories collapse to one icon. For example, all six NaturalTherapies entries
  /// give Icons.NaturalTherapies. PhysiotherapyChiropractor maps to the combined
  /// PhysioChiroPodiatry icon rather than to Physiotherapy. Entries go in through Add, so a
  /// duplicate key throws when the class is first initialized.
  /// </summary>
  public static readonly IDictionary<DetailedCategory, Icons>
    DetailedCategoryGroups =
      new Dictionary<DetailedCategory, Icons> {
        { DetailedCategory.ChiropracticOsteopathy,
          Icons.Chiropractic },
        { DetailedCategory.DentalGeneral,
          Icons.Dental },
        { DetailedCategory.DentalMajor,
          Icons.Dental },
        { DetailedCategory.DentalOrthodontics,
          Icons.Orthodontics },
        { DetailedCategory.Dietary,
          Icons.Dietary },
        { DetailedCategory.OtherEye,
          Icons.Eye },
        { DetailedCategory.OtherOccupationalTherapy,
          Icons.OccupationalTherapy },
        { DetailedCategory.OtherSpeechTherapy,
          Icons.SpeechTherapy },
        { DetailedCategory.NaturalTherapiesAcupuncture,
          Icons.NaturalTherapies },
        { DetailedCategory.NaturalTherapiesExercisePhysiology,
          Icons.NaturalTherapies },
        { DetailedCategory.NaturalTherapiesHomeopathy,
          Icons.NaturalTherapies },
        { DetailedCategory.NaturalTherapiesIridology,
          Icons.NaturalTherapies },
        { DetailedCategory.NaturalTherapiesMassage,
          Icons.NaturalTherapies },
        { DetailedCategory.NaturalTherapiesNaturopathy,
          Icons.NaturalTherapies },
        { DetailedCategory.Optical,
          Icons.Optical },
        { DetailedCategory.PhysiotherapyPhysiotherapy,
          Icons.Physiotherapy },
        { DetailedCategory.PhysiotherapyChiropractor,
          Icons.PhysioChiroPodiatry },
        { DetailedCategory.Podiatry,
          Icons.Podiatry },
        { DetailedCategory.Psychology,
          Icons.Psychology },
        { DetailedCategory.PhysioChiroPodiatry,
          Icons.PhysioChiroPodiatry },
      };

  /// <summary>
  /// Holds only the ten profession categories listed. Reading any other category with the indexer
  /// throws KeyNotFoundException, while TryGetValue returns false instead.
  /// </summary>
  public static readonly IDictionary<ProfessionCategory, Icons> CategoryGroups =
    new Dictionary<ProfessionCategory, Icons> {
      { ProfessionCategory.Chiropractic, Icons.Chiropractic },
      { ProfessionCategory.Dental, Icons.Dental },
      { ProfessionCategory.Dietary, Icons.Dietary },
      { ProfessionCategory.NaturalTherapies,
        Icons.NaturalTherapies },
      { ProfessionCategory.Optical, Icons.Optical },
      { ProfessionCategory.Other, Icons.Other },
      { ProfessionCategory.Physiotherapy, Icons.Physiotherapy },
      { ProfessionCategory.Podiatry, Icons.Podiatry },
      { ProfessionCategory.Psychology, Icons.Psychology },
      { ProfessionCategory.PhysioChiroPodiatry,
        Icons.PhysioChiroPodiatry },
    };
}
