namespace App.Claims
{
    using System.ComponentModel;

    /// <summary>
    ///     Property changed args including the index of the item that has changed.
    /// </summary>
    public sealed class ItemPropertyChangedEventArgs : PropertyChangedEventArgs
    {
        private readonly int index;

        /// <summary>
        /// The index is fixed when the args are built and will not follow later moves in the
        /// collection.
        /// </summary>
        public ItemPropertyChangedEventArgs(string propertyName, int index)
            : base(propertyName)
        {
            this.index = index;
        }

        public int ItemIndex => this.index;
    }
}
