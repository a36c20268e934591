namespace App.Claims
{
    using Autofac;

    /// <summary>
    /// The other version's names for the lifetime scopes its screens resolve view models in.
    /// </summary>
    internal static class ScopeProvider
    {
        public static ILifetimeScope Default => LifetimeScopeHolder.LifetimeScope;
    }
}
