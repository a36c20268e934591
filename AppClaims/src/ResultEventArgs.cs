using System;

namespace App.Claims
{
    /// <summary>
    /// Event data carrying a result.
    /// </summary>
    public sealed class ResultEventArgs : EventArgs
    {
        private Frequency result;

        /// <summary>
        /// Initializes a new instance of the <see cref="ResultEventArgs"/> class.
        /// </summary>
        /// <param name="result">The result.</param>
        public ResultEventArgs(Frequency result)
        {
            // Set through the property, so the constructor and later assignments go through the
            // same setter.
            this.Result = result;
        }

        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        public Frequency Result
        {
            get { return this.result; }
            // The setter is public, so a handler can replace the result before the raiser reads it
            // back.
            set { this.result = value; }
        }
    }
}
