/*
 * Binds a home screen item to an inflated tile layout and forwards taps on the tile to the item's
 * commands. CreateView inflates the layout, records the item and hands off to SetView. SetView
 * first detaches anything left from an earlier call, then looks up the child views, attaches
 * one-way text and visibility bindings, builds the accessibility description, subscribes click
 * handlers and finally applies icons and colours. Every binding is kept in one list so that Detach
 * can release them together with the click handlers. Dispose calls Detach before releasing and
 * clearing the view references.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using Bravavel.Mobile.MyBravavel.Core.Model;

using AndroidX.Core.Graphics.Drawable;

namespace App.Claims
{
    public class HomeScreenTileHolder :
        HomeScreenItemViewModel
    {
        /// <summary>
        /// Every binding created in SetView is added here through AttachBinding. Detach walks and
        /// empties the list, so a later SetView call starts from an empty list instead of stacking
        /// bindings.
        /// </summary>
        private readonly IList<BindingBridge> bindings = new List<BindingBridge>();
        /// <summary>
        /// The item whose properties feed the bindings and whose commands the click handlers run.
        /// SetView and the handlers dereference it, so it must be non-null once SetView has run.
        /// </summary>
        private HomeScreenItem item;
        private View tileContainer;
        private TextView title;
        private TextView description;
        private TextView subText;
        private TextView subValue;
        private ImageView actionForwardArrow;
        private ImageView icon;
        private View tileLayout;
        private View clickArea;
        private View divider1;
        private View divider2;

        /// <summary>
        /// Inflates the tile layout with no parent and stores the item as ScreenItem; SetView also
        /// stores it as the bound item. The inflated view is returned for the caller to place.
        /// </summary>
        public View CreateView(LayoutInflater inflater, HomeScreenItem item)
        {
            View view = inflater?.Inflate(2131558578, null);

            this.ScreenItem = item;
            SetView(view, item);

            return view;
        }

        /// <summary>
        /// Detach runs first because it unsubscribes the click handlers through the view fields,
        /// and clearing those fields before it would leave the handlers attached. Each reference is
        /// then disposed and set to null, so a repeated Dispose finds nothing left to release.
        /// </summary>
        public override void Dispose()
        {
            Detach();
            this.item?.Dispose();
            this.item = null;
            this.ScreenItem?.Dispose();
            this.ScreenItem = null;
            this.tileContainer?.Dispose();
            this.tileContainer = null;
            this.title?.Dispose();
            this.title = null;
            this.description?.Dispose();
            this.description = null;
            this.subText?.Dispose();
            this.subText = null;
            this.subValue?.Dispose();
            this.subValue = null;
            this.divider1?.Dispose();
            this.divider1 = null;
            this.icon?.Dispose();
            this.icon = null;
            this.actionForwardArrow?.Dispose();
            this.actionForwardArrow = null;
            this.divider2?.Dispose();
            this.divider2 = null;
            this.tileLayout?.Dispose();
            this.tileLayout = null;
            this.clickArea?.Dispose();
            this.clickArea = null;
        }

        private void SetView(View view, HomeScreenItem item)
        {
            // Detach runs before any field is reassigned, so it releases the bindings and click
            // handlers of the previous call's views rather than the new ones.
            Detach();
            this.item = item;

            // The item is dereferenced here, so it must be non-null. A missing AttachedScreenItem
            // is replaced with an empty HomeScreenItem.
            if (this.item.AttachedScreenItem == null)
            {
                this.item.AttachedScreenItem = new HomeScreenItem();
            }

            this.tileContainer = view.FindViewById<View>(2131362685);

            this.title = view.FindViewById<TextView>(2131362699);
            this.AttachBinding(
                this.SetBinding(() => this.item.Title, () => this.title.Text, BindingMode.OneWay));

            this.icon = view.FindViewById<ImageView>(2131362690);
            this.actionForwardArrow = view.FindViewById<ImageView>(2131362683);
            this.tileLayout = view.FindViewById<View>(2131362684);
            this.clickArea = view.FindViewById<View>(2131363606);
            this.divider2 = view.FindViewById<View>(2131362701);
            this.divider1 = view.FindViewById<View>(2131362701);

            this.description = view.FindViewById<TextView>(2131362689);
            this.AttachBinding(
                this.SetBinding(() => this.item.Description, () => this.description.Text, BindingMode.OneWay));

            this.subText = view.FindViewById<TextView>(2131362697);
            this.AttachBinding(
                this.SetBinding(() => this.item.SubText, () => this.subText.Text, BindingMode.OneWay));

            this.subValue = view.FindViewById<TextView>(2131362698);
            this.AttachBinding(
                this.SetBinding(() => this.item.SubValue, () => this.subValue.Text, BindingMode.OneWay));

            this.SetAccessibilityText();

            // The description is hidden with Gone when its text is null, empty or whitespace. For
            // example, a Description of "  " yields Gone and "2 open" yields a visible view.
            this.AttachBinding(
                this.SetBinding(() => this.item.Description, () => this.description.Visibility, BindingMode.OneWay)
                    .ConvertSourceToTarget(value =>
                        ViewStateExtensions.ToVisibilityGoneWhenTrue(string.IsNullOrWhiteSpace(value))));
            // These converters ignore the bound value and recompute through GetSubTextVisibility
            // or GetSubValueVisibility. The binding only decides when that recomputation runs,
            // which is when SubText or SubValue changes.
            this.AttachBinding(
                this.SetBinding(() => this.item.SubText, () => this.subText.Visibility, BindingMode.OneWay)
                    .ConvertSourceToTarget(
                        value => this.GetSubTextVisibility()));
            this.AttachBinding(
                this.SetBinding(() => this.item.SubValue, () => this.subValue.Visibility, BindingMode.OneWay)
                    .ConvertSourceToTarget(
                        value => this.GetSubValueVisibility()));
            // A BadgeIcon without a value hides the icon view; any value shows it.
            this.AttachBinding(
                this.SetBinding(() => this.item.BadgeIcon, () => this.icon.Visibility, BindingMode.OneWay)
                    .ConvertSourceToTarget(
                        value => ViewStateExtensions.ToVisibilityGoneWhenFalse(value.HasValue)));

            // The arrow is hidden when ActionType is None and shown for every other action.
            this.AttachBinding(
                this.SetBinding(() => this.item.ActionType, () => this.actionForwardArrow.Visibility, BindingMode.OneWay, HomeScreenItemAction.None, HomeScreenItemAction.None)
                    .ConvertSourceToTarget(
                        value => ViewStateExtensions.ToVisibilityGoneWhenTrue(value == HomeScreenItemAction.None)));

            // The dividers follow the sub text visibility, so they disappear together with it.
            this.AttachBinding(
                this.SetBinding(() => this.item.SubText, () => this.divider1.Visibility, BindingMode.OneWay)
                    .ConvertSourceToTarget(
                        value => this.GetSubTextVisibility()));

            this.AttachBinding(
                this.SetBinding(() => this.item.SubText, () => this.divider2.Visibility, BindingMode.OneWay)
                    .ConvertSourceToTarget(
                        value => this.GetSubTextVisibility()));

            // Handlers are added only for views that were found, and Detach removes them with the
            // same null checks.
            if (this.clickArea != null)
            {
                this.clickArea.Click += this.OnItem_Click;
            }

            if (this.actionForwardArrow != null)
            {
                this.actionForwardArrow.Click += this.OnActionItem_Click;
            }

            if (this.subText != null)
            {
                this.subText.Click += this.OnSubItem_Click;
            }

            // Colours and icons are applied last, after all bindings exist.
            this.SetValues();
        }

        /// <summary>
        /// Looks up the drawable for the current ActionType, tints it when one exists and sets it
        /// on the arrow; a null drawable clears the arrow's image. BringToFront moves the arrow
        /// above its siblings in the parent's drawing order.
        /// </summary>
        private void SetTileIcon()
        {
            var drawable = GetActionIcon(this.item.ActionType);

            if (drawable != null)
            {
                DrawableCompat.SetTint(drawable, (int)GetStatusColor(false));
            }

            this.actionForwardArrow.SetImageDrawable(drawable);
            this.actionForwardArrow.BringToFront();
        }

        /// <summary>
        /// Follows the same tint-then-set pattern as SetTileIcon, but uses the badge icon and does
        /// not bring the view to front.
        /// </summary>
        private void SetItemIcon()
        {
            var drawable = GetCategoryIcon(this.item.BadgeIcon);
            if (drawable != null)
            {
                DrawableCompat.SetTint(drawable, (int) GetStatusColor(false));
            }

            this.icon.SetImageDrawable(drawable);
        }

        /// <summary>
        /// Colours are set once from the current item. They are not tied to bindings, so later item
        /// changes do not recolour the tile.
        /// </summary>
        private void SetValues()
        {
            this.title.SetTextColor(GetItemTypeColor());

            this.SetItemIcon();

            this.SetTileIcon();

            this.description.SetTextColor(GetDefaultColor());
            this.subText.SetTextColor(GetItemTypeTextColor());
            this.subValue.SetTextColor(GetItemTypeTextColor());
        }


        /// <summary>
        /// Joins the title, description, visible sub text, visible sub value and a resource string
        /// with no separators. For example, Title "Claims" and Description "2 open" with both sub
        /// parts hidden give "Claims2 open" followed by the resource text. It runs only once in
        /// SetView, so later item changes do not update it.
        /// </summary>
        private void SetAccessibilityText()
        {
            string secondaryText = this.GetSubTextVisibility() == ViewStates.Visible
                ? this.item.SubText
                : string.Empty;
            string subValue = this.GetSubValueVisibility() == ViewStates.Visible
                ? this.item.SubValue
                : string.Empty;

            this.tileContainer.ContentDescription =
                              $"{this.item.Title}{this.item.Description}{secondaryText}{subValue}{Android.App.Application.Context.GetString(2131951688)}";
        }

        private void OnItem_Click(object sender, EventArgs e)
        {
            // Tiles showing the BravavelMark icon ignore taps on the click area. The forward arrow
            // still runs the primary command for them.
            if (!(this.item.TileIcon == HomeScreenIcon.BravavelMark))
            {
                this.item.PrimaryCommand.Execute(null);
            }
        }

        /// <summary>
        /// The arrow runs the primary command whatever the tile icon is.
        /// </summary>
        private void OnActionItem_Click(object sender, EventArgs e)
        {
            this.item.PrimaryCommand.Execute(null);
        }

        /// <summary>
        /// Tapping the sub text runs SubCommand instead of the primary command.
        /// </summary>
        private void OnSubItem_Click(object sender, EventArgs e)
        {
            this.item.SubCommand.Execute(null);
        }

        private void AttachBinding(BindingBridge binding)
        {
            this.bindings.Add(binding);
        }

        /// <summary>
        /// Releases every collected binding, empties the list, and unsubscribes the three click
        /// handlers from whichever views the fields currently reference.
        /// </summary>
        private void Detach()
        {
            foreach (var binding in bindings)
            {
                binding.Detach();
            }

            this.bindings.Clear();

            if (this.clickArea != null)
            {
                this.clickArea.Click -= this.OnItem_Click;
            }

            if (this.actionForwardArrow != null)
            {
                this.actionForwardArrow.Click -= this.OnActionItem_Click;
            }

            if (this.subText != null)
            {
                this.subText.Click -= this.OnSubItem_Click;
            }
        }
    }
}
