/*
 * Binds one home screen item, and the item attached to it, to an inflated Android layout, and
 * keeps the views in step with the model. InflateAndBind inflates the large item layout, stores
 * the item as ScreenItem and passes it to Initialize. Initialize looks up the views, sets fonts,
 * colours and icons, and registers one-way bindings whose converters work out text and visibility
 * from the model. It then hooks the click handlers to the model's commands and builds the
 * accessibility descriptions. Each binding and handler is recorded so that Detach can undo them
 * before a rebind or in Dispose. InflateForItemType only picks a layout by item type and inflates
 * it without binding.
 */
namespace App.Claims
{
    using System;
    using System.Collections.Generic;
    using Android.Views;
    using Android.Widget;
    using Bravavel.Mobile.MyBravavel.Core.Model;
    using Bravavel.Mobile.MyBravavel.Droid;

    /// <summary>
    /// Home screen item view holder.
    /// </summary>
    public class HomeScreenItemViewHolder2 : HomeScreenItemViewModel
    {
        /// <summary>
        /// The dependency property list.
        /// </summary>
        private readonly IList<BindingBridge> dependencyPropertyList = new List<BindingBridge>();

        /// <summary>
        /// Compared as text with the model's SubValue in SetAttachedScreenItemSubTextVisibility. A
        /// Standard item whose SubValue equals this string gets a Gone result there.
        /// </summary>
        private const string DisabledOpacityValue = "0";
        private View rootView;
        /// <summary>
        /// The item these views are bound to. Initialize sets it, the bindings, converters and
        /// click handlers read it, and Dispose disposes it.
        /// </summary>
        private HomeScreenItem homeScreenModel;
        private TextView titleText;
        private TextView descriptionText;
        private TextView subText;
        private TextView subValue;
        private ImageView iconImageView;
        private ImageView systemIconImageView;
        private View borderView;
        /// <summary>
        /// Views from here to attachedBorderView show the item held in the model's
        /// AttachedScreenItem. Their visibility bindings hide them while that item's ItemType has
        /// no value.
        /// </summary>
        private View attachedItemView;
        private RelativeLayout attachedItemRelativeLayout;
        private TextView attachedTitleText;
        private TextView attachedDescriptionText;
        private TextView attachedSubText;
        private TextView attachedSubValue;
        private ImageView attachedIconImageView;
        private ImageView attachedSystemIconImageView;
        private View attachedBorderView;
        private View footerTopDivider;
        private View footerBottomDivider;

        /// <summary>
        /// Returns the rendered view.
        /// </summary>
        /// <returns>The inflated view.</returns>
        /// <param name="layoutInflater">layout inflater.</param>
        /// <param name="type">Home Screen Item View Type.</param>
        public View InflateForItemType(LayoutInflater layoutInflater, HomeScreenItemType type)
        {
            int layout;
            if (type == HomeScreenItemType.Urgent)
            {
                // Urgent items use the header layout, Footer items the footer layout, and every
                // other type, including values added later, falls through to the large item
                // layout.
                layout = Resource.Layout.bravavel_home_screen_header_item;
            }
            else if (type == HomeScreenItemType.Footer)
            {
                layout = Resource.Layout.bravavel_home_screen_footer_item;
            }
            else
            {
                layout = Resource.Layout.bravavel_home_screen_large_item;
            }

            // Passing null as the root inflates a detached view. A null inflater makes the method
            // return null rather than throw.
            return layoutInflater?.Inflate(layout, null);
        }

        /// <summary>
        /// Returns the rendered view.
        /// </summary>
        /// <returns>The inflated view.</returns>
        /// <param name="layoutInflater">layout inflater.</param>
        /// <param name="homeScreenItem">Home screen item.</param>
        public View InflateAndBind(LayoutInflater layoutInflater, HomeScreenItem homeScreenItem)
        {
            // Always inflates the large item layout, whatever the item's type. InflateForItemType
            // is the method that picks a layout by type.
            View view = layoutInflater?.Inflate(Resource.Layout.bravavel_home_screen_large_item, null);

            // The base ScreenItem and the private homeScreenModel both end up holding the same
            // item. Dispose releases each of them.
            ScreenItem = homeScreenItem;
            Initialize(view, homeScreenItem);

            return view;
        }

        /// <inheritdoc />
        public override void Dispose()
        {
            // Detach runs first so that the bindings and click handlers are released while the
            // views they refer to still exist.
            Detach();
            // The holder disposes the bound item here and again through ScreenItem below. The
            // holder is therefore treated as the item's owner, and the item should not be used
            // after Dispose.
            this.homeScreenModel?.Dispose();
            this.homeScreenModel = null;
            ScreenItem?.Dispose();
            ScreenItem = null;
            rootView?.Dispose();
            rootView = null;
            titleText?.Dispose();
            titleText = null;
            descriptionText?.Dispose();
            descriptionText = null;
            subText?.Dispose();
            subText = null;
            subValue?.Dispose();
            subValue = null;
            iconImageView?.Dispose();
            iconImageView = null;
            systemIconImageView?.Dispose();
            systemIconImageView = null;
            borderView?.Dispose();
            borderView = null;
            footerTopDivider?.Dispose();
            footerTopDivider = null;
            footerBottomDivider?.Dispose();
            footerBottomDivider = null;
            attachedTitleText?.Dispose();
            attachedTitleText = null;
            attachedDescriptionText?.Dispose();
            attachedDescriptionText = null;
            attachedSubText?.Dispose();
            attachedSubText = null;
            attachedSubValue?.Dispose();
            attachedSubValue = null;
            attachedSystemIconImageView?.Dispose();
            attachedSystemIconImageView = null;
            attachedBorderView?.Dispose();
            attachedBorderView = null;
            attachedIconImageView?.Dispose();
            attachedIconImageView = null;
            attachedItemView?.Dispose();
            attachedItemView = null;
            attachedItemRelativeLayout?.Dispose();
            attachedItemRelativeLayout = null;
        }

        private void Initialize(View view, HomeScreenItem model)
        {
            // Undoes the bindings and handlers of any earlier Initialize, so that binding the
            // holder again does not stack a second set on the same views.
            Detach();
            this.homeScreenModel = model;

            if (this.homeScreenModel.AttachedScreenItem == null)
            {
                // Puts an empty item in place of a missing attached item, so the binding
                // expressions that reach through AttachedScreenItem have an object to read.
                this.homeScreenModel.AttachedScreenItem = new HomeScreenItem();
            }

            rootView = view.FindViewById<View>(Resource.Id.homeScreenItemRootView);
            titleText = view.FindViewById<TextView>(Resource.Id.homeScreenItemTitle);
            descriptionText = view.FindViewById<TextView>(Resource.Id.homeScreenItemDescription);
            subText = view.FindViewById<TextView>(Resource.Id.homeScreenItemSubText);
            subValue = view.FindViewById<TextView>(Resource.Id.homeScreenItemSubValue);
            systemIconImageView = view.FindViewById<ImageView>(Resource.Id.homeScreenItemSystemIcon);
            iconImageView = view.FindViewById<ImageView>(Resource.Id.homeScreenItemIcon);
            attachedItemView = view.FindViewById<View>(Resource.Id.homeScreenAttachedScreenItemMargin);
            attachedItemRelativeLayout = view.FindViewById<RelativeLayout>(Resource.Id.homeScreenAttachedScreenItemRootView);
            attachedTitleText = view.FindViewById<TextView>(Resource.Id.homeScreenAttachedScreenItemTitle);
            attachedDescriptionText = view.FindViewById<TextView>(Resource.Id.homeScreenAttachedScreenItemDescription);
            attachedSubText = view.FindViewById<TextView>(Resource.Id.homeScreenAttachedScreenItemSubText);
            attachedSubValue = view.FindViewById<TextView>(Resource.Id.homeScreenAttachedScreenItemSubValue);
            attachedSystemIconImageView = view.FindViewById<ImageView>(Resource.Id.homeScreenAttachedScreenItemSystemIcon);
            attachedIconImageView = view.FindViewById<ImageView>(Resource.Id.homeScreenAttachedScreenItemIcon);
            footerTopDivider = view.FindViewById<View>(Resource.Id.homeScreenFooterTopDividerMargin);
            borderView = view.FindViewById<View>(Resource.Id.homeScreenItemBorder);
            attachedBorderView = view.FindViewById<View>(Resource.Id.homeScreenFooterBottomDividerMargin);
            footerBottomDivider = view.FindViewById<View>(Resource.Id.homeScreenFooterBottomDividerMargin);

            // Styles and icons are applied once, before the bindings are added. They are not
            // recomputed when the model changes later.
            SetSubTextFont();
            SetUpFonts();

            AddBinding(
                BindingFactory.SetBinding(this, () => this.homeScreenModel.Title, () => titleText.Text, BindingMode.OneWay));

            AddBinding(
                BindingFactory.SetBinding(this, () => this.homeScreenModel.Description, () => descriptionText.Text, BindingMode.OneWay));

            // The converter ignores the incoming value and rebuilds the text from the model
            // through GetAttachedItemSubText. A change to SubText therefore refreshes text that
            // can also depend on TileIcon and SubValue.
            AddBinding(
                BindingFactory.SetBinding(this, () => this.homeScreenModel.SubText, () => subText.Text, BindingMode.OneWay)
                    .ConvertSourceToTarget(_ => GetAttachedItemSubText()));

            // Pulse tiles get an empty sub value. Any other tile shows SubValue unchanged.
            AddBinding(
                BindingFactory.SetBinding(this, () => this.homeScreenModel.SubValue, () => subValue.Text, BindingMode.OneWay)
                    .ConvertSourceToTarget(_ => GetAttachedScreenItemSubValue()));

            // A description that is null, empty or whitespace collapses the view with Gone, so it
            // takes no space in the layout.
            AddBinding(
                BindingFactory.SetBinding(this, () => this.homeScreenModel.Description, () => descriptionText.Visibility, BindingMode.OneWay)
                    .ConvertSourceToTarget(value => ViewStateExtensions.ToVisibilityGoneWhenTrue(string.IsNullOrWhiteSpace(value))));

            AddBinding(
                BindingFactory.SetBinding(this, () => this.homeScreenModel.SubText, () => subText.Visibility, BindingMode.OneWay)
                    .ConvertSourceToTarget(_ => GetSubTextVisibility()));

            AddBinding(
                BindingFactory.SetBinding(this, () => this.homeScreenModel.SubValue, () => subValue.Visibility, BindingMode.OneWay)
                    .ConvertSourceToTarget(_ => GetSubValueVisibility()));

            // The badge view is shown only while BadgeIcon has a value. The icon image itself is
            // set once, in InitializeSystemIconView.
            AddBinding(
                BindingFactory.SetBinding(this, () => this.homeScreenModel.BadgeIcon, () => systemIconImageView.Visibility, BindingMode.OneWay)
                    .ConvertSourceToTarget(value => ViewStateExtensions.ToVisibilityGoneWhenFalse(value.HasValue)));

            AddBinding(
                BindingFactory.SetBinding(this, () => this.homeScreenModel.ActionType, () => iconImageView.Visibility, BindingMode.OneWay)
                    .ConvertSourceToTarget(value => ViewStateExtensions.ToVisibilityGoneWhenTrue(value == HomeScreenItemAction.None)));

            // Three bindings here target the visibility of the same divider, one driven by
            // SubValue and two by SubText or SubValue. The two later converters return Gone for a
            // blank source and otherwise defer to SetAttachedScreenItemSubTextVisibility.
            AddBinding(
                BindingFactory.SetBinding(this, () => this.homeScreenModel.SubValue, () => footerTopDivider.Visibility, BindingMode.OneWay)
                    .ConvertSourceToTarget(_ => SetAttachedScreenItemSubTextVisibility()));

            AddBinding(
                BindingFactory.SetBinding(this, () => this.homeScreenModel.SubText, () => footerTopDivider.Visibility, BindingMode.OneWay)
                    .ConvertSourceToTarget(value => string.IsNullOrWhiteSpace(value) ? ViewStates.Gone : SetAttachedScreenItemSubTextVisibility()));

            AddBinding(
                BindingFactory.SetBinding(this, () => this.homeScreenModel.SubValue, () => footerTopDivider.Visibility, BindingMode.OneWay)
                    .ConvertSourceToTarget(value => string.IsNullOrWhiteSpace(value) ? ViewStates.Gone : SetAttachedScreenItemSubTextVisibility()));

            // The margin view and the attached layout both appear only while the attached item's
            // ItemType has a value. An empty attached item therefore keeps the whole attached
            // block hidden.
            AddBinding(
                BindingFactory.SetBinding(this, () => this.homeScreenModel.AttachedScreenItem.ItemType, () => attachedItemView.Visibility, BindingMode.OneWay)
                    .ConvertSourceToTarget(value => ViewStateExtensions.ToVisibilityGoneWhenFalse(value.HasValue)));

            AddBinding(
                BindingFactory.SetBinding(this, () => this.homeScreenModel.AttachedScreenItem.ItemType, () => attachedItemRelativeLayout.Visibility, BindingMode.OneWay)
                    .ConvertSourceToTarget(value => ViewStateExtensions.ToVisibilityGoneWhenFalse(value.HasValue)));

            AddBinding(
                BindingFactory.SetBinding(this, () => this.homeScreenModel.AttachedScreenItem.Title, () => attachedTitleText.Text, BindingMode.OneWay));

            AddBinding(
                BindingFactory.SetBinding(this, () => this.homeScreenModel.AttachedScreenItem.Description, () => attachedDescriptionText.Text, BindingMode.OneWay));

            AddBinding(
                BindingFactory.SetBinding(this, () => this.homeScreenModel.AttachedScreenItem.SubText, () => attachedSubText.Text, BindingMode.OneWay));

            AddBinding(
                BindingFactory.SetBinding(this, () => this.homeScreenModel.AttachedScreenItem.SubValue, () => attachedSubValue.Text, BindingMode.OneWay));

            AddBinding(
                BindingFactory.SetBinding(this, () => this.homeScreenModel.AttachedScreenItem.Description, () => attachedDescriptionText.Visibility, BindingMode.OneWay)
                    .ConvertSourceToTarget(value => ViewStateExtensions.ToVisibilityGoneWhenTrue(string.IsNullOrWhiteSpace(value))));

            AddBinding(
                BindingFactory.SetBinding(this, () => this.homeScreenModel.AttachedScreenItem.SubText, () => attachedSubText.Visibility, BindingMode.OneWay)
                    .ConvertSourceToTarget(value => ViewStateExtensions.ToVisibilityGoneWhenTrue(string.IsNullOrWhiteSpace(value))));

            AddBinding(
                BindingFactory.SetBinding(this, () => this.homeScreenModel.AttachedScreenItem.SubValue, () => attachedSubValue.Visibility, BindingMode.OneWay)
                    .ConvertSourceToTarget(value => ViewStateExtensions.ToVisibilityGoneWhenTrue(string.IsNullOrWhiteSpace(value))));

            AddBinding(
                BindingFactory.SetBinding(this, () => this.homeScreenModel.AttachedScreenItem.BadgeIcon, () => attachedSystemIconImageView.Visibility, BindingMode.OneWay)
                    .ConvertSourceToTarget(value => ViewStateExtensions.ToVisibilityGoneWhenFalse(value.HasValue)));

            AddBinding(
                BindingFactory.SetBinding(this, () => this.homeScreenModel.AttachedScreenItem.ActionType, () => attachedIconImageView.Visibility, BindingMode.OneWay)
                    .ConvertSourceToTarget(value => ViewStateExtensions.ToVisibilityGoneWhenTrue(value == HomeScreenItemAction.None)));

            // The bottom divider and the attached border view follow the same sub text visibility
            // rule as the main sub text view.
            AddBinding(
                BindingFactory.SetBinding(this, () => this.homeScreenModel.SubText, () => footerBottomDivider.Visibility, BindingMode.OneWay)
                    .ConvertSourceToTarget(_ => GetSubTextVisibility()));

            AddBinding(
                BindingFactory.SetBinding(this, () => this.homeScreenModel.SubText, () => attachedBorderView.Visibility, BindingMode.OneWay)
                    .ConvertSourceToTarget(_ => GetSubTextVisibility()));

            // Each handler is removed again in Detach. Add any new subscription there too, or
            // rebinding will fire it twice.
            borderView.Click += OnItemClick;
            subText.Click += OnSubItemClick;
            attachedItemRelativeLayout.Click += OnAttachedItemClick;
            attachedSubText.Click += OnAttachedSubItemClick;

            // Accessibility text is built once, from the model's current values. Later model
            // changes do not update it.
            SetAccessibility();
        }

        private void InitializeIconView()
        {
            // GetActionIcon can return null. In that case the tint is skipped and
            // SetImageDrawable(null) clears the image.
            var drawable = GetActionIcon(this.homeScreenModel.ActionType);
            if (drawable != null)
            {
                AndroidX.Core.Graphics.Drawable.DrawableCompat.SetTint(drawable, (int)GetStatusColor(false));
            }

            iconImageView.SetImageDrawable(drawable);
        }

        private void InitializeAttachedIconView()
        {
            // Initialize has already replaced a null attached item, so this check only matters
            // when the method is called without Initialize.
            if (this.homeScreenModel.AttachedScreenItem == null)
            {
                return;
            }

            var drawable = GetActionIcon(this.homeScreenModel.AttachedScreenItem.ActionType);
            if (drawable != null)
            {
                AndroidX.Core.Graphics.Drawable.DrawableCompat.SetTint(drawable, (int)GetStatusColor(false));
            }

            attachedIconImageView.SetImageDrawable(drawable);
        }

        private void InitializeSystemIconView()
        {
            var drawable = GetCategoryIcon(this.homeScreenModel.BadgeIcon);
            if (drawable != null)
            {
                AndroidX.Core.Graphics.Drawable.DrawableCompat.SetTint(drawable, (int)GetStatusColor(false));
            }

            systemIconImageView.SetImageDrawable(drawable);
        }

        private void InitializeAttachedSystemIconView()
        {
            if (this.homeScreenModel.AttachedScreenItem == null)
            {
                return;
            }

            var drawable = GetCategoryIcon(this.homeScreenModel.AttachedScreenItem.BadgeIcon);
            if (drawable != null)
            {
                // Unlike the other three icon methods, which use GetStatusColor(false), the
                // attached badge is tinted with the attached item's text colour.
                AndroidX.Core.Graphics.Drawable.DrawableCompat.SetTint(drawable, (int)GetAttachedItemTextColor());
            }

            attachedSystemIconImageView.SetImageDrawable(drawable);
        }

        private void SetUpFonts()
        {
            // The title takes the item type colour, and the sub text and sub value take the item
            // type text colour. The description stays in the default colour.
            titleText.SetTextColor(GetItemTypeColor());
            descriptionText.SetTextColor(GetDefaultColor());
            subText.SetTextColor(GetItemTypeTextColor());
            subValue.SetTextColor(GetItemTypeTextColor());
            InitializeSystemIconView();
            InitializeIconView();
            SetUpBackground();
        }

        private void SetUpBackground()
        {
            // Leaves the attached views unstyled when there is no attached item or its ItemType
            // has no value. Those views are hidden by their bindings in that case anyway.
            var itemType = this.homeScreenModel.AttachedScreenItem?.ItemType;
            if (itemType == null)
            {
                return;
            }

            attachedItemView.SetBackgroundColor(GetStandardColor());
            attachedTitleText.SetTextColor(GetAttachedItemColor());
            attachedDescriptionText.SetTextColor(GetDefaultColor());
            attachedSubText.SetTextColor(GetAttachedItemTextColor());
            attachedSubValue.SetTextColor(GetAttachedItemTextColor());
            InitializeAttachedSystemIconView();
            InitializeAttachedIconView();
        }

        private ViewStates GetAttachedItemViewState(bool isNull)
        {
            // isNull is true when the main item's sub text is missing, and then the result is
            // Gone. Otherwise the item type decides through SetVisibility.
            return !isNull ? SetVisibility() : ViewStates.Gone;
        }

        /// <summary>
        /// Only returns a state and changes no view. Caution and Standard give Visible, while
        /// Urgent, Info, Cover and Footer give Gone. A missing ItemType or any other enum value
        /// also gives Visible.
        /// </summary>
        private ViewStates SetVisibility()
        {
            if (this.homeScreenModel.ItemType != null)
            {
                var label = this.homeScreenModel.ItemType.Value;

                switch (label)
                {
                    case HomeScreenItemType.Urgent:
                        return ViewStates.Gone;
                    case HomeScreenItemType.Caution:
                        return ViewStates.Visible;
                    case HomeScreenItemType.Info:
                        return ViewStates.Gone;
                    case HomeScreenItemType.Cover:
                        return ViewStates.Gone;
                    case HomeScreenItemType.Standard:
                        return ViewStates.Visible;
                    case HomeScreenItemType.Footer:
                        return ViewStates.Gone;
                }
            }

            return ViewStates.Visible;
        }

        private ViewStates SetAttachedScreenItemSubTextVisibility()
        {
            // Standard items have extra rules. Suppose the attached item is present with no
            // ItemType, SubValue is not the disabled value and SubText is non-empty. The result is
            // then SetVisibility for Standard, which is Visible. If the attached item has an
            // ItemType, the result is Gone.
            if (this.homeScreenModel.ItemType != null && this.homeScreenModel.ItemType.Value == HomeScreenItemType.Standard)
            {
                var attachedScreenItem = this.homeScreenModel.AttachedScreenItem;
                if (attachedScreenItem == null || attachedScreenItem.ItemType != null)
                {
                    return ViewStates.Gone;
                }

                return this.homeScreenModel.SubValue == DisabledOpacityValue ? ViewStates.Gone : GetAttachedItemViewState(string.IsNullOrEmpty(this.homeScreenModel.SubText));
            }

            // For any other item, empty SubText gives Gone. Otherwise the type mapping decides, so
            // a Caution item gets Visible and an Info item gets Gone.
            return GetAttachedItemViewState(string.IsNullOrEmpty(this.homeScreenModel.SubText));
        }

        private void SetSubTextFont()
        {
            if (this.homeScreenModel.ItemType != null)
            {
                // The style goes to the attached item's title: Cover items get Text_Medium_XLarge
                // and all other types get Text_Regular_Large. When ItemType has no value, the
                // title keeps its layout appearance.
                attachedTitleText.SetTextAppearance(this.homeScreenModel.ItemType.Value == HomeScreenItemType.Cover ? Resource.Style.Text_Medium_XLarge : Resource.Style.Text_Regular_Large);
            }
        }

        private string GetAttachedItemSubText()
        {
            // Joins three parts only for a Pulse tile whose SubValue equals resource string 71.
            // The result is SubValue, then resource string 134, then SubText. Any other item
            // returns SubText as it stands.
            return this.homeScreenModel.TileIcon == HomeScreenIcon.Pulse && this.homeScreenModel.SubValue == ResourceStrings.GetString(71)
                       ? this.homeScreenModel.SubValue + ResourceStrings.GetString(134) + this.homeScreenModel.SubText
                       : this.homeScreenModel.SubText;
        }

        private string GetAttachedScreenItemSubValue()
        {
            return this.homeScreenModel.TileIcon == HomeScreenIcon.Pulse
                       ? string.Empty
                       : this.homeScreenModel.SubValue;
        }

        private void SetAccessibility()
        {
            // Sub text and sub value are included only when the same visibility rules used by the
            // bindings show them. Otherwise empty strings take their place.
            var itemSubText = GetSubTextVisibility() == ViewStates.Visible ? this.homeScreenModel.SubText : string.Empty;
            var itemSubValue = GetSubValueVisibility() == ViewStates.Visible ? this.homeScreenModel.SubValue : string.Empty;

            // The parts are joined with no separator between them, followed by the localized text
            // for the opens_new_page_content_desc string resource.
            rootView.ContentDescription = $"{this.homeScreenModel.Title}{this.homeScreenModel.Description}{itemSubText}{itemSubValue}{Android.App.Application.Context.GetString(Resource.String.opens_new_page_content_desc)}";
            // String concatenation turns null parts into empty text. A missing attached item
            // therefore gives an empty description rather than an exception.
            attachedItemRelativeLayout.ContentDescription = this.homeScreenModel?.AttachedScreenItem?.Title + this.homeScreenModel?.AttachedScreenItem?.Description + this.homeScreenModel?.AttachedScreenItem?.SubText + this.homeScreenModel?.AttachedScreenItem?.SubValue;
        }

        private void OnItemClick(object sender, EventArgs e)
        {
            // Tapping the border of an Inote tile does nothing. Every other tile runs
            // PrimaryCommand with a null parameter.
            if (this.homeScreenModel.TileIcon != HomeScreenIcon.Inote)
            {
                this.homeScreenModel.PrimaryCommand.Execute(null);
            }
        }

        private void OnSubItemClick(object sender, EventArgs e)
        {
            // Unlike the attached item handlers, this one does not check SubCommand for null
            // before running it.
            this.homeScreenModel.SubCommand.Execute(null);
        }

        private void OnAttachedItemClick(object sender, EventArgs e)
        {
            // The null-conditional calls make a tap do nothing when the attached item or its
            // command is missing.
            this.homeScreenModel.AttachedScreenItem?.PrimaryCommand?.Execute(null);
        }

        private void OnAttachedSubItemClick(object sender, EventArgs e)
        {
            this.homeScreenModel.AttachedScreenItem?.SubCommand?.Execute(null);
        }

        private void AddBinding(BindingBridge binding)
        {
            // Bindings are kept only so Detach can find them. The holder does not look them up
            // anywhere else.
            dependencyPropertyList.Add(binding);
        }

        private void Detach()
        {
            // Each binding is detached before the list is cleared, so model changes no longer
            // reach the views of an earlier bind.
            foreach (var binding in dependencyPropertyList)
            {
                binding.Detach();
            }

            dependencyPropertyList?.Clear();

            // On the first Initialize the view fields are still null, so these checks skip
            // unhooking handlers that were never added.
            if (borderView != null)
            {
                borderView.Click -= OnItemClick;
            }

            if (subText != null)
            {
                subText.Click -= OnSubItemClick;
            }

            if (attachedItemRelativeLayout != null)
            {
                attachedItemRelativeLayout.Click -= OnAttachedItemClick;
            }

            if (attachedSubText != null)
            {
                attachedSubText.Click -= OnAttachedSubItemClick;
            }
        }
    }
}
