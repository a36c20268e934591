namespace App.Claims
{
    using System.Collections.ObjectModel;

    /// <summary>
    /// Attachments view model.
    /// </summary>
    internal interface IAttachmentsStep : IClaimFlowStep
    {
        /// <summary>
        /// Gets the valid extensions.
        /// </summary>
        string[] ValidExtensions { get; }

        /// <summary>
        /// Gets the attachments.
        /// </summary>
        ObservableCollection<UploadItem> Attachments { get; }

        /// <summary>
        /// Gets total attachments size.
        /// </summary>
        /// <returns>Total attachments size.</returns>
        long GetTotalAttachmentsSize();

        /// <summary>
        /// Gets upload description.
        /// </summary>
        string UploadDescription { get; }
    }
}
