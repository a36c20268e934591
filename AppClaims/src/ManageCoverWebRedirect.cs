/*
 * Holds the ShowReward redirect key, whose value equals its own name.
 */
namespace App.Claims
{
    internal static class ManageCoverWebRedirect
    {
        public const string ShowReward = "ShowReward";
    }
}
