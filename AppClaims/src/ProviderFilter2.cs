/*
 * Groups a provider category, its provider types and a display order in one mutable struct.
 */
using Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider;

namespace App.Claims
{
    public struct ProviderFilter2
    {
        public ProviderCategory Category { get; set; }

        /// <summary>
        /// Copies of the struct share this array, so changing its elements affects every copy.
        /// </summary>
        public ProviderType[] Types { get; set; }

        public int DisplayOrder { get; set; }
    }
}
