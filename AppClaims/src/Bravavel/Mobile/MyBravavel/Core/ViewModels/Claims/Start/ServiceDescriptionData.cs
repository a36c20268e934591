using Bravavel.Mobile.MyBravavel.Core.Services.NearestBravavelCentre;

namespace Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Start
{
    /// <summary>
    /// Service description data.
    /// </summary>
    internal sealed class ServiceDescriptionData
    {
        /// <summary>
        /// Gets or sets Title.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets Email.
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// Gets or sets phone number.
        /// </summary>
        public string PhoneNumber { get; set; }

        /// <summary>
        /// Gets or sets Nearest bravavel centre.
        /// </summary>
        public BravavelCentre NearestBravavelCentre { get; set; }
    }
}
