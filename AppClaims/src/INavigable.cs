/*
 * Navigation target identified by a key, along with its back stack of keys.
 */
namespace App.Claims
{
    using System.Collections.Generic;

    public interface INavigable
    {
        string NavigableKey { get; }

        IEnumerable<string> BackStack { get; }
    }
}
