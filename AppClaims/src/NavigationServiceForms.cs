namespace App.Claims
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// The other version's backstack calls on <see cref="INavigationService"/>: the running
    /// navigator is an <see cref="IBackstackNavigationService"/> (the other version's
    /// NavigationService), which does the work.
    /// </summary>
    internal static class NavigationServiceForms
    {
        public static Task NavigateToWithBackstackAsync(this INavigationService navigationService, string pageKey, IEnumerable<string> backstackPageKeys, string rootPageKey, object parameter = null)
            => ((IBackstackNavigationService)navigationService).NavigateToWithBackstackAsync(pageKey, backstackPageKeys, rootPageKey, parameter);

        public static Task DismissToRootAsync(this INavigationService navigationService)
            => ((IBackstackNavigationService)navigationService).DismissToRootAsync();
    }
}
