/*
 * An abstract key-value store that adds no members to KeyValueStore.
 */
namespace App.Claims
{
    public abstract class FallbackStoreFactory : KeyValueStore
    {
    }
}
