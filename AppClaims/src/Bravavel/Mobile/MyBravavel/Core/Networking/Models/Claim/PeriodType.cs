namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim
{
    /// <summary>
    /// None is 0 and is the default.
    /// </summary>
    public enum PeriodType
    {
        None = 0,
        General = 1,
        PreExisting = 2
    }
}
