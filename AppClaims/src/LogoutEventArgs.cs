/*
 * Carries the outcome of logout and login attempts as event data. Each class copies its
 * constructor arguments into readonly fields and exposes them through getter-only properties, so
 * the values stay fixed once the event is raised.
 */
#region using

using System;

#endregion

namespace App.Claims
{
    public sealed class LogoutEventArgs : EventArgs
    {
        private readonly bool isLoggedOut;

        public LogoutEventArgs(bool isLoggedOut)
        {
            this.isLoggedOut = isLoggedOut;
        }

        public bool IsLoggedOut
        {
            get { return isLoggedOut; }
        }
    }

    public sealed class LoginResultEventArgs : EventArgs
    {
        private readonly AuthMode mode;
        private readonly bool isSuccess;
        private readonly string error;

        /// <summary>
        /// Chains to the three-argument constructor with a null error, so Error is null on results
        /// built here.
        /// </summary>
        public LoginResultEventArgs(AuthMode mode, bool isSuccess)
            : this(mode, isSuccess, null)
        {
        }

        public LoginResultEventArgs(AuthMode mode, bool isSuccess, string error)
        {
            this.mode = mode;
            this.isSuccess = isSuccess;
            this.error = error;
        }

        public AuthMode Mode
        {
            get { return mode; }
        }

        public bool IsSuccess
        {
            get { return isSuccess; }
        }

        public string Error
        {
            get { return error; }
        }
    }
}
