using System;
using Bravavel.Mobile.MyBravavel.Core.Model;

namespace App.Claims
{
    /// <summary>
    /// Header item viewmodel for Home Screen.
    /// </summary>
    internal sealed class HeaderScreenItem : HomeScreenItemBase
    {
        /// <summary>
        /// Gets overridden Item Type.
        /// </summary>
        public override HomeScreenItemType? ItemType { get => HomeScreenItemType.Header; set => throw new InvalidOperationException(); }
    }
}
