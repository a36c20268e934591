namespace App.Claims
{
    /// <summary>
    /// ContactSelection class
    /// </summary>
    public sealed class ContactSelection<T>
    {
        /// <summary>
        /// Gets or sets ContactPosition.
        /// </summary>
        public Availability2 ContactPosition { get; set; }

        /// <summary>
        /// Gets or sets Contact.
        /// </summary>
        public T Contact { get; set; }

        /// <summary>
        /// Gets or sets PersonId.
        /// </summary>
        public long PersonId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to Edit Contact.
        /// </summary>
        public bool IsNavigatedFromManageContact { get; set; } = true;
    }
}
