using System;
using System.Threading.Tasks;

namespace App.Claims
{
    /// <summary>
    /// Logging Service interface.
    /// </summary>
    internal interface ICrashReporter
    {
        /// <summary>
        /// Gets or sets a value indicating whether the AppCenter has been initialised or not.
        /// </summary>
        bool IsInitialised { get; set; }

        /// <summary>
        /// Logs exception.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <returns>Task.</returns>
        Task LogCrashAsync(Exception exception);

        /// <summary>
        /// Initialise AppCenter.
        /// </summary>
        void Initialise();
    }
}
