using System;

namespace App.Claims
{
    /// <summary>
    /// Mode result event argument class.
    /// </summary>
    public sealed class ModeResultEventArgs : EventArgs
    {
        /// <summary>
        /// Mode to display.
        /// </summary>
        private readonly Toggle mode;
        /// <summary>
        /// This is the success flag, exposed as IsSuccess.
        /// </summary>
        private readonly bool result;
        /// <summary>
        /// Null when the two-argument constructor is used, so consumers should show a message only
        /// when it is non-null.
        /// </summary>
        private readonly string error;

        /// <summary>
        /// Initializes a new instance of the <see cref="ModeResultEventArgs"/> class.
        /// </summary>
        /// <param name="mode">Mode</param>
        /// <param name="result">Success result.</param>
        public ModeResultEventArgs(Toggle mode, bool result)
        : this(mode, result, null)
                {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ModeResultEventArgs"/> class.
        /// </summary>
        /// <param name="mode">Mode</param>
        /// <param name="result">Success result.</param>
        /// <param name="error">Error message.</param>
        public ModeResultEventArgs(Toggle mode, bool result, string error)
        {
            // All three values are fixed here and exposed only through getters, so the arguments
            // cannot change between handlers.
            this.mode = mode;
            this.result = result;
            this.error = error;
        }

        /// <summary>
        /// Gets mode to display in the transition UI.
        /// </summary>
        public Toggle Mode => this.mode;

        /// <summary>
        /// Gets a value indicating whether the transition is successful or unsuccessful.
        /// </summary>
        public bool IsSuccess => this.result;

        /// <summary>
        /// Gets error property to display error message if error message is not null.
        /// </summary>
        public string Error => this.error;
    }
}
