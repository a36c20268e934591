/*
 * Extends INavigationService with async navigation that names a target page, the pages to place
 * behind it and a root page, and can dismiss back to the root.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace App.Claims
{
    public interface IBackstackNavigationService
        : INavigationService
    {
        Task NavigateToWithBackstackAsync(
            string pageKey,
            IEnumerable<string> backstackPageKeys,
            string rootPageKey,
            object parameter = null);

        Task DismissToRootAsync();
    }
}
