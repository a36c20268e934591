/*
 * Adds no members to the preference store contract it extends.
 */
namespace App.Claims
{
    public interface IEventPublisher : IPreferenceStore
    {
    }
}
