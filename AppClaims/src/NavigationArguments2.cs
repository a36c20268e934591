namespace App.Claims
{
    /// <summary>
    /// NavigationArguments2.
    /// </summary>
    public sealed class NavigationArguments2
    {
        /// <summary>
        /// Gets or sets the name of the service.
        /// </summary>
        /// <value>
        /// The name of the service.
        /// </value>
        public string ServiceName { get; set; }

        /// <summary>
        /// Gets or sets the service.
        /// </summary>
        /// <value>
        /// The service.
        /// </value>
        public ServiceBenefit Service { get; set; }

        /// <summary>
        /// Gets or sets the selected person id.
        /// </summary>
        /// <value>
        /// The selected person id.
        /// </value>
        public long? SelectedPersonId { get; set; }
    }
}
