/*
 * Adds no members to the analytics service contract it extends.
 */
namespace App.Claims
{
    public interface IAnalyticsTracker : IAnalyticsService
    {
    }
}
