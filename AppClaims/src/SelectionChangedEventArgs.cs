using System;

namespace App.Claims
{
    /// <summary>
    /// Defines the <see cref="SelectionChangedEventArgs" />
    /// </summary>
    public class SelectionChangedEventArgs : EventArgs
    {
        private int position;
        /// <summary>
        /// Carries the position chosen in the picker.
        /// </summary>
        public SelectionChangedEventArgs(int position)
        {
            this.Position = position;
        }

        /// <summary>
        /// Gets the selected position.
        /// </summary>
        public int Position
        {
            get { return this.position; }
            private set
            {
                this.position = value;
            }
        }
    }
}
