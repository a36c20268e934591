/*
 * Binds one home-screen tile view holder to a HomeScreenItem and to an optional attached item
 * shown in a second panel. The constructor looks up every child view once. BindItem first detaches
 * the previous item's bindings and click handlers, then sets colours, text style and icons
 * directly, then registers one-way bindings (tracked in _bindingSubscriptions) that push text and
 * visibility from the item into the views, and finally wires taps and builds accessibility
 * descriptions. Many visibility converters ignore the value passed to them and recompute the state
 * from several fields of _screenItem, so their result depends on the whole item, not only on the
 * property that changed.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.Graphics.Drawable;
using Bravavel.Mobile.MyBravavel.Core.Model;

namespace App.Claims
{
    /// <summary>
    /// One instance is reused for successive items: BindItem may be called many times on the same
    /// holder, and each call replaces the previous item's bindings and click handlers.
    /// </summary>
    public class HomeScreenItemView : ItemViewHolder
    {
        private const string ZeroWidth = "0";

        private View _panel;
        private TextView _title;
        private TextView _description;
        private TextView _subText;
        private TextView _subValue;
        private ImageView _iconStart;
        private ImageView _iconEnd;
        private View _attachedDivider;
        private View _subValueContainer;
        private RelativeLayout _attachedPanel;
        private TextView _attachedTitle;
        private TextView _attachedDescription;
        private TextView _attachedSubText;
        private TextView _attachedSubValue;
        private ImageView _attachedIconStart;
        private ImageView _attachedIconEnd;
        private View _tileButton;
        /// <summary>
        /// The currently bound item; converters, colour helpers and click handlers all read it at
        /// the moment they run, so it must be assigned before any binding is created.
        /// </summary>
        private HomeScreenItem _screenItem;
        private View _subValueSeparator;
        private View _subTextSeparator;

        /// <summary>
        /// Every binding made for the current item, kept so that DetachItemFromDataBinding can
        /// detach each one before the next item is bound or the holder is disposed.
        /// </summary>
        private readonly List<BindingBridge> _bindingSubscriptions = new List<BindingBridge>();

        /// <summary>
        /// Child views are resolved only in this constructor; an instance built through the handle
        /// constructor keeps all view fields null.
        /// </summary>
        public HomeScreenItemView(View itemView) : base(itemView)
        {
            InitialiseViews();
        }

        /// <summary>
        /// Runtime constructor that wraps an existing native peer; it does not call
        /// InitialiseViews.
        /// </summary>
        public HomeScreenItemView(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        { }

        public void BindItem(HomeScreenItem item)
        {
            // Must run before _screenItem is replaced: otherwise the old item's bindings would
            // keep writing into these views, and the click handlers added below would be attached
            // a second time and fire twice per tap.
            DetachItemFromDataBinding();

            _screenItem = item;

            // Mutates the passed item so AttachedScreenItem is never null afterwards, which lets
            // the AttachedScreenItem.* binding expressions below be evaluated; a placeholder whose
            // ItemType stays null is hidden by the attached divider and panel bindings.
            _screenItem.AttachedScreenItem ??= new HomeScreenItem();

            // Runs before SetViewAttributes so the explicit text colours set there take precedence
            // over any colour the chosen text appearance style carries.
            SetTextViewAppearance();

            // Colours and icons are applied once per bind, not bound, so later changes to
            // ItemType, BadgeIcon or ActionType do not re-tint or swap drawables; only the
            // visibility bindings follow those properties.
            SetViewAttributes();

            AddBinding(BindingFactory.SetBinding<string, string>(this, () => _screenItem.Title, () => _title.Text, BindingMode.OneWay, null, null));
            AddBinding(BindingFactory.SetBinding<string, string>(this, () => _screenItem.Description, () => _description.Text, BindingMode.OneWay, null, null));
            // PillText ignores the incoming SubText and rebuilds the text from BadgeIcon, SubValue
            // and SubText; for a BlueArmyCost item whose SubValue matches the resource string, the
            // shown text is SubValue, then a second resource string, then SubText.
            AddBinding(BindingFactory.SetBinding<string, string>(this, () => _screenItem.SubText, () => _subText.Text, BindingMode.OneWay, null, null)
                .ConvertSourceToTarget(PillText));
            // For BlueArmyCost items the sub-value view shows an empty string, and SubValue can
            // appear inside the sub-text pill instead.
            AddBinding(BindingFactory.SetBinding<string, string>(this, () => _screenItem.SubValue, () => _subValue.Text, BindingMode.OneWay, null, null)
                .ConvertSourceToTarget(ActionSubText));

            // Gone, not Invisible, so an absent description takes no layout space; null, empty and
            // whitespace-only text all count as absent.
            AddBinding(BindingFactory.SetBinding<string, ViewStates>(this, () => _screenItem.Description, () => _description.Visibility, BindingMode.OneWay, null, null)
                .ConvertSourceToTarget(value => ViewStateExtensions.ToVisibilityGoneWhenTrue(string.IsNullOrWhiteSpace(value))));
            // SubTextViewState ignores the value: a Standard item shows sub-text only when it has
            // an attached item whose ItemType is null, SubValue differs from a resource string,
            // and SubText is non-empty; any other type shows it whenever SubText is non-empty, so
            // whitespace-only text still counts as present here.
            AddBinding(BindingFactory.SetBinding<string, ViewStates>(this, () => _screenItem.SubText, () => _subText.Visibility, BindingMode.OneWay, null, null)
                .ConvertSourceToTarget(SubTextViewState));
            // The separator uses the same rule as the sub-text, so both appear and disappear
            // together.
            AddBinding(BindingFactory.SetBinding<string, ViewStates>(this, () => _screenItem.SubText, () => _subTextSeparator.Visibility, BindingMode.OneWay, null, null)
                .ConvertSourceToTarget(SubTextSeparatorViewState));
            // SubValueViewState recomputes from the item: Standard items with a typed attached
            // item hide the sub-value; otherwise it is hidden when SubValue matches a resource
            // string or is null or empty.
            AddBinding(BindingFactory.SetBinding<string, ViewStates>(this, () => _screenItem.SubValue, () => _subValue.Visibility, BindingMode.OneWay, null, null)
                .ConvertSourceToTarget(SubValueViewState));
            // Shown whenever BadgeIcon has a value; the drawable itself comes from
            // SetImageViewType, and an icon type with no mapped drawable leaves this view visible
            // with no image.
            AddBinding(BindingFactory.SetBinding<HomeScreenIconType?, ViewStates>(this, () => _screenItem.BadgeIcon, () => _iconStart.Visibility, BindingMode.OneWay, null, null)
                .ConvertSourceToTarget(icon => ViewStateExtensions.ToVisibilityGoneWhenFalse(icon.HasValue)));
            // The None defaults go to the binding factory, and the end icon is gone only for
            // HomeScreenItemAction.None.
            AddBinding(BindingFactory.SetBinding<HomeScreenItemAction, ViewStates>(this, () => _screenItem.ActionType, () => _iconEnd.Visibility, BindingMode.OneWay, HomeScreenItemAction.None, HomeScreenItemAction.None)
                .ConvertSourceToTarget(action => ViewStateExtensions.ToVisibilityGoneWhenTrue(action == HomeScreenItemAction.None)));
            // Three bindings write the container's visibility: this one applies the Standard and
            // attached-item rule, and the next two apply the plain text-and-item-type rule to
            // SubText and then SubValue, so whichever binding runs last sets the state.
            AddBinding(BindingFactory.SetBinding<string, ViewStates>(this, () => _screenItem.SubValue, () => _subValueContainer.Visibility, BindingMode.OneWay, null, null)
                .ConvertSourceToTarget(SubValueContainerViewState));
            AddBinding(BindingFactory.SetBinding<string, ViewStates>(this, () => _screenItem.SubText, () => _subValueContainer.Visibility, BindingMode.OneWay, null, null)
                .ConvertSourceToTarget(SubTextContainerViewState));
            // SubValueTextViewState checks the passed SubValue: whitespace or empty gives Gone;
            // otherwise the item-type rule gives Gone for Urgent, Info, Cover and Footer and
            // Visible for the rest.
            AddBinding(BindingFactory.SetBinding<string, ViewStates>(this, () => _screenItem.SubValue, () => _subValueContainer.Visibility, BindingMode.OneWay, null, null)
                .ConvertSourceToTarget(SubValueTextViewState));
            // The attached divider and panel are shown only when the attached item has an
            // ItemType, so the placeholder made in BindItem keeps both hidden while its type is
            // null.
            AddBinding(BindingFactory.SetBinding<HomeScreenItemType?, ViewStates>(this, () => _screenItem.AttachedScreenItem.ItemType, () => _attachedDivider.Visibility, BindingMode.OneWay, null, null)
                .ConvertSourceToTarget(itemType => ViewStateExtensions.ToVisibilityGoneWhenFalse(itemType.HasValue)));
            AddBinding(BindingFactory.SetBinding<HomeScreenItemType?, ViewStates>(this, () => _screenItem.AttachedScreenItem.ItemType, () => _attachedPanel.Visibility, BindingMode.OneWay, null, null)
                .ConvertSourceToTarget(itemType => ViewStateExtensions.ToVisibilityGoneWhenFalse(itemType.HasValue)));

            // Attached text views take the attached item's values unchanged, with no converter,
            // unlike the main sub-text and sub-value.
            AddBinding(BindingFactory.SetBinding<string, string>(this, () => _screenItem.AttachedScreenItem.Title, () => _attachedTitle.Text, BindingMode.OneWay, null, null));
            AddBinding(BindingFactory.SetBinding<string, string>(this, () => _screenItem.AttachedScreenItem.Description, () => _attachedDescription.Text, BindingMode.OneWay, null, null));
            AddBinding(BindingFactory.SetBinding<string, string>(this, () => _screenItem.AttachedScreenItem.SubText, () => _attachedSubText.Text, BindingMode.OneWay, null, null));
            AddBinding(BindingFactory.SetBinding<string, string>(this, () => _screenItem.AttachedScreenItem.SubValue, () => _attachedSubValue.Text, BindingMode.OneWay, null, null));

            // Each attached text view is hidden when its text is null, empty or whitespace, with
            // no item-type rule applied.
            AddBinding(BindingFactory.SetBinding<string, ViewStates>(this, () => _screenItem.AttachedScreenItem.Description, () => _attachedDescription.Visibility, BindingMode.OneWay, null, null)
                .ConvertSourceToTarget(value => ViewStateExtensions.ToVisibilityGoneWhenTrue(string.IsNullOrWhiteSpace(value))));
            AddBinding(BindingFactory.SetBinding<string, ViewStates>(this, () => _screenItem.AttachedScreenItem.SubText, () => _attachedSubText.Visibility, BindingMode.OneWay, null, null)
                .ConvertSourceToTarget(value => ViewStateExtensions.ToVisibilityGoneWhenTrue(string.IsNullOrWhiteSpace(value))));
            AddBinding(BindingFactory.SetBinding<string, ViewStates>(this, () => _screenItem.AttachedScreenItem.SubValue, () => _attachedSubValue.Visibility, BindingMode.OneWay, null, null)
                .ConvertSourceToTarget(value => ViewStateExtensions.ToVisibilityGoneWhenTrue(string.IsNullOrWhiteSpace(value))));
            AddBinding(BindingFactory.SetBinding<HomeScreenIconType?, ViewStates>(this, () => _screenItem.AttachedScreenItem.BadgeIcon, () => _attachedIconStart.Visibility, BindingMode.OneWay, null, null)
                .ConvertSourceToTarget(icon => ViewStateExtensions.ToVisibilityGoneWhenFalse(icon.HasValue)));
            AddBinding(BindingFactory.SetBinding<HomeScreenItemAction, ViewStates>(this, () => _screenItem.AttachedScreenItem.ActionType, () => _attachedIconEnd.Visibility, BindingMode.OneWay, HomeScreenItemAction.None, HomeScreenItemAction.None)
                .ConvertSourceToTarget(action => ViewStateExtensions.ToVisibilityGoneWhenTrue(action == HomeScreenItemAction.None)));
            // The sub-value separator follows the sub-text rule and is bound to SubText, not to
            // SubValue.
            AddBinding(BindingFactory.SetBinding<string, ViewStates>(this, () => _screenItem.SubText, () => _subValueSeparator.Visibility, BindingMode.OneWay, null, null)
                .ConvertSourceToTarget(SubValueSeparatorViewState));

            // Method groups are used so the matching -= calls in DetachItemFromDataBinding remove
            // these exact handlers on the next bind.
            _tileButton.Click += OnHomeScreenTileClicked;
            _subText.Click += OnSubTextClicked;
            _attachedPanel.Click += OnAttachedTileClicked;
            _attachedSubText.Click += OnAttachedSubTextClicked;

            // Accessibility text is built once from the values at bind time and is not refreshed
            // when bound properties change afterwards.
            SetupViewContentDescription();
        }

        /// <summary>
        /// Detaching runs first because it dereferences the tile, sub-text and attached views that
        /// are nulled below. The last bound item is disposed as well, so that item must not be used
        /// elsewhere after the holder is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            DetachItemFromDataBinding();

            _screenItem?.Dispose();
            _screenItem = null;

            _panel?.Dispose();
            _panel = null;

            _title?.Dispose();
            _title = null;

            _description?.Dispose();
            _description = null;

            _subText?.Dispose();
            _subText = null;

            _subValue?.Dispose();
            _subValue = null;

            _subValueSeparator?.Dispose();
            _subValueSeparator = null;

            _iconStart?.Dispose();
            _iconStart = null;

            _iconEnd?.Dispose();
            _iconEnd = null;

            _attachedDivider?.Dispose();
            _attachedDivider = null;

            _subTextSeparator?.Dispose();
            _subTextSeparator = null;

            _subValueContainer?.Dispose();
            _subValueContainer = null;

            _attachedPanel?.Dispose();
            _attachedPanel = null;

            _attachedTitle?.Dispose();
            _attachedTitle = null;

            _attachedDescription?.Dispose();
            _attachedDescription = null;

            _attachedSubText?.Dispose();
            _attachedSubText = null;

            _attachedSubValue?.Dispose();
            _attachedSubValue = null;

            _attachedIconStart?.Dispose();
            _attachedIconStart = null;

            _attachedIconEnd?.Dispose();
            _attachedIconEnd = null;

            _tileButton?.Dispose();
            _tileButton = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Maps a badge icon type to a drawable from the application context; null and any type not
        /// listed return null, which clears the image view.
        /// </summary>
        private static Drawable RetrieveVitalityImageForIconType(HomeScreenIconType? iconType)
        {
            if (iconType is null)
            {
                return null;
            }
            return iconType switch
            {
                HomeScreenIconType.WhiteAndGreenShield => ContextCompat.GetDrawable(Application.Context, 2131231198),
                HomeScreenIconType.BlueAirForceCost => ContextCompat.GetDrawable(Application.Context, 2131231199),
                HomeScreenIconType.BlueArmyCost => ContextCompat.GetDrawable(Application.Context, 2131231200),
                HomeScreenIconType.BlueRoyalAustralianNavyLogo => ContextCompat.GetDrawable(Application.Context, 2131231201),
                HomeScreenIconType.BlueVeteranAffairsLogo => ContextCompat.GetDrawable(Application.Context, 2131231202),
                HomeScreenIconType.DefaultIcon => ContextCompat.GetDrawable(Application.Context, 2131231115),
                HomeScreenIconType.BlockingIcon => ContextCompat.GetDrawable(Application.Context, 2131231089),
                HomeScreenIconType.Failure => ContextCompat.GetDrawable(Application.Context, 2131231203),
                HomeScreenIconType.BlueBankLogo => ContextCompat.GetDrawable(Application.Context, 2131231205),
                HomeScreenIconType.Success => ContextCompat.GetDrawable(Application.Context, 2131231207),
                HomeScreenIconType.Press => ContextCompat.GetDrawable(Application.Context, 2131231598),
                _ => null
            };
        }

        /// <summary>
        /// Looks up each child view by resource id once; FindViewById returns null for an id
        /// missing from the inflated layout, and later code dereferences these fields without
        /// checks.
        /// </summary>
        private void InitialiseViews()
        {
            _panel = this.FindViewById<View>(2131362685);
            _title = this.FindViewById<TextView>(2131362699);
            _description = this.FindViewById<TextView>(2131362689);
            _subText = this.FindViewById<TextView>(2131362697);
            _subValue = this.FindViewById<TextView>(2131362698);
            _iconStart = this.FindViewById<ImageView>(2131362690);
            _iconEnd = this.FindViewById<ImageView>(2131362683);
            _attachedDivider = this.FindViewById<View>(2131362687);
            _attachedPanel = this.FindViewById<RelativeLayout>(2131362686);
            _attachedTitle = this.FindViewById<TextView>(2131362696);
            _attachedDescription = this.FindViewById<TextView>(2131362692);
            _attachedSubText = this.FindViewById<TextView>(2131362694);
            _attachedSubValue = this.FindViewById<TextView>(2131362695);
            _attachedIconStart = this.FindViewById<ImageView>(2131362693);
            _attachedIconEnd = this.FindViewById<ImageView>(2131362691);
            _subValueContainer = this.FindViewById<View>(2131362684);
            _tileButton = this.FindViewById<View>(2131363606);
            _subTextSeparator = this.FindViewById<View>(2131362701);
            _subValueSeparator = this.FindViewById<View>(2131362701);
        }

        /// <summary>
        /// Tints the end icon with applySubtextColor true, which only changes the result for Info
        /// items.
        /// </summary>
        private void SetImageViewIconType()
        {
            var drawable = TransformDrawableFromCollapsibleIconType(_screenItem.ActionType);

            if(drawable != null)
            {
                DrawableCompat.SetTint(drawable,RetrieveColorByIcontype(true));
            }

            _iconEnd.SetImageDrawable(drawable);
        }

        /// <summary>
        /// During BindItem the attached item is never null, so this guard only matters for calls
        /// made outside that path.
        /// </summary>
        private void SetAttachedImageViewIconType()
        {
            if (_screenItem.AttachedScreenItem == null)
            {
                return;
            }

            var drawable = TransformDrawableFromCollapsibleIconType(_screenItem.AttachedScreenItem.ActionType);

            if(drawable != null)
            {
                DrawableCompat.SetTint(drawable,RetrieveColorByIcontype(false));
            }

            _attachedIconEnd.SetImageDrawable(drawable);
        }

        /// <summary>
        /// Close yields an icon only when _screenItem.ItemType is Info, and that check reads the
        /// main item's type even when the action belongs to the attached item; Navigate always
        /// yields a drawable, and every other action yields null.
        /// </summary>
        private Drawable TransformDrawableFromCollapsibleIconType(HomeScreenItemAction collapsibleHomeScreenItemActionButtonState)
        {
            switch (collapsibleHomeScreenItemActionButtonState)
            {
                case HomeScreenItemAction.Close:
                    return _screenItem.ItemType is HomeScreenItemType.Info ? ContextCompat.GetDrawable(Application.Context, 2131230840) : null;
                case HomeScreenItemAction.Navigate:
                    return ContextCompat.GetDrawable(Application.Context, 2131230841);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Badge tint comes from the main item's type with applySubtextColor false, so Info badges
        /// get the same tint resource as Standard and Cover.
        /// </summary>
        private void SetImageViewType()
        {
            var drawable = RetrieveVitalityImageForIconType(_screenItem.BadgeIcon);

            if(drawable != null)
            {
                DrawableCompat.SetTint(drawable,RetrieveColorByIcontype());
            }

            _iconStart.SetImageDrawable(drawable);
        }

        /// <summary>
        /// Tints the attached badge with RetrieveAttachedColor: an Urgent attached item gets the
        /// urgent colour, and any other type falls back to the main item's icon colour.
        /// </summary>
        private void SetAttachedImageViewType()
        {
            if (_screenItem.AttachedScreenItem == null)
            {
                return;
            }

            var drawable = RetrieveVitalityImageForIconType(_screenItem.AttachedScreenItem.BadgeIcon);

            if(drawable != null)
            {
                DrawableCompat.SetTint(drawable,RetrieveAttachedColor());
            }

            _attachedIconStart.SetImageDrawable(drawable);
        }

        /// <summary>
        /// All of these colours depend on the main item's ItemType.
        /// </summary>
        private void SetViewAttributes()
        {
            _title.SetTextColor(RetrieveTitleColor());
            _description.SetTextColor(RetrieveSubtextColor());
            _subText.SetTextColor(RetrieveColorByHomeScreenItemType());
            _subValue.SetTextColor(RetrieveColorByHomeScreenItemType());
            SetImageViewType();
            SetImageViewIconType();
            SetAttachedViewAttributes();
        }

        /// <summary>
        /// Skipped when the attached item has no ItemType, so the attached views keep whatever
        /// colours and icons they held before, which on a reused holder are the previous item's.
        /// </summary>
        private void SetAttachedViewAttributes()
        {
            if (_screenItem.AttachedScreenItem?.ItemType is null)
            {
                return;
            }

            // The divider colour comes from RetrieveBackgroundColor, which reads the main item's
            // type, not the attached item's.
            _attachedDivider.SetBackgroundColor(RetrieveBackgroundColor());
            _attachedTitle.SetTextColor(RetrieveAttachedTitleColor());
            _attachedDescription.SetTextColor(RetrieveSubtextColor());
            _attachedSubText.SetTextColor(RetrieveAttachedColor());
            _attachedSubValue.SetTextColor(RetrieveAttachedColor());
            SetAttachedImageViewType();
            SetAttachedImageViewIconType();
        }

        /// <summary>
        /// Shared fallback colour used by the other helpers for a null or unlisted ItemType.
        /// </summary>
        private Android.Graphics.Color RetrieveSubtextColor()
        {
            return new Android.Graphics.Color(ContextCompat.GetColor(Application.Context, 2131099749));
        }

        /// <summary>
        /// Cover and Standard share one colour; null, Footer and any other unlisted type fall back
        /// to the subtext colour.
        /// </summary>
        private Android.Graphics.Color RetrieveTitleColor()
        {
            if (_screenItem.ItemType is null)
            {
                return RetrieveSubtextColor();
            }
            switch (_screenItem.ItemType)
            {
                case HomeScreenItemType.Urgent:
                    return new Android.Graphics.Color(ContextCompat.GetColor(Application.Context, 2131099729));

                case HomeScreenItemType.Info:
                    return new Android.Graphics.Color(ContextCompat.GetColor(Application.Context, 2131099705));

                case HomeScreenItemType.Cover:
                    return new Android.Graphics.Color(ContextCompat.GetColor(Application.Context, 2131099937));

                case HomeScreenItemType.Standard:
                    return new Android.Graphics.Color(ContextCompat.GetColor(Application.Context, 2131099937));
            }
            return RetrieveSubtextColor();
        }

        /// <summary>
        /// Info and Cover share a colour, and Standard uses the same resource as
        /// RetrieveSubtextColor.
        /// </summary>
        private Android.Graphics.Color RetrieveColorByHomeScreenItemType()
        {
            if (_screenItem.ItemType is null)
            {
                return RetrieveSubtextColor();
            }
            switch (_screenItem.ItemType)
            {
                case HomeScreenItemType.Urgent:
                    return new Android.Graphics.Color(ContextCompat.GetColor(Application.Context, 2131099729));
                case HomeScreenItemType.Info:
                    return new Android.Graphics.Color(ContextCompat.GetColor(Application.Context, 2131099733));
                case HomeScreenItemType.Cover:
                    return new Android.Graphics.Color(ContextCompat.GetColor(Application.Context, 2131099733));
                case HomeScreenItemType.Standard:
                    return new Android.Graphics.Color(ContextCompat.GetColor(Application.Context, 2131099749));
                default:
                    break;
            }
            return RetrieveSubtextColor();
        }

        /// <summary>
        /// The flag matters only for Info: true gives the subtext colour resource and false gives
        /// the colour used for Standard and Cover; for example, an Info item's end icon is tinted
        /// with the subtext colour while its badge is not.
        /// </summary>
        private Android.Graphics.Color RetrieveColorByIcontype(bool applySubtextColor = false)
        {
            if (_screenItem.ItemType is null)
            {
                return RetrieveSubtextColor();
            }

            switch (_screenItem.ItemType)
            {
                case HomeScreenItemType.Standard:
                    return new Android.Graphics.Color(ContextCompat.GetColor(Application.Context, 2131099733));

                case HomeScreenItemType.Cover:
                    return new Android.Graphics.Color(ContextCompat.GetColor(Application.Context, 2131099733));

                case HomeScreenItemType.Urgent:
                    return new Android.Graphics.Color(ContextCompat.GetColor(Application.Context, 2131099729));

                case HomeScreenItemType.Info:
                    return new Android.Graphics.Color(ContextCompat.GetColor(Application.Context, applySubtextColor ? 2131099749 : 2131099733));
                default:
                    break;
            }
            return RetrieveSubtextColor();
        }

        /// <summary>
        /// Cover and Standard share one background colour; null and every other type use a second
        /// one.
        /// </summary>
        private Android.Graphics.Color RetrieveBackgroundColor()
        {
            if (_screenItem.ItemType is null)
            {
                return new Android.Graphics.Color(ContextCompat.GetColor(Application.Context, 2131100799));
            }
            switch (_screenItem.ItemType)
            {
                case HomeScreenItemType.Cover:
                    return new Android.Graphics.Color(ContextCompat.GetColor(Application.Context, 2131100765));
                case HomeScreenItemType.Standard:
                    return new Android.Graphics.Color(ContextCompat.GetColor(Application.Context, 2131100765));
                default:
                    return new Android.Graphics.Color(ContextCompat.GetColor(Application.Context, 2131100799));
            }
        }

        /// <summary>
        /// Urgent and Cover attached items get their own colours; a missing attached type or any
        /// other type uses the main item's title colour.
        /// </summary>
        private Android.Graphics.Color RetrieveAttachedTitleColor()
        {
            if (_screenItem?.AttachedScreenItem?.ItemType is null)
            {
                return RetrieveTitleColor();
            }

            var attachedItemType = _screenItem.AttachedScreenItem.ItemType;
            switch (attachedItemType)
            {
                case HomeScreenItemType.Urgent:
                    return new Android.Graphics.Color(ContextCompat.GetColor(Application.Context, 2131099729));

                case HomeScreenItemType.Cover:
                    return new Android.Graphics.Color(ContextCompat.GetColor(Application.Context, 2131099733));

                default:
                    return RetrieveTitleColor();
            }
        }

        /// <summary>
        /// Only Urgent overrides here; every other attached type uses the main item's icon colour
        /// with applySubtextColor false.
        /// </summary>
        private Android.Graphics.Color RetrieveAttachedColor()
        {
            if (_screenItem?.AttachedScreenItem?.ItemType is null)
            {
                return RetrieveColorByIcontype();
            }
            var attachedItemType = _screenItem.AttachedScreenItem.ItemType;

            switch (attachedItemType)
            {
                case HomeScreenItemType.Urgent:
                    return new Android.Graphics.Color(ContextCompat.GetColor(Application.Context, 2131099729));
                default:
                    return RetrieveColorByIcontype();
            }
        }

        /// <summary>
        /// The parameter means the text is missing: true always gives Gone, and false defers to the
        /// item-type rule.
        /// </summary>
        private ViewStates RetrieveTextViewState(bool isNullOrEmpty)
        {
            return !isNullOrEmpty ? RetrieveItemTypeViewState() : ViewStates.Gone;
        }

        /// <summary>
        /// Visible only for a null ItemType or a type outside Urgent, Info, Cover and Footer, such
        /// as Standard.
        /// </summary>
        private ViewStates RetrieveItemTypeViewState()
        {
            if (_screenItem.ItemType == null) return ViewStates.Visible;

            switch (_screenItem.ItemType)
            {
                case HomeScreenItemType.Urgent:
                case HomeScreenItemType.Info:
                case HomeScreenItemType.Cover:
                case HomeScreenItemType.Footer:
                    return ViewStates.Gone;
                default:
                    return ViewStates.Visible;
            }
        }

        /// <summary>
        /// Example: a Standard item with a placeholder attached item (ItemType null), SubValue not
        /// equal to the resource string and SubText "A" gives Visible; the same item with a typed
        /// attached item gives Gone. An Urgent item with SubText "A" gives Visible.
        /// </summary>
        private ViewStates RetrieveSubtextViewState()
        {
            return HomeScreenItemType.Standard == _screenItem.ItemType
                ? _screenItem.AttachedScreenItem != null
                    ? _screenItem.AttachedScreenItem.ItemType == null
                        ? _screenItem.SubValue == ResourceStrings.GetString(20828)
                            ? ViewStates.Gone
                            : ViewStateExtensions.ToVisibilityGoneWhenTrue(string.IsNullOrEmpty(_screenItem.SubText))
                        : ViewStates.Gone
                    : ViewStates.Gone
                : ViewStateExtensions.ToVisibilityGoneWhenTrue(string.IsNullOrEmpty(_screenItem.SubText));
        }

        /// <summary>
        /// Unlike the sub-text rule, the null-conditional treats a missing attached item like one
        /// with a null ItemType, and SubValue is compared with a different resource string.
        /// </summary>
        private ViewStates RetrieveSubValueViewState()
        {
            return HomeScreenItemType.Standard == _screenItem.ItemType
                ? _screenItem.AttachedScreenItem?.ItemType == null
                    ? _screenItem.SubValue == ResourceStrings.GetString(20857)
                        ? ViewStates.Gone
                        : ViewStateExtensions.ToVisibilityGoneWhenTrue(string.IsNullOrEmpty(_screenItem.SubValue))
                    : ViewStates.Gone
                : ViewStateExtensions.ToVisibilityGoneWhenTrue(string.IsNullOrEmpty(_screenItem.SubValue));
        }

        /// <summary>
        /// For non-Standard items this reduces to the item-type rule, so Urgent, Info, Cover and
        /// Footer items always get Gone here, even when SubText is present.
        /// </summary>
        private ViewStates RetrieveSubValueContainerViewState()
        {
            if (HomeScreenItemType.Standard == _screenItem.ItemType)
            {
                return _screenItem.AttachedScreenItem != null
                    ? _screenItem.AttachedScreenItem.ItemType == null
                        ? _screenItem.SubValue == ResourceStrings.GetString(20912)
                            ? ViewStates.Gone
                            : RetrieveTextViewState(string.IsNullOrEmpty(_screenItem.SubText))
                        : ViewStates.Gone
                    : ViewStates.Gone;
            }
            else
            {
                return RetrieveTextViewState(string.IsNullOrEmpty(_screenItem.SubText));
            }
        }

        /// <summary>
        /// Only the attached title's style changes; a null ItemType leaves the style from the
        /// previous bind in place on a reused holder.
        /// </summary>
        private void SetTextViewAppearance()
        {
            if (_screenItem.ItemType == null)
            {
                return;
            }

            switch (_screenItem.ItemType)
            {
                case HomeScreenItemType.Cover:
                    _attachedTitle.SetTextAppearance(2132017616);
                    break;
                default:
                    _attachedTitle.SetTextAppearance(2132017629);
                    break;
            }
        }

        /// <summary>
        /// Example: BadgeIcon BlueArmyCost and SubValue equal to the resource string gives
        /// SubValue, then the second resource string, then SubText; any other SubValue, or any
        /// other badge, gives SubText alone.
        /// </summary>
        private string RetrieveValueAndSubValue()
        {
            if (_screenItem.BadgeIcon == HomeScreenIconType.BlueArmyCost)
            {
                return _screenItem.SubValue == ResourceStrings.GetString(20946) ? _screenItem.SubValue + ResourceStrings.GetString(20944) + _screenItem.SubText : _screenItem.SubText;
            }

            return _screenItem.SubText;
        }

        /// <summary>
        /// Sub-text and sub-value are read out only when their visibility rules report Visible, so
        /// hidden text is left out; the parts are joined with no separator and end with a fixed
        /// string resource. This uses raw SubText, not the pill text.
        /// </summary>
        private void SetupViewContentDescription()
        {
            var descriptionText = RetrieveSubtextViewState() == ViewStates.Visible ?
                _screenItem.SubText :
                string.Empty;

            var actionText = RetrieveSubValueViewState() == ViewStates.Visible ?
                _screenItem.SubValue :
                string.Empty;

            _panel.ContentDescription = _screenItem.Title +
                _screenItem.Description +
                descriptionText +
                actionText +
                Application.Context.GetString(2131951688);

            // String concatenation treats null parts as empty, so a missing attached item or
            // missing fields produce an empty or shorter description rather than an error.
            _attachedPanel.ContentDescription = _screenItem?.AttachedScreenItem?.Title +
                _screenItem?.AttachedScreenItem?.Description +
                _screenItem?.AttachedScreenItem?.SubText +
                _screenItem?.AttachedScreenItem?.SubValue;
        }

        /// <summary>
        /// Blank for BlueArmyCost so the sub-value view stays empty for that badge; every other
        /// badge shows SubValue unchanged.
        /// </summary>
        private string RetrieveActionSubText()
        {
            if (_screenItem.BadgeIcon == HomeScreenIconType.BlueArmyCost)
            {
                return string.Empty;
            }

            return _screenItem.SubValue;
        }

        private void AddBinding(BindingBridge binding)
        {
            _bindingSubscriptions.Add(binding);
        }

        /// <summary>
        /// Detaches then clears so the list does not grow across binds; it reads the view fields,
        /// so it must run while they are still set, which is why Dispose calls it first.
        /// </summary>
        private void DetachItemFromDataBinding()
        {
            foreach (var bindingSubscription in _bindingSubscriptions)
            {
                bindingSubscription.Detach();
            }

            _bindingSubscriptions.Clear();

            _tileButton.Click -= OnHomeScreenTileClicked;
            _subText.Click -= OnSubTextClicked;
            _attachedPanel.Click -= OnAttachedTileClicked;
            _attachedSubText.Click -= OnAttachedSubTextClicked;
        }

        /// <summary>
        /// These converters discard the bound value, named _, and recompute from _screenItem, so
        /// their output reflects the whole item at the moment the binding fires.
        /// </summary>
        private string PillText(string _)
        {
            return RetrieveValueAndSubValue();
        }

        private string ActionSubText(string _)
        {
            return RetrieveActionSubText();
        }

        private ViewStates SubTextViewState(string _)
        {
            return RetrieveSubtextViewState();
        }

        private ViewStates SubTextSeparatorViewState(string _)
        {
            return RetrieveSubtextViewState();
        }

        private ViewStates SubValueViewState(string _)
        {
            return RetrieveSubValueViewState();
        }

        private ViewStates SubValueContainerViewState(string _)
        {
            return RetrieveSubValueContainerViewState();
        }

        /// <summary>
        /// This and SubValueTextViewState use the passed value and treat whitespace-only text as
        /// missing, unlike the rules that use IsNullOrEmpty.
        /// </summary>
        private ViewStates SubTextContainerViewState(string value)
        {
            return RetrieveTextViewState(string.IsNullOrWhiteSpace(value));
        }

        private ViewStates SubValueTextViewState(string value)
        {
            return RetrieveTextViewState(string.IsNullOrWhiteSpace(value));
        }

        private ViewStates SubValueSeparatorViewState(string _)
        {
            return RetrieveSubtextViewState();
        }

        /// <summary>
        /// Taps on tiles whose badge is WhiteAndGreenShield are ignored; otherwise the primary
        /// command runs with a null parameter, and nothing happens if that command is null.
        /// </summary>
        private void OnHomeScreenTileClicked(object sender, System.EventArgs e)
        {
            if (_screenItem.BadgeIcon == HomeScreenIconType.WhiteAndGreenShield)
            {
                return;
            }
            _screenItem.PrimaryCommand?.Execute(null);
        }

        private void OnSubTextClicked(object sender, System.EventArgs e)
        {
            _screenItem.SubCommand.Execute(null);
        }

        /// <summary>
        /// With the placeholder attached item from BindItem, this does nothing when its
        /// PrimaryCommand is null.
        /// </summary>
        private void OnAttachedTileClicked(object sender, EventArgs e)
        {
            _screenItem.AttachedScreenItem?.PrimaryCommand?.Execute(null);
        }

        private void OnAttachedSubTextClicked(object sender, EventArgs e)
        {
            _screenItem.AttachedScreenItem?.SubCommand.Execute(null);
        }
    }
}
