namespace App.Claims
{
    /// <summary>
    /// Why a session ends: passed to the forced logout.
    /// </summary>
    public enum BenefitType
    {
        UserInitiated,
        LockScreen,
        Extras,
        Hospital,
        Ambulance,
        Maternity,
        Optical,
        Pharmacy,
        Podiatry,
        Surgery,
        Travel,
        Wellness,
    }
}
