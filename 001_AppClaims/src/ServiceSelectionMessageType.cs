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
    }
}
