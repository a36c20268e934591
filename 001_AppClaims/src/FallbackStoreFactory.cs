namespace App.Claims
{
    internal abstract class FallbackStoreFactory : KeyValueStore
    {
    }
}
