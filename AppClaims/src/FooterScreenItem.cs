using System;
using Bravavel.Mobile.MyBravavel.Core.Model;

namespace App.Claims
{
    /// <summary>
    /// Footer item for Home Screen.
    /// </summary>
    internal sealed class FooterScreenItem : HomeScreenItemBase
    {
        /// <summary>
        /// Gets overridden Item Type.
        /// </summary>
        public override HomeScreenItemType? ItemType { get => HomeScreenItemType.Footer; set => throw new InvalidOperationException(); }
    }
}
