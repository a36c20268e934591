using Bravavel.Mobile.MyBravavel.Core.Model;

namespace App.Claims
{
    /// <summary>
    /// Base class for Home Screen items.
    /// </summary>
    public abstract class HomeScreenItemBase : ViewModelBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HomeScreenItemBase"/> class.
        /// </summary>
        protected HomeScreenItemBase()
        {
        }

        /// <summary>
        /// Gets or sets screen items Type.
        /// </summary>
        public abstract HomeScreenItemType? ItemType { get; set; }
    }
}
