/*
 * Three menu entries, valued 0, 1 and 2 in declaration order.
 */
namespace App.Claims
{
    public enum ServiceMenuItem
    {
        Claim,
        HowBalanceWorksSupported,
        BenefitsGuideSupported,
    }
}
