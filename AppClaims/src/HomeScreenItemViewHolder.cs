/*
 * Renders one HomeScreenItem as a card with a primary section and an optional attached section.
 * The constructor looks up the child views once, and each Bind wires property bindings from the
 * model into the text and visibility of those views. Bind starts with Unbind, so bindings and
 * click handlers left from a previously bound item are detached before new ones are added. The
 * bindings list and itemModel are the state shared by Bind, Unbind and Dispose. Colors, icons,
 * heading style and content description are set directly during Bind rather than by any binding
 * converter. Visibility converters recompute from the whole model, and taps are routed to the
 * model's commands.
 */
using System;
using System.Collections.Generic;
using AndroidX.Core.Content;
using AndroidX.Core.Graphics.Drawable;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Bravavel.Mobile.MyBravavel.Core.Model;
using Bravavel.Mobile.MyBravavel.Droid;
using Android.App;
using CommunityToolkit.Mvvm.Input;
using Bravavel.Mobile.MyBravavel.ViewModel;
using Color = Android.Graphics.Color;

namespace App.Claims;

/// <summary>
/// Rows built through the view constructor have their views loaded at once. Rows built through the
/// JNI constructor skip LoadViews, so their view fields stay null, which is why Unbind and Dispose
/// test for null.
/// </summary>
public class HomeScreenItemViewHolder : ChoiceViewHolder
{
    private const string ChevronRight = "0";

    /// <summary>
    /// Target of the accessibility text built in UpdateCardContentDescription.
    /// </summary>
    private View contentViewJava;
    private View backgroundView;
    private TextView heading;
    private TextView subHeading;
    private TextView body;
    private TextView value;
    private ImageView icon;
    private ImageView actionIcon;
    private View gradientOverlay;
    private View tintOverlay;

    /// <summary>
    /// Views of the attached section, shown only while the attached item has an ItemType.
    /// </summary>
    private RelativeLayout attachedContainer;
    private TextView attachedHeading;
    private TextView attachedSubHeading;
    private TextView attachedBody;
    private TextView attachedValue;
    private ImageView attachedIcon;
    private ImageView attachedActionIcon;
    private View attachedActionOverlay;
    private View divider;

    /// <summary>
    /// Set by Bind and read by every converter, color method and tap handler; Dispose disposes it
    /// together with the holder.
    /// </summary>
    private HomeScreenItem itemModel;

    /// <summary>
    /// Every binding made in Bind is kept here so that Unbind can detach it before the holder is
    /// rebound or disposed.
    /// </summary>
    private readonly List<Binding2> bindings = new List<Binding2>();

    /// <summary>
    /// Resolves all child views from the inflated item view before any Bind call can use them.
    /// </summary>
    public HomeScreenItemViewHolder(View itemView)
        : base(itemView)
    {
        this.LoadViews();
    }

    public HomeScreenItemViewHolder(IntPtr javaReference, JniHandleOwnership transfer)
        : base(javaReference, transfer)
    {
    }

    public void Bind(HomeScreenItem item)
    {
        // A recycled holder still carries the previous item's bindings and handlers. Without this
        // step, changes on the old model would keep writing into these views, and handlers would
        // stack so that one tap runs a command twice.
        this.Unbind();

        this.itemModel = item;

        // Binding expressions below read itemModel.AttachedScreenItem.X directly, so an empty item
        // is assigned when none exists. This changes the caller's model: after Bind,
        // AttachedScreenItem is non-null.
        if (this.itemModel.AttachedScreenItem == null)
        {
            this.itemModel.AttachedScreenItem = new HomeScreenItem();
        }

        // The style is applied to attachedSubHeading before SetColors. That way the text color
        // later set by SetAttachedColors comes after any color the style carries.
        this.UpdateHeadingStyle();

        // Colors and drawables are computed here from the current ItemType and ActionType values
        // only, not through bindings.
        this.SetColors();

        // All bindings in this method pass ListStyle.Third plus the two trailing arguments shown,
        // unchanged. Plain text bindings copy the source string as is.
        this.AddBinding(BindingExtensions.BindPropertyPair(this, () => this.itemModel.Title, () => this.heading.Text, ListStyle.Third, null, null));
        this.AddBinding(BindingExtensions.BindPropertyPair(this, () => this.itemModel.Description, () => this.body.Text, ListStyle.Third, null, null));
        // The converter ignores the incoming string and returns GetSubTextContent. For a Profile
        // icon with the link key as SubValue, that joins SubValue and SubText.
        this.AddBinding(BindingExtensions.BindPropertyPair(this, () => this.itemModel.SubText, () => this.subHeading.Text, ListStyle.Third, null, null).ConvertSourceToTarget(this.OnSubTextUpdated));
        // The converter returns an empty string for Profile items, so the value view shows no text
        // even when SubValue is set.
        this.AddBinding(BindingExtensions.BindPropertyPair(this, () => this.itemModel.SubValue, () => this.value.Text, ListStyle.Third, null, null).ConvertSourceToTarget(this.OnSubValueUpdated));

        // Whitespace-only descriptions count as empty here, so the body is removed from layout
        // instead of showing blank space.
        this.AddBinding(
            BindingExtensions.BindPropertyPair(this, () => this.itemModel.Description, () => this.body.Visibility, ListStyle.Third, null, null)
                .ConvertSourceToTarget((string text) => ViewStateExtensions.ToGoneIfTrue(string.IsNullOrWhiteSpace(text))));

        // The result depends on ItemType, the attached item and SubValue as well as SubText. This
        // binding re-evaluates only when SubText changes.
        this.AddBinding(
            BindingExtensions.BindPropertyPair(this, () => this.itemModel.SubText, () => this.subHeading.Visibility, ListStyle.Third, null, null)
                .ConvertSourceToTarget(this.OnSubTextVisibilityUpdated));

        // The tint overlay follows exactly the same rule as the subheading, so the two appear and
        // disappear together.
        this.AddBinding(
            BindingExtensions.BindPropertyPair(this, () => this.itemModel.SubText, () => this.tintOverlay.Visibility, ListStyle.Third, null, null)
                .ConvertSourceToTarget(this.OnTintOverlayVisibilityUpdated));

        this.AddBinding(
            BindingExtensions.BindPropertyPair(this, () => this.itemModel.SubValue, () => this.value.Visibility, ListStyle.Third, null, null)
                .ConvertSourceToTarget(this.OnSubValueVisibilityUpdated));

        // Visibility depends only on Icon having a value. ScreenKind.Claims has a value but no
        // drawable, which leaves a visible empty ImageView.
        this.AddBinding(
            BindingExtensions.BindPropertyPair(this, () => this.itemModel.Icon, () => this.icon.Visibility, ListStyle.Third, null, null)
                .ConvertSourceToTarget((ScreenKind? iconKind) => ViewStateExtensions.ToGoneIfFalse(iconKind.HasValue)));

        // Only None hides the icon. A Close action on a non-Info item keeps the view visible even
        // though GetActionIcon supplies no drawable.
        this.AddBinding(
            BindingExtensions.BindPropertyPair(this, () => this.itemModel.ActionType, () => this.actionIcon.Visibility, ListStyle.Third, HomeScreenItemAction.None, HomeScreenItemAction.None)
                .ConvertSourceToTarget((HomeScreenItemAction actionType) => ViewStateExtensions.ToGoneIfTrue(actionType == HomeScreenItemAction.None)));

        // This binding and the next both write attachedActionOverlay.Visibility through the same
        // model-wide rule. A change to either SubValue or SubText therefore produces the same
        // result.
        this.AddBinding(
            BindingExtensions.BindPropertyPair(this, () => this.itemModel.SubValue, () => this.attachedActionOverlay.Visibility, ListStyle.Third, null, null)
                .ConvertSourceToTarget(this.OnOverlaySubValueUpdated));

        this.AddBinding(
            BindingExtensions.BindPropertyPair(this, () => this.itemModel.SubText, () => this.attachedActionOverlay.Visibility, ListStyle.Third, null, null)
                .ConvertSourceToTarget(this.OnOverlaySubTextUpdated));

        // Divider and attached container share one rule: both stay gone unless the attached item
        // has an ItemType.
        this.AddBinding(
            BindingExtensions.BindPropertyPair(this, () => this.itemModel.AttachedScreenItem.ItemType, () => this.divider.Visibility, ListStyle.Third, null, null)
                .ConvertSourceToTarget((HomeScreenItemType? itemType) => ViewStateExtensions.ToGoneIfFalse(itemType.HasValue)));

        this.AddBinding(
            BindingExtensions.BindPropertyPair(this, () => this.itemModel.AttachedScreenItem.ItemType, () => this.attachedContainer.Visibility, ListStyle.Third, null, null)
                .ConvertSourceToTarget((HomeScreenItemType? itemType) => ViewStateExtensions.ToGoneIfFalse(itemType.HasValue)));

        // The attached Title feeds attachedSubHeading and its SubText feeds attachedHeading. This
        // is crossed relative to the primary section, where Title goes to heading.
        this.AddBinding(
            BindingExtensions.BindPropertyPair(this, () => this.itemModel.AttachedScreenItem.Title, () => this.attachedSubHeading.Text, ListStyle.Third, null, null));

        this.AddBinding(
            BindingExtensions.BindPropertyPair(this, () => this.itemModel.AttachedScreenItem.Description, () => this.attachedBody.Text, ListStyle.Third, null, null));

        this.AddBinding(
            BindingExtensions.BindPropertyPair(this, () => this.itemModel.AttachedScreenItem.SubText, () => this.attachedHeading.Text, ListStyle.Third, null, null));

        this.AddBinding(
            BindingExtensions.BindPropertyPair(this, () => this.itemModel.AttachedScreenItem.SubValue, () => this.attachedValue.Text, ListStyle.Third, null, null));

        this.AddBinding(
            BindingExtensions.BindPropertyPair(this, () => this.itemModel.AttachedScreenItem.Description, () => this.attachedBody.Visibility, ListStyle.Third, null, null)
                .ConvertSourceToTarget((string text) => ViewStateExtensions.ToGoneIfTrue(string.IsNullOrWhiteSpace(text))));

        // Hiding attachedHeading for empty SubText also removes the view that carries the attached
        // sub-command tap.
        this.AddBinding(
            BindingExtensions.BindPropertyPair(this, () => this.itemModel.AttachedScreenItem.SubText, () => this.attachedHeading.Visibility, ListStyle.Third, null, null)
                .ConvertSourceToTarget((string text) => ViewStateExtensions.ToGoneIfTrue(string.IsNullOrWhiteSpace(text))));

        this.AddBinding(
            BindingExtensions.BindPropertyPair(this, () => this.itemModel.AttachedScreenItem.SubValue, () => this.attachedValue.Visibility, ListStyle.Third, null, null)
                .ConvertSourceToTarget((string text) => ViewStateExtensions.ToGoneIfTrue(string.IsNullOrWhiteSpace(text))));

        this.AddBinding(
            BindingExtensions.BindPropertyPair(this, () => this.itemModel.AttachedScreenItem.Icon, () => this.attachedIcon.Visibility, ListStyle.Third, null, null)
                .ConvertSourceToTarget((ScreenKind? iconKind) => ViewStateExtensions.ToGoneIfFalse(iconKind.HasValue)));

        this.AddBinding(
            BindingExtensions.BindPropertyPair(this, () => this.itemModel.AttachedScreenItem.ActionType, () => this.attachedActionIcon.Visibility, ListStyle.Third, HomeScreenItemAction.None, HomeScreenItemAction.None)
                .ConvertSourceToTarget((HomeScreenItemAction actionType) => ViewStateExtensions.ToGoneIfTrue(actionType == HomeScreenItemAction.None)));

        // The gradient overlay uses the same rule as the subheading and the tint overlay.
        this.AddBinding(
            BindingExtensions.BindPropertyPair(this, () => this.itemModel.SubText, () => this.gradientOverlay.Visibility, ListStyle.Third, null, null)
                .ConvertSourceToTarget(this.OnGradientOverlayVisibilityUpdated));

        // Handlers are added on every Bind. Only the Unbind at the start of Bind stops them from
        // accumulating across rebinds.
        this.backgroundView.Click += this.PrimaryContainerTapped;
        this.subHeading.Click += this.SubContainerTapped;
        this.attachedContainer.Click += this.AttachedPrimaryContainerTapped;
        this.attachedHeading.Click += this.AttachedSubContainerTapped;

        // The description is built once from the values at bind time. Later model changes update
        // the bound views but not this text.
        this.UpdateCardContentDescription();
    }

    /// <summary>
    /// Bindings are detached before the views and model are disposed, so no binding can write into
    /// a disposed view. Each field is nulled after disposal so that a repeated Dispose finds
    /// nothing to dispose twice.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        this.Unbind();

        // The holder disposes the last bound model as well, so that item cannot be used after its
        // row is disposed.
        this.itemModel?.Dispose();
        this.itemModel = null;
        this.contentViewJava?.Dispose();
        this.contentViewJava = null;
        this.heading?.Dispose();
        this.heading = null;
        this.body?.Dispose();
        this.body = null;
        this.subHeading?.Dispose();
        this.subHeading = null;
        this.value?.Dispose();
        this.value = null;
        this.gradientOverlay?.Dispose();
        this.gradientOverlay = null;
        this.icon?.Dispose();
        this.icon = null;
        this.actionIcon?.Dispose();
        this.actionIcon = null;
        this.divider?.Dispose();
        this.divider = null;
        this.tintOverlay?.Dispose();
        this.tintOverlay = null;
        this.attachedActionOverlay?.Dispose();
        this.attachedActionOverlay = null;
        this.attachedContainer?.Dispose();
        this.attachedContainer = null;
        this.attachedSubHeading?.Dispose();
        this.attachedSubHeading = null;
        this.attachedBody?.Dispose();
        this.attachedBody = null;
        this.attachedHeading?.Dispose();
        this.attachedHeading = null;
        this.attachedValue?.Dispose();
        this.attachedValue = null;
        this.attachedIcon?.Dispose();
        this.attachedIcon = null;
        this.attachedActionIcon?.Dispose();
        this.attachedActionIcon = null;
        this.backgroundView?.Dispose();
        this.backgroundView = null;

        // Base disposal runs last because the base still holds the item view from which the child
        // views were found.
        base.Dispose(disposing);
    }

    /// <summary>
    /// Maps a screen kind to its icon drawable. It returns null when there is no value, for Claims,
    /// and for any kind not listed; callers then clear the ImageView.
    /// </summary>
    private static Drawable? GetIconDrawable(ScreenKind? icon)
    {
        if (!icon.HasValue)
        {
            return null;
        }

        switch (icon.Value)
        {
            case ScreenKind.Home:
                return ContextCompat.GetDrawable(Application.Context, Resource.Drawable.ic_telephone);

            case ScreenKind.Claims:
                return null;

            case ScreenKind.Benefits:
                return ContextCompat.GetDrawable(Application.Context, Resource.Drawable.ic_car);

            case ScreenKind.Profile:
                return ContextCompat.GetDrawable(Application.Context, Resource.Drawable.ic_money_safe);

            case ScreenKind.Providers:
                return ContextCompat.GetDrawable(Application.Context, Resource.Drawable.ic_lifestyle);

            case ScreenKind.Cards:
                return ContextCompat.GetDrawable(Application.Context, Resource.Drawable.ic_wallet);

            case ScreenKind.Settings:
                return ContextCompat.GetDrawable(Application.Context, Resource.Drawable.ic_chevron_right);

            case ScreenKind.Support:
                return ContextCompat.GetDrawable(Application.Context, Resource.Drawable.ic_checkmark_teal);

            case ScreenKind.Alerts:
                return ContextCompat.GetDrawable(Application.Context, Resource.Drawable.ic_open_new);

            case ScreenKind.Offers:
                return ContextCompat.GetDrawable(Application.Context, Resource.Drawable.ic_covermygap_star);

            default:
                return null;
        }
    }

    /// <summary>
    /// Every lookup uses an id in the item layout. This method is called only from the item-view
    /// constructor.
    /// </summary>
    private void LoadViews()
    {
        this.contentViewJava = this.FindView<View>(Resource.Id.content_view);
        this.heading = this.FindView<TextView>(Resource.Id.heading);
        this.body = this.FindView<TextView>(Resource.Id.body);
        this.subHeading = this.FindView<TextView>(Resource.Id.subheading);
        this.value = this.FindView<TextView>(Resource.Id.value);
        this.icon = this.FindView<ImageView>(Resource.Id.icon);
        this.actionIcon = this.FindView<ImageView>(Resource.Id.action_icon);
        this.divider = this.FindView<View>(Resource.Id.divider);
        this.attachedContainer = this.FindView<RelativeLayout>(Resource.Id.attached_container);
        this.attachedSubHeading = this.FindView<TextView>(Resource.Id.attached_subheading);
        this.attachedBody = this.FindView<TextView>(Resource.Id.attached_body);
        this.attachedHeading = this.FindView<TextView>(Resource.Id.attached_heading);
        this.attachedValue = this.FindView<TextView>(Resource.Id.attached_value);
        this.attachedIcon = this.FindView<ImageView>(Resource.Id.attached_icon);
        this.attachedActionIcon = this.FindView<ImageView>(Resource.Id.attached_action_icon);
        this.attachedActionOverlay = this.FindView<View>(Resource.Id.attached_action_icon_overlay);
        this.backgroundView = this.FindView<View>(Resource.Id.item_background);
        this.tintOverlay = this.FindView<View>(Resource.Id.value_overlay);
        this.gradientOverlay = this.FindView<View>(Resource.Id.value_overlay);
    }

    /// <summary>
    /// The corner action icon is tinted with GetIconColor(true). For Info items that gives
    /// brand_base_link instead of success_700.
    /// </summary>
    private void UpdateActionIcon()
    {
        Drawable? drawable = this.GetActionIcon(this.itemModel.ActionType);

        if (drawable != null)
        {
            DrawableCompat.SetTint(drawable, (int)this.GetIconColor(true));
        }

        this.actionIcon.SetImageDrawable(drawable);
    }

    /// <summary>
    /// The attached action icon takes its drawable from the attached ActionType. Its tint and the
    /// Close check in GetActionIcon, however, both come from the primary item's ItemType.
    /// </summary>
    private void UpdateAttachedActionIcon()
    {
        if (this.itemModel.AttachedScreenItem == null)
        {
            return;
        }

        Drawable? drawable = this.GetActionIcon(this.itemModel.AttachedScreenItem.ActionType);

        if (drawable != null)
        {
            DrawableCompat.SetTint(drawable, (int)this.GetIconColor(false));
        }

        this.attachedActionIcon.SetImageDrawable(drawable);
    }

    /// <summary>
    /// Close yields ic_close only when the primary item is Info, even when asked for the attached
    /// item. Navigate always yields the arrow, and None or any other action yields null.
    /// </summary>
    private Drawable? GetActionIcon(HomeScreenItemAction action)
    {
        switch (action)
        {
            case HomeScreenItemAction.Close:
                return this.itemModel.ItemType == HomeScreenItemType.Info ? ContextCompat.GetDrawable(Application.Context, Resource.Drawable.ic_close) : null;

            case HomeScreenItemAction.Navigate:
                return ContextCompat.GetDrawable(Application.Context, Resource.Drawable.ic_arrow_right);
        }

        return null;
    }

    /// <summary>
    /// The tint is skipped for null drawables. SetImageDrawable(null) then clears any icon left
    /// from a previous bind.
    /// </summary>
    private void UpdateIcon()
    {
        Drawable? drawable = GetIconDrawable(this.itemModel.Icon);

        if (drawable != null)
        {
            DrawableCompat.SetTint(drawable, (int)this.GetIconColor(false));
        }

        this.icon.SetImageDrawable(drawable);
    }

    /// <summary>
    /// Tinted with GetAttachedIconColor, which returns warning_900 for an Urgent attached item and
    /// otherwise the primary icon color.
    /// </summary>
    private void UpdateAttachedIcon()
    {
        if (this.itemModel.AttachedScreenItem == null)
        {
            return;
        }

        Drawable? drawable = GetIconDrawable(this.itemModel.AttachedScreenItem.Icon);

        if (drawable != null)
        {
            DrawableCompat.SetTint(drawable, (int)this.GetAttachedIconColor());
        }

        this.attachedIcon.SetImageDrawable(drawable);
    }

    /// <summary>
    /// Example for an Info item: heading info_700, body brand_base_link, subheading and value
    /// success_700, icon success_700, action icon brand_base_link.
    /// </summary>
    private void SetColors()
    {
        this.heading.SetTextColor(this.GetHeadingColor());
        this.body.SetTextColor(this.GetBrandBaseLink());
        this.subHeading.SetTextColor(this.GetSubHeadingColor());
        this.value.SetTextColor(this.GetSubHeadingColor());
        this.UpdateIcon();
        this.UpdateActionIcon();
        this.SetAttachedColors();
    }

    /// <summary>
    /// When the attached item has no ItemType its section is gone, so its colors and icons are left
    /// as they were.
    /// </summary>
    private void SetAttachedColors()
    {
        HomeScreenItem attachedItem = this.itemModel.AttachedScreenItem;

        if (attachedItem == null || !attachedItem.ItemType.HasValue)
        {
            return;
        }

        this.divider.SetBackgroundColor(this.GetDividerColor());
        this.attachedSubHeading.SetTextColor(this.GetAttachedHeadingColor());
        this.attachedBody.SetTextColor(this.GetBrandBaseLink());
        // The attached heading and value use the attached icon color rather than a heading color,
        // so they match the attached icon.
        this.attachedHeading.SetTextColor(this.GetAttachedIconColor());
        this.attachedValue.SetTextColor(this.GetAttachedIconColor());
        this.UpdateAttachedIcon();
        this.UpdateAttachedActionIcon();
    }

    private Color GetBrandBaseLink()
    {
        return new Color(AndroidX.Core.Content.ContextCompat.GetColor(Application.Context, Resource.Color.brand_base_link));
    }

    /// <summary>
    /// Caution, null and unlisted types such as Footer all fall back to brand_base_link. Cover and
    /// Standard share tertiary_800.
    /// </summary>
    private Color GetHeadingColor()
    {
        if (this.itemModel.ItemType == null)
        {
            return this.GetBrandBaseLink();
        }

        switch (this.itemModel.ItemType)
        {
            case HomeScreenItemType.Urgent:
                return new Color(AndroidX.Core.Content.ContextCompat.GetColor(Application.Context, Resource.Color.warning_900));
            case HomeScreenItemType.Caution:
                return this.GetBrandBaseLink();
            case HomeScreenItemType.Info:
                return new Color(AndroidX.Core.Content.ContextCompat.GetColor(Application.Context, Resource.Color.info_700));
            case HomeScreenItemType.Cover:
                return new Color(AndroidX.Core.Content.ContextCompat.GetColor(Application.Context, Resource.Color.tertiary_800));
            case HomeScreenItemType.Standard:
                return new Color(AndroidX.Core.Content.ContextCompat.GetColor(Application.Context, Resource.Color.tertiary_800));
            default:
                return this.GetBrandBaseLink();
        }
    }

    /// <summary>
    /// Info and Cover share success_700. The Standard case resolves the same resource that
    /// GetBrandBaseLink returns.
    /// </summary>
    private Color GetSubHeadingColor()
    {
        if (this.itemModel.ItemType == null)
        {
            return this.GetBrandBaseLink();
        }

        switch (this.itemModel.ItemType)
        {
            case HomeScreenItemType.Urgent:
                return new Color(AndroidX.Core.Content.ContextCompat.GetColor(Application.Context, Resource.Color.warning_900));
            case HomeScreenItemType.Caution:
                return this.GetBrandBaseLink();
            case HomeScreenItemType.Info:
                return new Color(AndroidX.Core.Content.ContextCompat.GetColor(Application.Context, Resource.Color.success_700));
            case HomeScreenItemType.Cover:
                return new Color(AndroidX.Core.Content.ContextCompat.GetColor(Application.Context, Resource.Color.success_700));
            case HomeScreenItemType.Standard:
                return new Color(AndroidX.Core.Content.ContextCompat.GetColor(Application.Context, Resource.Color.brand_base_link));
            default:
                return this.GetBrandBaseLink();
        }
    }

    /// <summary>
    /// isCornerAction changes the result only for Info items. Every other type ignores it.
    /// </summary>
    private Color GetIconColor(bool isCornerAction = false)
    {
        if (this.itemModel.ItemType == null)
        {
            return this.GetBrandBaseLink();
        }

        switch (this.itemModel.ItemType)
        {
            case HomeScreenItemType.Urgent:
                return new Color(AndroidX.Core.Content.ContextCompat.GetColor(Application.Context, Resource.Color.warning_900));
            case HomeScreenItemType.Caution:
                return this.GetBrandBaseLink();
            case HomeScreenItemType.Info:
                return new Color(AndroidX.Core.Content.ContextCompat.GetColor(Application.Context, isCornerAction ? Resource.Color.brand_base_link : Resource.Color.success_700));
            case HomeScreenItemType.Cover:
                return new Color(AndroidX.Core.Content.ContextCompat.GetColor(Application.Context, Resource.Color.success_700));
            case HomeScreenItemType.Standard:
                return new Color(AndroidX.Core.Content.ContextCompat.GetColor(Application.Context, Resource.Color.success_700));
            default:
                return this.GetBrandBaseLink();
        }
    }

    /// <summary>
    /// Depends on the primary item's type, not the attached one. Only Cover and Standard get
    /// tertiary_200; anything else, including null, gets background_white.
    /// </summary>
    private Color GetDividerColor()
    {
        if (this.itemModel.ItemType == null)
        {
            return new Color(AndroidX.Core.Content.ContextCompat.GetColor(Application.Context, Resource.Color.background_white));
        }

        if (this.itemModel.ItemType == HomeScreenItemType.Cover)
        {
            return new Color(AndroidX.Core.Content.ContextCompat.GetColor(Application.Context, Resource.Color.tertiary_200));
        }

        if (this.itemModel.ItemType == HomeScreenItemType.Standard)
        {
            return new Color(AndroidX.Core.Content.ContextCompat.GetColor(Application.Context, Resource.Color.tertiary_200));
        }

        return new Color(AndroidX.Core.Content.ContextCompat.GetColor(Application.Context, Resource.Color.background_white));
    }

    /// <summary>
    /// Only Urgent and Cover attached items get their own color; any other attached type falls back
    /// to the primary heading color. Example: primary Info with attached Caution gives info_700.
    /// </summary>
    private Color GetAttachedHeadingColor()
    {
        if (this.itemModel?.AttachedScreenItem?.ItemType == null)
        {
            return this.GetHeadingColor();
        }

        switch (this.itemModel.AttachedScreenItem.ItemType)
        {
            case HomeScreenItemType.Urgent:
                return new Color(AndroidX.Core.Content.ContextCompat.GetColor(Application.Context, Resource.Color.warning_900));

            case HomeScreenItemType.Cover:
                return new Color(AndroidX.Core.Content.ContextCompat.GetColor(Application.Context, Resource.Color.success_700));
        }

        return this.GetHeadingColor();
    }

    /// <summary>
    /// Only an Urgent attached item overrides the color. Anything else uses the primary item's
    /// non-corner icon color.
    /// </summary>
    private Color GetAttachedIconColor()
    {
        if (this.itemModel?.AttachedScreenItem?.ItemType == null)
        {
            return this.GetIconColor(false);
        }

        if (this.itemModel.AttachedScreenItem.ItemType == HomeScreenItemType.Urgent)
        {
            return new Color(AndroidX.Core.Content.ContextCompat.GetColor(Application.Context, Resource.Color.warning_900));
        }

        return this.GetIconColor(false);
    }

    /// <summary>
    /// The argument is true when content is missing, which gives Gone. Otherwise the per-type rule
    /// in UpdateSubTextOverlayVisibility decides.
    /// </summary>
    private ViewStates UpdateSubValueTextVisibility(bool hidden)
    {
        if (!hidden)
        {
            return this.UpdateSubTextOverlayVisibility();
        }
        else
        {
            return ViewStates.Gone;
        }
    }

    /// <summary>
    /// Per-type rule. Null, Caution, Standard and unlisted types give Visible; Urgent, Info, Cover
    /// and Footer give Gone.
    /// </summary>
    private ViewStates UpdateSubTextOverlayVisibility()
    {
        if (this.itemModel.ItemType == null)
        {
            return ViewStates.Visible;
        }

        switch (this.itemModel.ItemType.Value)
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
            default:
                return ViewStates.Visible;
        }
    }

    /// <summary>
    /// For Standard items the subheading shows only while the attached item has no ItemType, and
    /// never when SubValue equals the profile key. Example: Standard, untyped attached item,
    /// SubValue other than the profile key, SubText "x" gives Visible. IsNullOrEmpty is used, so
    /// whitespace-only SubText still counts as present here.
    /// </summary>
    private ViewStates UpdateSubTextVisibility()
    {
        if (this.itemModel.ItemType != null && this.itemModel.ItemType.Value == HomeScreenItemType.Standard)
        {
            HomeScreenItem attachedItem = this.itemModel.AttachedScreenItem;

            // Bind leaves AttachedScreenItem non-null, so for a bound Standard item this branch
            // turns on the attached ItemType.
            if (attachedItem != null && attachedItem.ItemType == null)
            {
                return this.itemModel.SubValue == Translations.HomeScreenItemProfileKey ? ViewStates.Gone : ViewStateExtensions.ToGoneIfTrue(string.IsNullOrEmpty(this.itemModel.SubText));
            }

            return ViewStates.Gone;
        }

        return ViewStateExtensions.ToGoneIfTrue(string.IsNullOrEmpty(this.itemModel.SubText));
    }

    /// <summary>
    /// Standard items hide the value when the attached item is typed or when SubValue equals the
    /// link key. Otherwise, as for every other type, the value shows whenever SubValue is
    /// non-empty.
    /// </summary>
    private ViewStates UpdateSubValueVisibility()
    {
        if (this.itemModel.ItemType != null)
        {
            if (this.itemModel.ItemType.Value == HomeScreenItemType.Standard)
            {
                bool isAttachedItemTypeNull =
                    this.itemModel == null ||
                    this.itemModel.AttachedScreenItem == null ||
                    this.itemModel.AttachedScreenItem.ItemType == null;

                if (!isAttachedItemTypeNull)
                {
                    return ViewStates.Gone;
                }

                if (this.itemModel != null && this.itemModel.SubValue == Translations.HomeScreenItemLinkKey)
                {
                    return ViewStates.Gone;
                }

                return ViewStateExtensions.ToGoneIfTrue(this.itemModel != null && string.IsNullOrEmpty(this.itemModel.SubValue));
            }

            return ViewStateExtensions.ToGoneIfTrue(string.IsNullOrEmpty(this.itemModel.SubValue));
        }

        return ViewStateExtensions.ToGoneIfTrue(string.IsNullOrEmpty(this.itemModel.SubValue));
    }

    /// <summary>
    /// Applies the same Standard gating as UpdateSubTextVisibility, then adds the per-type rule.
    /// For Standard that rule gives Visible, so both methods agree; for other types, e.g. Info with
    /// SubText "x", this returns Gone while UpdateSubTextVisibility returns Visible.
    /// </summary>
    private ViewStates UpdateSubTextViewVisibility()
    {
        if (this.itemModel.ItemType != null && this.itemModel.ItemType.Value == HomeScreenItemType.Standard)
        {
            HomeScreenItem attachedItem = this.itemModel.AttachedScreenItem;

            if (attachedItem != null && attachedItem.ItemType == null)
            {
                return this.itemModel.SubValue == Translations.HomeScreenItemProfileKey ? ViewStates.Gone : this.UpdateSubValueTextVisibility(string.IsNullOrEmpty(this.itemModel.SubText));
            }

            return ViewStates.Gone;
        }

        return this.UpdateSubValueTextVisibility(string.IsNullOrEmpty(this.itemModel.SubText));
    }

    /// <summary>
    /// Only attachedSubHeading is restyled, and the choice follows the primary item's type. With a
    /// null ItemType no style is applied, so the view keeps whatever appearance it already has.
    /// </summary>
    private void UpdateHeadingStyle()
    {
        if (this.itemModel.ItemType != null)
        {
            this.attachedSubHeading.SetTextAppearance(this.itemModel.ItemType.Value == HomeScreenItemType.Cover ? Resource.Style.SubtitleToken : Resource.Style.CalloutToken);
        }
    }

    /// <summary>
    /// The joined form appears only for a Profile icon whose SubValue equals the link key. The
    /// separator comes from StringTable3 as is.
    /// </summary>
    private string GetSubTextContent()
    {
        if (this.itemModel.Icon != null && this.itemModel.Icon == ScreenKind.Profile && this.itemModel.SubValue == Translations.HomeScreenItemLinkKey)
        {
            return this.itemModel.SubValue + StringTable3.Get(14307) + this.itemModel.SubText;
        }

        return this.itemModel.SubText;
    }

    /// <summary>
    /// Both descriptions are rebuilt only from Bind.
    /// </summary>
    private void UpdateCardContentDescription()
    {
        // Hidden parts contribute empty strings, so the spoken text matches what is visible. The
        // raw SubText is used here, not the joined text from GetSubTextContent.
        string subText = this.UpdateSubTextVisibility() == ViewStates.Visible ? this.itemModel.SubText : string.Empty;
        string subValue = this.UpdateSubValueVisibility() == ViewStates.Visible ? this.itemModel.SubValue : string.Empty;
        // Parts are concatenated with no separator between them, followed by the accessibility
        // resource string.
        this.contentViewJava.ContentDescription = this.itemModel.Title + this.itemModel.Description + subText + subValue +
            Application.Context.GetString(Resource.String.accessibility_open_popup_after_edit);

        // The attached description uses all four parts regardless of visibility. Null parts add
        // nothing to string concatenation, so an empty attached item yields an empty description.
        this.attachedContainer.ContentDescription = this.itemModel?.AttachedScreenItem?.Title
                                                  + this.itemModel?.AttachedScreenItem?.Description
                                                  + this.itemModel?.AttachedScreenItem?.SubText
                                                  + this.itemModel?.AttachedScreenItem?.SubValue;
    }

    /// <summary>
    /// Profile items never show a separate value. In the link case GetSubTextContent already places
    /// SubValue inside the subheading text.
    /// </summary>
    private string GetSubValueText()
    {
        if (this.itemModel.Icon != null && this.itemModel.Icon == ScreenKind.Profile)
        {
            return string.Empty;
        }

        return this.itemModel.SubValue;
    }

    /// <summary>
    /// Taps are ignored for Home items. A missing PrimaryCommand is skipped without error.
    /// </summary>
    private void PrimaryContainerTapped(object sender, EventArgs e)
    {
        if (this.itemModel.Icon != ScreenKind.Home)
        {
            this.itemModel.PrimaryCommand?.Execute(null);
        }
    }

    /// <summary>
    /// SubCommand is invoked without a null test, unlike the primary command.
    /// </summary>
    private void SubContainerTapped(object sender, EventArgs e)
    {
        this.itemModel.SubCommand.Execute(null);
    }

    /// <summary>
    /// Both attached handlers go through the attached item that Bind ensured exists.
    /// </summary>
    private void AttachedPrimaryContainerTapped(object sender, EventArgs e)
    {
        this.itemModel.AttachedScreenItem?.PrimaryCommand?.Execute(null);
    }

    private void AttachedSubContainerTapped(object sender, EventArgs e)
    {
        this.itemModel.AttachedScreenItem?.SubCommand.Execute(null);
    }

    /// <summary>
    /// Registration keeps each binding reachable so Unbind can detach it.
    /// </summary>
    private void AddBinding(Binding2 binding)
    {
        this.bindings.Add(binding);
    }

    /// <summary>
    /// Detaching before clearing stops old models from updating these views. Each view is
    /// null-tested because Dispose can run on a holder whose views were never loaded, and removing
    /// a handler that was never added has no effect.
    /// </summary>
    private void Unbind()
    {
        foreach (var binding in this.bindings)
        {
            binding.Detach();
        }

        this.bindings.Clear();

        if (this.backgroundView != null)
        {
            this.backgroundView.Click -= this.PrimaryContainerTapped;
        }

        if (this.subHeading != null)
        {
            this.subHeading.Click -= this.SubContainerTapped;
        }

        if (this.attachedContainer != null)
        {
            this.attachedContainer.Click -= this.AttachedPrimaryContainerTapped;
        }

        if (this.attachedHeading != null)
        {
            this.attachedHeading.Click -= this.AttachedSubContainerTapped;
        }
    }

    /// <summary>
    /// The converter parameter is ignored in this and the following converters; each re-reads the
    /// model. A converter fires only when its bound property changes, even when its result also
    /// depends on other properties.
    /// </summary>
    private string OnSubTextUpdated(string value)
    {
        return this.GetSubTextContent();
    }

    private string OnSubValueUpdated(string value)
    {
        return this.GetSubValueText();
    }

    private ViewStates OnSubTextVisibilityUpdated(string value)
    {
        return this.UpdateSubTextVisibility();
    }

    /// <summary>
    /// The tint overlay reuses the subheading rule.
    /// </summary>
    private ViewStates OnTintOverlayVisibilityUpdated(string value)
    {
        return this.UpdateSubTextVisibility();
    }

    /// <summary>
    /// Shows the value under the same rules as UpdateSubValueVisibility.
    /// </summary>
    private ViewStates OnSubValueVisibilityUpdated(string value)
    {
        return this.UpdateSubValueVisibility();
    }

    /// <summary>
    /// Shares GetAttachedActionOverlayVisibility with the SubText converter below.
    /// </summary>
    private ViewStates OnOverlaySubValueUpdated(string value)
    {
        return this.GetAttachedActionOverlayVisibility();
    }

    /// <summary>
    /// All overlay converters share one rule read from the model, with whitespace-only sub-text
    /// or value counting as empty.
    /// </summary>
    private ViewStates OnOverlaySubTextUpdated(string value)
    {
        return this.GetAttachedActionOverlayVisibility();
    }

    /// <summary>
    /// Both SubText and SubValue must hold visible characters before the type rules apply. Example:
    /// a Caution item with SubText "a" and SubValue "b" is not Standard, and Caution maps to
    /// Visible; the same strings on an Info item give Gone.
    /// </summary>
    private ViewStates GetAttachedActionOverlayVisibility()
    {
        if (string.IsNullOrWhiteSpace(this.itemModel.SubText) || string.IsNullOrWhiteSpace(this.itemModel.SubValue))
        {
            return ViewStates.Gone;
        }

        return this.UpdateSubTextViewVisibility();
    }

    /// <summary>
    /// The gradient overlay reuses the subheading rule.
    /// </summary>
    private ViewStates OnGradientOverlayVisibilityUpdated(string value)
    {
        return this.UpdateSubTextVisibility();
    }
}
