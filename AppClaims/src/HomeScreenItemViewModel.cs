/*
 * Provides a base for home-screen item view models that turn the `HomeScreenItem` held in
 * `ScreenItem` into Android colours, drawables and visibility states. Each resource lookup
 * resolves an integer resource id through `ContextCompat` against the application context. Most
 * getters switch on the item's `ItemType`, and some also check its `AttachedScreenItem`. The
 * attached-item getters fall back to `GetItemTypeColor` or `GetStatusColor`. Subclasses must
 * assign `ScreenItem` before calling any instance getter, and must implement `Dispose`.
 */
using System;
using AndroidX.Core.Content;
using Bravavel.Mobile.MyBravavel.Core.Model;
using Android.Graphics;
using Bravavel.Mobile.MyBravavel.Core.Model.Models;
using Android.Views;

namespace App.Claims
{
    public abstract class HomeScreenItemViewModel : IDisposable
    {
        private const string DefaultVersion = "0";
        /// <summary>
        /// Backing field for `ScreenItem`; it stays null until a subclass assigns it, and every
        /// instance getter below dereferences it without a null check.
        /// </summary>
        private HomeScreenItem homeScreenItem;

        public abstract void Dispose();

        protected HomeScreenItem ScreenItem
        {
            get { return homeScreenItem;}
            set { homeScreenItem = value; }
        }

        /// <summary>
        /// Close yields an icon only for Info items and null for every other type. Navigate always
        /// yields one, whatever the type, and any other action yields null.
        /// </summary>
        protected Android.Graphics.Drawables.Drawable GetActionIcon(HomeScreenItemAction action)
        {
            switch (action)
            {
                case HomeScreenItemAction.Close:
                    return ScreenItem.ItemType == HomeScreenItemType.Info ? AndroidX.Core.Content.ContextCompat.GetDrawable(Android.App.Application.Context, 2131230840) : null;
                case HomeScreenItemAction.Navigate:
                    return AndroidX.Core.Content.ContextCompat.GetDrawable(Android.App.Application.Context, 2131230841);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Static fallback used by the type switches when `ItemType` matches no listed case. This
        /// includes a null `ItemType`, because switching on a null nullable enum goes to `default`.
        /// </summary>
        protected static Android.Graphics.Color GetDefaultColor()
        {
            return new Color(AndroidX.Core.Content.ContextCompat.GetColor(Android.App.Application.Context, 2131099749));
        }
        /// <summary>
        /// Standard and Cover share one resource id. An unlisted or null type falls back to
        /// `GetDefaultColor`.
        /// </summary>
        protected Android.Graphics.Color GetItemTypeColor()
        {
            switch (ScreenItem.ItemType)
            {
                case HomeScreenItemType.Standard:
                case HomeScreenItemType.Cover:
                    return new Color(AndroidX.Core.Content.ContextCompat.GetColor(Android.App.Application.Context, 2131099937));
                case HomeScreenItemType.Urgent:
                    return new Color(AndroidX.Core.Content.ContextCompat.GetColor(Android.App.Application.Context, 2131099729));
                case HomeScreenItemType.Info:
                    return new Color(AndroidX.Core.Content.ContextCompat.GetColor(Android.App.Application.Context, 2131099705));
                default:
                    return GetDefaultColor();
            }
        }
        /// <summary>
        /// The Standard case uses the same id as `GetDefaultColor`, and Cover and Info share an id.
        /// So only Urgent gets a text colour distinct from those.
        /// </summary>
        protected Android.Graphics.Color GetItemTypeTextColor()
        {
            switch (ScreenItem.ItemType)
            {
                case HomeScreenItemType.Standard:
                    return new Color(AndroidX.Core.Content.ContextCompat.GetColor(Android.App.Application.Context, 2131099749));
                case HomeScreenItemType.Cover:
                    return new Color(AndroidX.Core.Content.ContextCompat.GetColor(Android.App.Application.Context, 2131099733));
                case HomeScreenItemType.Urgent:
                    return new Color(AndroidX.Core.Content.ContextCompat.GetColor(Android.App.Application.Context, 2131099729));
                case HomeScreenItemType.Info:
                    return new Color(AndroidX.Core.Content.ContextCompat.GetColor(Android.App.Application.Context, 2131099733));
                default:
                    return GetDefaultColor();
            }    
        }

        /// <summary>
        /// `isAlmostWhite` only matters for Info items. When true, Info gets the id used by
        /// `GetDefaultColor`; when false, it gets the same id as Standard and Cover.
        /// </summary>
        protected Android.Graphics.Color GetStatusColor(bool isAlmostWhite = false)
        {
            switch (ScreenItem.ItemType)
            {
                case HomeScreenItemType.Standard:
                case HomeScreenItemType.Cover:
                    return new Color(AndroidX.Core.Content.ContextCompat.GetColor(Android.App.Application.Context, 2131099733));
                case HomeScreenItemType.Urgent:
                    return new Color(AndroidX.Core.Content.ContextCompat.GetColor(Android.App.Application.Context, 2131099729));
                case HomeScreenItemType.Info:
                    return new Color(AndroidX.Core.Content.ContextCompat.GetColor(Android.App.Application.Context, isAlmostWhite ? 2131099749 : 2131099733));
                default:
                    return GetDefaultColor();
            }
        }
        /// <summary>
        /// Unlike the other type switches, this has no `GetDefaultColor` fallback. Every type other
        /// than Standard or Cover, including a null type, gets the second id.
        /// </summary>
        protected Android.Graphics.Color GetStandardColor()
        {
            switch (ScreenItem.ItemType)
            {
                case HomeScreenItemType.Standard:
                    return new Color(AndroidX.Core.Content.ContextCompat.GetColor(Android.App.Application.Context, 2131100765));
                case HomeScreenItemType.Cover:
                    return new Color(AndroidX.Core.Content.ContextCompat.GetColor(Android.App.Application.Context, 2131100765));
                default:
                    return new Color(AndroidX.Core.Content.ContextCompat.GetColor(Android.App.Application.Context, 2131100799));
            }
        }

        /// <summary>
        /// An attached item overrides the colour only when its type is Urgent or Cover; otherwise
        /// the result is this item's own type colour. For example, an Info item with an attached
        /// Urgent item returns the Urgent id rather than the Info id.
        /// </summary>
        protected Android.Graphics.Color GetAttachedItemColor()
        {
            // Both null checks are needed: a missing attached item, or one with no type, skips the
            // switch and uses the item's own colour.
            if (ScreenItem.AttachedScreenItem != null && ScreenItem.AttachedScreenItem.ItemType != null)
            {
                switch (ScreenItem.AttachedScreenItem.ItemType)
                {
                    case HomeScreenItemType.Urgent:
                        return new Color(AndroidX.Core.Content.ContextCompat.GetColor(Android.App.Application.Context, 2131099729));
                    case HomeScreenItemType.Cover:
                        return new Color(AndroidX.Core.Content.ContextCompat.GetColor(Android.App.Application.Context, 2131099733));
                    default:
                        return GetItemTypeColor();
                }
            }
            return GetItemTypeColor();
        }

        /// <summary>
        /// Only an attached Urgent item overrides the text colour. Every other case, including no
        /// attached item, uses `GetStatusColor` with `isAlmostWhite` false.
        /// </summary>
        protected Android.Graphics.Color GetAttachedItemTextColor()
        {
            if (ScreenItem.AttachedScreenItem != null && ScreenItem.AttachedScreenItem.ItemType != null)
            {
                switch (ScreenItem.AttachedScreenItem.ItemType)
                {
                    case HomeScreenItemType.Urgent:
                        return new Color(AndroidX.Core.Content.ContextCompat.GetColor(Android.App.Application.Context, 2131099729));
                    default:
                        return GetStatusColor();
                }
            }

            return GetStatusColor();
        }

        /// <summary>
        /// Static because it reads only the argument. A null argument and any icon type not listed
        /// below both return null, so callers must handle a missing drawable.
        /// </summary>
        protected static Android.Graphics.Drawables.Drawable GetCategoryIcon(HomeScreenIconType? badgeIcon)
        {
            if (!badgeIcon.HasValue)
                return null;

            switch (badgeIcon.Value)
            {
                case HomeScreenIconType.VirtualCareAssessed:
                    return AndroidX.Core.Content.ContextCompat.GetDrawable(Android.App.Application.Context, 2131231198);
                case HomeScreenIconType.VirtualCareContacting:
                    return AndroidX.Core.Content.ContextCompat.GetDrawable(Android.App.Application.Context, 2131231199);
                case HomeScreenIconType.VirtualCareDoctorSeeing:
                    return AndroidX.Core.Content.ContextCompat.GetDrawable(Android.App.Application.Context, 2131231200);
                case HomeScreenIconType.VirtualCareDoctorCalling:
                    return AndroidX.Core.Content.ContextCompat.GetDrawable(Android.App.Application.Context, 2131231201);
                case HomeScreenIconType.VirtualCareDoctorWalking:
                    return AndroidX.Core.Content.ContextCompat.GetDrawable(Android.App.Application.Context, 2131231202);
                case HomeScreenIconType.DefaultIcon:
                    return AndroidX.Core.Content.ContextCompat.GetDrawable(Android.App.Application.Context, 2131231115);
                case HomeScreenIconType.VirtualCareQueueStatus:
                    return AndroidX.Core.Content.ContextCompat.GetDrawable(Android.App.Application.Context, 2131231089);
                case HomeScreenIconType.VirtualCareNurseSeeing:
                    return AndroidX.Core.Content.ContextCompat.GetDrawable(Android.App.Application.Context, 2131231203);
                case HomeScreenIconType.VirtualCareNurseCalling:
                    return AndroidX.Core.Content.ContextCompat.GetDrawable(Android.App.Application.Context, 2131231205);
                case HomeScreenIconType.VirtualCareNurseWalking:
                    return AndroidX.Core.Content.ContextCompat.GetDrawable(Android.App.Application.Context, 2131231207);
                case HomeScreenIconType.VirtualCareWaitingRoom:
                    return AndroidX.Core.Content.ContextCompat.GetDrawable(Android.App.Application.Context, 2131231598);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Standard items hide the sub text in three cases: the attached item has a type, the sub
        /// value equals the profile key, or the sub text is empty. Because `&amp;&amp;` binds
        /// tighter than `||`, the attached-item test is one clause. For example, a Standard item
        /// with no attached item, `SubValue` equal to the profile key and `SubText` "abc" returns
        /// `Gone`.
        /// </summary>
        protected Android.Views.ViewStates GetSubTextVisibility()
        {
            if (this.ScreenItem.ItemType.HasValue && this.ScreenItem.ItemType.Value == HomeScreenItemType.Standard)
            {
                var attachedScreenItem = this.ScreenItem.AttachedScreenItem;
                // Note that the key comparison reads `SubValue`, not `SubText`, so the sub text
                // can be hidden by the value's content.
                return attachedScreenItem != null && attachedScreenItem.ItemType.HasValue ||
                       this.ScreenItem.SubValue == Translations.HomeScreenItemProfileKey ||
                       string.IsNullOrEmpty(this.ScreenItem.SubText)
                    ? ViewStates.Gone
                    : ViewStates.Visible;
            }
            else
            {
               // Every other type, and a null type, shows the sub text exactly when it is
               // non-empty.
               return string.IsNullOrEmpty(this.ScreenItem.SubText) ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        /// <summary>
        /// Mirrors `GetSubTextVisibility` but tests `SubValue`. For Standard items, the link key
        /// hides it in place of the profile key.
        /// </summary>
        protected Android.Views.ViewStates GetSubValueVisibility()
        {
            if (this.ScreenItem.ItemType.HasValue)
            {
                if (this.ScreenItem.ItemType.Value == HomeScreenItemType.Standard)
                {
                    // A Standard item with an attached typed item hides its sub value even when
                    // the value is non-empty.
                    return this.ScreenItem.AttachedScreenItem != null &&
                           this.ScreenItem.AttachedScreenItem.ItemType.HasValue ||
                           this.ScreenItem.SubValue == Translations.HomeScreenItemLinkKey ||
                           string.IsNullOrEmpty(this.ScreenItem.SubValue)
                        ? ViewStates.Gone
                        : ViewStates.Visible;
                }
                else
                {
                    return string.IsNullOrEmpty(ScreenItem.SubValue) ? ViewStates.Gone : ViewStates.Visible;
                }
            }

            // Reached only when `ItemType` is null; this gives the same result as the non-Standard
            // branch above.
            return string.IsNullOrEmpty(ScreenItem.SubValue) ? ViewStates.Gone : ViewStates.Visible;
        }
    }
}
