namespace App.Claims
{
    using System.Collections.Generic;
    using Bravavel.Mobile.MyBravavel.Core.ViewModels;

    /// <summary>
    /// Navigation service.
    /// </summary>
    internal interface INavigableHandler : IAccountActions
    {
        /// <summary>
        /// Gets the current ViewModel key.
        /// </summary>
        string NavigableKey { get; }

        /// <summary>
        /// Gets the back stack.
        /// </summary>
        IEnumerable<string> BackStack { get; }
    }
}
