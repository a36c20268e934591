using System;

namespace App.Claims
{
    /// <summary>
    /// Logged out event args.
    /// </summary>
    public sealed class LoggedOutEventArgs : EventArgs
    {
        /// <summary>
        /// Is Logout .
        /// </summary>
        private readonly bool isLoggedOut;

        /// <summary>
        /// Initializes a new instance of the <see cref="LoggedOutEventArgs"/> class.
        /// </summary>
        /// <param name="isLoggedOut">logoutFlag</param>
        public LoggedOutEventArgs(bool isLoggedOut)
        {
            // The flag is fixed at construction and exposed read-only, so every handler of the
            // same event sees the same value.
            this.isLoggedOut = isLoggedOut;
        }

        /// <summary>
        /// Gets a value indicating whether is is log out.
        /// </summary>
        public bool IsLoggedOut => this.isLoggedOut;
    }
}
