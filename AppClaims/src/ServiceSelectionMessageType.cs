/*
 * Six distinct values, 0 to 5, plus five aliases that share them; for example, None equals
 * NoServicesToSelect (1), so the default value 0 is ShowServiceSelection.
 */
namespace App.Claims
{
    public enum ServiceSelectionMessageType
    {
        ShowServiceSelection,
        NoServicesToSelect,
        NoFlagNluOrCustom,
        NoFlagFluOrCustom,
        PendingNextSelection,
        RemovedNaturalTherapies,
        None = NoServicesToSelect,
        BeforeCurrentCoveredPeriod = PendingNextSelection,
        FinalPeriodCoveredUnselected = RemovedNaturalTherapies,
        FutureUnselected = NoFlagNluOrCustom,
        FutureSelected = NoFlagFluOrCustom,
    }
}
