/*
 * Shows a list of cards as an overlapping stack inside a ConstraintLayout, with one full card on
 * top and the others peeking out beneath it. Assigning Cards rebuilds the views: MakeCard inflates
 * each card, childViews keeps it paired with its data in stack order, and ConfigureChildViews
 * places every card through constraints, negative margins and Z order. Tapping the card just below
 * the top moves the old top card to the back and reapplies the layout while the Changing
 * transition animates. The TopCard setter then raises TopCardChanged. SaveState and RestoreState
 * keep the card list and the on-screen order as JSON in a Bundle so the same order can be rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Animation;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Accessibility;
using Android.Views.Animations;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.View;
using Bravavel.Mobile.MyBravavel.Droid;
using JetBrains.Annotations;
using Newtonsoft.Json;
using WeakEvent;
using View = Android.Views.View;

namespace App.Claims;

/// <summary>
/// Registers itself as listener of its own LayoutTransition so it can react when the top card's
/// move animation finishes.
/// </summary>
public class DigitalCardStack : ConstraintLayout, LayoutTransition.ITransitionListener
{
    /// <summary>
    /// Suffixes of the two Bundle keys. SaveState and RestoreState put the same fixed prefix before
    /// both, so the suffixes must stay distinct.
    /// </summary>
    private const string CardInOrderAnnouncementKey = "card.order";
    private const string CardInListAnnouncementKey = "all.cards";

    /// <summary>
    /// Resolved from the app's primary color on the first MakeCard call and reused as the stroke
    /// color of every later card.
    /// </summary>
    private Color? primaryColor;
    /// <summary>
    /// Set together with cardHalfHeight, and only once, by SetCollapsedHeightBoundary:
    /// collapsedHeight gets the measured width and cardHalfHeight the measured height of the first
    /// card. Until then both are null and their readers use 0.
    /// </summary>
    private int? collapsedHeight;
    private int? cardHalfHeight;
    private int cardWidthMargins;
    /// <summary>
    /// Computed on first use by GetMeasuredChildHeight and then kept for the lifetime of this view.
    /// </summary>
    private int? measuredCollapsedChildHeight;
    private DigitalCard3[] items;
    private DigitalCard3 selected;
    /// <summary>
    /// True only while RestoreState runs. It turns the Cards setter into a no-op so that restored
    /// data is not rebuilt a second time.
    /// </summary>
    private bool isSetup;

    /// <summary>
    /// Stack order: index 0 is the top card and index 1 is the tappable card below it. Every view
    /// in this list is a child of this layout until UnbindClickHandlers removes it.
    /// </summary>
    private readonly List<CardEntry> childViews = new();

    /// <summary>
    /// Subscribers are held by weak references, so a listener that is never removed does not keep
    /// the stack alive.
    /// </summary>
    private readonly WeakEventSource<DigitalCard3> topCardChangedEvent = new();

    /// <summary>
    /// Every constructor runs Setup, so the guidelines and the LayoutTransition exist before any
    /// cards are assigned.
    /// </summary>
    public DigitalCardStack(nint handle, JniHandleOwnership transfer) : base(handle, transfer)
    {
        Setup();
    }

    public DigitalCardStack([NotNull] Context context) : base(context)
    {
        Setup();
    }

    public DigitalCardStack([NotNull] Context context, IAttributeSet attrs) : base(context, attrs)
    {
        Setup();
    }

    public DigitalCardStack([NotNull] Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs,
        defStyleAttr)
    {
        Setup();
    }

    public event EventHandler<DigitalCard3> TopCardChanged
    {
        add => topCardChangedEvent.Subscribe(value);
        remove => topCardChangedEvent.Unsubscribe(value);
    }

    public DigitalCard3[] Cards
    {
        get => items;
        set
        {
            // Ignored during RestoreState, which fills items and the views itself.
            if (isSetup)
            {
                return;
            }

            // Equal contents count as no change, which avoids rebuilding and re-flipping the
            // stack.
            if (items == value ||
                items != null && value != null && items.SequenceEqual(value))
            {
                return;
            }

            // Any real change throws away all current card views and builds new ones.
            items = value;
            UpdateChildViews();
        }
    }

    public DigitalCard3 TopCard
    {
        get => selected;
        set
        {
            if (selected == value)
            {
                return;
            }

            selected = value;
            // Only a changed reference reaches this point, so TopCardChanged fires once per actual
            // switch.
            OnSelectedChanged();
        }
    }

    public void EndTransition(LayoutTransition transition, ViewGroup container, View view,
        LayoutTransitionType transitionType)
    {
        var selectedChild = childViews.FirstOrDefault()?.View;

        // Only the top card's transition matters. Changes to any other card, and an empty stack,
        // are ignored.
        if (view != selectedChild || selectedChild == null)
        {
            return;
        }

        // Drops the elevation ConfigureChildViews gave the top card once its move has finished,
        // then starts the flip animation.
        selectedChild.TranslationZ = 0;

        StartCardFlipping(selectedChild);
    }

    public void StartTransition(LayoutTransition transition, ViewGroup container, View view,
        LayoutTransitionType transitionType)
    {
    }

    public void SaveState(Bundle outState)
    {
        // The on-screen order, which changes with every tap, and the original Cards array are
        // stored under separate keys so RestoreState can restore both.
        var childCards = childViews.Select(child => child.Card);

        var serializedChildViews = JsonConvert.SerializeObject(childCards);

        outState.PutString("around.id" + CardInOrderAnnouncementKey, serializedChildViews);

        var serializedItems = JsonConvert.SerializeObject(Cards);

        outState.PutString("around.id" + CardInListAnnouncementKey, serializedItems);
    }

    public void RestoreState(Bundle bundle)
    {
        // While restoring, assignments to Cards must not rebuild the stack
        isSetup = true;

        try
        {
            if (bundle == null)
            {
                return;
            }

            var serializedItemsString = bundle.GetString("around.id" + CardInListAnnouncementKey);

            if (string.IsNullOrEmpty(serializedItemsString))
            {
                return;
            }

            // Assigned to the field, bypassing the setter, so no rebuild or flip is triggered
            // here.
            var restoredItems = JsonConvert.DeserializeObject<DigitalCard3[]>(serializedItemsString);

            items = restoredItems;

            var restoredChildViewModelString = bundle.GetString("around.id" + CardInOrderAnnouncementKey);

            if (string.IsNullOrEmpty(restoredChildViewModelString))
            {
                // if we do not have stored state on how to setup the child views, bail out
                return;
            }

            var serializedItemsArray = JsonConvert
                .DeserializeObject<IEnumerable<DigitalCard3>>(restoredChildViewModelString)?.ToArray();

            if (serializedItemsArray == null)
            {
                serializedItemsArray = Array.Empty<DigitalCard3>();
            }

            // Only the first restored card, which becomes the top, starts with its label visible.
            // Every later card is created shrunk.
            var shouldShrink = false;

            for (var i = 0; i < serializedItemsArray.Length; i++)
            {
                var card = serializedItemsArray.ElementAt(i);

                var child = MakeCard(card, shouldShrink);

                childViews.Add(new CardEntry(card, child));

                shouldShrink = true;
            }

            var childViews2 = childViews.Select(s => s.View).ToList();
            // Passing true lets the setup methods add the freshly inflated, parentless views to
            // the layout.
            ConfigureChildViews(childViews2, true);

            UpdateTopCard();

            // Re-enables animation of layout changes for later taps.
            var transition = LayoutTransition;
            transition?.EnableTransitionType(LayoutTransitionType.Changing);
        }
        finally
        {
            // Runs on the early returns and on JSON failures too, so the Cards setter always works
            // again afterwards.
            isSetup = false;
        }
    }

    protected override void Dispose(bool disposing)
    {
        // Removes and disposes the card views before the transition is detached and disposed.
        UnbindClickHandlers();

        LayoutTransition?.RemoveTransitionListener(this);
        LayoutTransition?.Dispose();

        base.Dispose(disposing);
    }

    private void OnSelectedChanged()
    {
        topCardChangedEvent.Raise(this, TopCard);
    }

    private void Setup()
    {
        // Runs first because AttachTopGuideline and AttachBottomGuideline look these guidelines up
        // by id.
        AddBoundsGuidelines();

        /* Replacement for android:animateLayoutChanges = true */
        var transition = new LayoutTransition();

        // Uses the platform's short animation time, or 0 when Resources is null.
        int animationDuration = Resources?.GetInteger(Android.Resource.Integer.ConfigShortAnimTime) ?? 0;

        transition.SetInterpolator(LayoutTransitionType.Changing, new DecelerateInterpolator());
        transition.SetDuration(animationDuration);
        transition.AddTransitionListener(this);
        transition.EnableTransitionType(LayoutTransitionType.Changing);
        // Only Changing animates, meaning cards moving when their layout params change. Adding and
        // removing views happens instantly.
        transition.DisableTransitionType(LayoutTransitionType.Appearing);
        transition.DisableTransitionType(LayoutTransitionType.Disappearing);
        transition.DisableTransitionType(LayoutTransitionType.ChangeAppearing);
        transition.DisableTransitionType(LayoutTransitionType.ChangeDisappearing);
        LayoutTransition = transition;

        cardWidthMargins = (Context ?? Application.Context).Resources?.GetDimensionPixelSize(Resource.Dimension.digital_card_stack_card_width_margins) ?? 0;
    }

    private void UpdateChildViews()
    {
        var transition = LayoutTransition;

        if (transition != null)
        {
            // Changing is switched off while the views are torn down and rebuilt so the rebuild
            // appears without animation. It is switched back on below.
            transition.DisableTransitionType(LayoutTransitionType.Changing);
        }

        UnbindClickHandlers();

        // With null or empty Cards the stack stays empty after the old views are removed.
        if (EnumerableExtensions.IsNullOrEmpty(Cards))
        {
            return;
        }

        // Create new views
        var selectedItem = items.FirstOrDefault(x => x.IsDefault) ?? items.First();
        // The top card is the first item flagged IsDefault, or the first item if none is flagged.
        // For [A, B(default), C] the order is B, A, C. Other IsDefault items are not added to the
        // stack.
        var selectedChild = MakeCard(selectedItem, false);

        childViews.Add(new CardEntry(selectedItem, selectedChild));

        var unselectedItems = items.Where(x => !x.IsDefault && !ReferenceEquals(x, selectedItem)).ToArray();
        var index = 0;

        while (index < unselectedItems.Length)
        {
            var item = unselectedItems.ElementAt(index);

            // At creation only the last unselected card keeps its label visible.
            // ConfigureChildViews then sets each label by whether the card is on top.
            var child = MakeCard(item, index < unselectedItems.Length - 1);

            childViews.Add(new CardEntry(item, child));

            index++;
        }

        ConfigureChildViews(childViews.Select(s => s.View).ToList(), true);

        // With a single card no stacked card attaches the bottom guideline, so the guideline is
        // bound to the layout itself.
        if (childViews.Count == 1)
        {
            AttachBottomGuideline(this);
        }

        var layoutTransition = LayoutTransition;

        layoutTransition?.EnableTransitionType(LayoutTransitionType.Changing);

        // Starts flipping now. EndTransition starts it again after later animated moves.
        StartCardFlipping(selectedChild);

        UpdateTopCard();
    }

    private void StartCardFlipping(View view)
    {
        var cardView = view.FindViewById<DigitalCard2>(Resource.Id.digital_card_enforced);

        cardView?.StartFlipping();

        // Announces the top card to accessibility services as focused.
        cardView?.SendAccessibilityEvent(EventTypes.ViewFocused);
    }

    private void StopCardFlipping(View view)
    {
        var cardView = view.FindViewById<DigitalCard2>(Resource.Id.digital_card_enforced);

        if (cardView == null)
        {
            return;
        }

        cardView.StopFlipping();
    }

    private void UnbindClickHandlers()
    {
        // Only card views are removed. The guidelines are not in childViews and stay in the
        // layout.
        foreach (var item in childViews)
        {
            var view = item.View;
            view.Click -= OnChildClicked;
            RemoveView(view);
            view.Dispose();
        }

        childViews.Clear();
    }

    private void AddBoundsGuidelines()
    {
        // Needed to restrict dimensions
        var halfHeightGuideline = new Guideline(Context) { Id = Resource.Id.guideline_half_height };
        var halfHeightParams = new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent)
        { Orientation = LayoutParams.Horizontal };

        var quarterHeightGuideline = new Guideline(Context) { Id = Resource.Id.guideline_quarter_height };
        var quarterHeightParams = new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent)
        { Orientation = LayoutParams.Horizontal };

        AddView(halfHeightGuideline, halfHeightParams);
        AddView(quarterHeightGuideline, quarterHeightParams);
    }

    private void ConfigureChildViews(IReadOnlyList<View> items, bool ignoreAnimationState)
    {
        var cardHeight = cardHalfHeight.GetValueOrDefault();
        // For example, cardHeight 470 and margins 16 give 159.99999 + 16, which is truncated to
        // 175 by the int cast below.
        var collapsedOffset = 0.34042552f * cardHeight + cardWidthMargins;

        for (var index = 0; index < items.Count; index++)
        {
            var child = items[index];

            // Detach listeners, only the card right below the top one will have a click listener
            child.Click -= OnChildClicked;

            // The old params are released. TopCardSetup and StackCardSetup always assign new ones.
            child.LayoutParameters?.Dispose();

            var isTopCard = index == 0;

            SetLabelVisibility(child, isTopCard);

            // Higher Z draws in front, so with 3 cards the values are 6, 5 and 4 and the top card
            // is in front.
            child.TranslationZ = items.Count * 2 - index;

            if (isTopCard)
            {
                TopCardSetup(child, ignoreAnimationState);
                AttachTopGuideline(child);
                continue;
            }

            // Every card except the top overlaps the card above it, using the rounded-down
            // collapsed offset.
            StackCardSetup(child, index, ignoreAnimationState, (int)collapsedOffset);

            // Hide all cards from the fifth one on
            child.Visibility = index >= 4 ? ViewStates.Invisible : ViewStates.Visible;

            // The last card anchors the bottom guideline, which bounds the stack's height.
            if (index == items.Count - 1)
            {
                AttachBottomGuideline(child);
            }
        }
    }

    /// <summary>
    /// Returns the height of a measured child view.
    /// If the height has already been retrieved, it returns the stored value.
    /// </summary>
    /// <param name="child">The child view to measure.</param>
    private int GetMeasuredChildHeight([NotNull] View child)
    {
        if (measuredCollapsedChildHeight.HasValue)
        {
            return measuredCollapsedChildHeight.Value;
        }

        // The result is the child height minus the holder's top offset, minus 0.34042552 times
        // cardHalfHeight, minus the vertical padding.
        var childMeasuredHeight = cardHalfHeight.GetValueOrDefault();

        var constrainedCard = child.FindViewById(Resource.Id.digital_card_enforced);
        var childOutline = GetSizeOfCard(child);

        var rect = new Rect();
        constrainedCard?.GetDrawingRect(rect);

        if (rect.Bottom == 0) // not laid out yet
        {
           child.Layout(child.Left, child.Top, child.Right, child.Bottom);
        }

        // Read again after the forced layout, then converted into the child's coordinates so
        // rect.Top is the holder's offset from the child's top edge.
        constrainedCard?.GetDrawingRect(rect);

        var viewGroup = child as ViewGroup;
        viewGroup?.OffsetDescendantRectToMyCoords(constrainedCard, rect);

        var constrainedTop = rect.Top;
        var constrainedCardMeasuredHeight = (int)(childMeasuredHeight * 0.34042552f);
        var offset = constrainedTop + constrainedCardMeasuredHeight;

        var measuredCardHeight = (int)childOutline.Height();

        var prs = child.PaddingTop + child.PaddingBottom;

        // Example: child height 600, holder top 40, cardHalfHeight 470 (giving 159) and padding
        // 16+16 give 600 − 199 − 32 = 369.
        var height = measuredCardHeight - offset - prs;

        measuredCollapsedChildHeight = height;
        return measuredCollapsedChildHeight.Value;
    }

    private void StackCardSetup(View child, int index, bool ignoreAnimationState, int collapsedOffset)
    {
        var layoutParams = new LayoutParams(
            ViewGroup.LayoutParams.MatchParent,
            ViewGroup.LayoutParams.WrapContent)
        {
            StartToStart = Id,
            EndToEnd = Id
        };

        // Index 1 is anchored to the stack's bottom and pulled down by a negative margin of the
        // collapsed child height, so only its upper strip shows below the top card.
        if (index == 1)
        {
            // The card right below the top one stays accessible and can be tapped
            child.ImportantForAccessibility = ImportantForAccessibility.Yes;
            child.Click += OnChildClicked;
            layoutParams.BottomToBottom = Id;
            var offset = GetMeasuredChildHeight(child);
            layoutParams.BottomMargin = -offset;
        }
        else
        {
            child.ImportantForAccessibility = ImportantForAccessibility.No;
            // Further cards sit on top of the previous card of the stack
            var aboveViewId = childViews[index - 1].View.Id;
            // This reads childViews rather than the items argument, so the list passed in must be
            // in childViews order, as each caller here provides.
            layoutParams.TopToTop = aboveViewId;
            layoutParams.TopMargin = -collapsedOffset;
        }

        // New views are added with their params. Views already attached only get new params, which
        // the Changing transition animates.
        if (ignoreAnimationState && child.Parent == null)
        {
            // Inserted at child index 0, ahead of the cards already added.
            AddView(child, 0, layoutParams);
            return;
        }

        child.LayoutParameters = layoutParams;
    }

    private void TopCardSetup(View child, bool ignoreAnimationState)
    {
        var layoutParams = new LayoutParams(
            ViewGroup.LayoutParams.MatchParent,
            ViewGroup.LayoutParams.WrapContent)
        {
            StartToStart = Id,
            EndToEnd = Id,
            TopToTop = Id
        };

        // Resets any scale a card carried from an earlier position in the stack.
        child.ScaleX = 1f;
        child.ScaleY = 1f;

        if (ignoreAnimationState && child.Parent == null)
        {
            AddView(child, layoutParams);
            return;
        }

        child.LayoutParameters = layoutParams;
    }

    private void AttachTopGuideline(View child)
    {
        var guideline = FindViewById<View>(Resource.Id.guideline_half_height);

        if (guideline == null || child == null)
        {
            return;
        }

        // A copy of the existing params is changed and reassigned so the layout picks up the new
        // constraint.
        var layoutParams = new LayoutParams(guideline.LayoutParameters);
        layoutParams.TopToBottom = child.Id;
        guideline.LayoutParameters = layoutParams;
    }

    private void AttachBottomGuideline(View child)
    {
        var guideline = FindViewById<View>(Resource.Id.guideline_quarter_height);

        if (guideline == null || child == null)
        {
            return;
        }

        var layoutParams = new LayoutParams(guideline.LayoutParameters);
        // Binds the guideline's bottom to the top of the given view.
        layoutParams.BottomToTop = child.Id;
        guideline.LayoutParameters = layoutParams;
    }

    private void SetLabelVisibility(View child, bool isTopCard)
    {
        var label = child.FindViewById(Resource.Id.digital_card_clicked_or_not_selected);

        if (label != null)
        {
            // Invisible rather than Gone, so the card's layout size does not change.
            label.Visibility = isTopCard ? ViewStates.Visible : ViewStates.Invisible;
        }
    }

    private View MakeCard(DigitalCard3 itemViewModel, bool shouldShrink)
    {
        var context = Context ?? Application.Context;

        // Not attached to the root, so ConfigureChildViews can add the card later with its own
        // constraint params.
        var view = LayoutInflater.From(context)?
            .Inflate(Resource.Layout.component_digital_card_stacked, this, false);

        if (view == null)
        {
            return null;
        }

        // A unique id is required because other cards and the guidelines constrain themselves to
        // this card's id.
        view.Id = ViewCompat.GenerateViewId();

        // Attach elements within holder class
        var constrainedHolder = view.FindViewById<DigitalCard2>(Resource.Id.digital_card_enforced);
        var placeholder = view.FindViewById<FittingTextView2>(Resource.Id.digital_card_clicked_or_not_selected);

        if (constrainedHolder != null)
        {
            constrainedHolder.Data = itemViewModel;
            primaryColor = primaryColor ?? new Color(ContextCompat.GetColor(context, Resource.Color.primary));
            constrainedHolder.StrokeColor = primaryColor.Value;

            // The first card measured sets the sizes used for pivots, offsets and heights of all
            // later cards.
            if (!collapsedHeight.HasValue || !cardHalfHeight.HasValue)
            {
                SetCollapsedHeightBoundary(constrainedHolder);
            }
        }

        if (placeholder != null)
        {
            var number = itemViewModel.CardNumber;
            // The label reads the card label resource, a comma, then the formatted card number.
            var fittingText = context.GetString(Resource.String.card_label) + ", " +
                              StringExtensions.FormatLongNumber(number);

            placeholder.FittingText = fittingText;
            placeholder.Visibility = shouldShrink ? ViewStates.Invisible : ViewStates.Visible;
        }

        // Scaling pivots on the top edge, horizontally at half of collapsedHeight.
        view.PivotX = collapsedHeight.GetValueOrDefault() / 2f;
        view.PivotY = 0;

        return view;
    }

    private void OnChildClicked(object clickedView, System.EventArgs _)
    {
        OnChildClicked(clickedView as View);
    }

    private void OnChildClicked(View view)
    {
        // The tapped card becomes the top card, and tops do not take clicks. ConfigureChildViews
        // attaches the handler to the new index 1.
        view.Click -= OnChildClicked;

        var topChild = childViews.FirstOrDefault();
        StopCardFlipping(topChild?.View);

        // The top card moves to the back of the stack
        SetCardSelected(topChild, false);
        // The old top card moves to the back: for A, B, C a tap on B gives B, C, A.
        childViews.Remove(topChild);
        childViews.Add(topChild);

        var cardViews = childViews.Select(s => s.View).ToList();
        // Passing false updates the params of attached views in place, so the cards animate into
        // their new positions.
        ConfigureChildViews(cardViews, false);

        UpdateTopCard();
    }

    private void UpdateTopCard()
    {
        var topCard = childViews?.FirstOrDefault();

        if (topCard == null)
        {
            return;
        }

        // Goes through the setter, which raises TopCardChanged.
        TopCard = topCard.Card;
        SetCardSelected(topCard, true);
    }

    private void SetCardSelected(CardEntry cardEntry, bool isSelected)
    {
        var constrainedHolder = cardEntry.View.FindViewById<DigitalCard2>(Resource.Id.digital_card_enforced);

        if (constrainedHolder != null)
        {
            constrainedHolder.Selected = isSelected;
        }
    }

    private void SetCollapsedHeightBoundary(View child)
    {
        var context = Context ?? Application.Context;
        // Example: a screen width of 1080 with 48 px margins measures the card at most 984 px
        // wide.
        var screenWidth = DisplayExtensions.GetContextScreenSize(context).X;

        var horizontalMargin = context.Resources?.GetDimensionPixelSize(Resource.Dimension.digital_card_stack_card_width_margins) ?? 0;

        screenWidth -= horizontalMargin * 2;

        child.Measure(
            MeasureSpec.MakeMeasureSpec(screenWidth, MeasureSpecMode.AtMost),
            MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
        // collapsedHeight takes the measured width and cardHalfHeight the measured height.
        collapsedHeight = child.MeasuredWidth;
        cardHalfHeight = child.MeasuredHeight;
    }

    private RectF GetSizeOfCard(View child)
    {
        // Reuses an earlier measurement when the child has one. Otherwise the child is measured at
        // most the full screen width, without subtracting margins.
        if (child.MeasuredHeight != 0 && child.MeasuredWidth != 0)
        {
            return new RectF(0, 0, child.MeasuredWidth, child.MeasuredHeight);
        }

        var context = Context ?? Application.Context;

        int screenWidth = DisplayExtensions.GetContextScreenSize(context).X;

        child.Measure(
            MeasureSpec.MakeMeasureSpec(screenWidth, MeasureSpecMode.AtMost),
            MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
        return new RectF(0, 0, child.MeasuredWidth, child.MeasuredHeight);
    }

    /// <summary>
    /// Pairs a card's data with its inflated view, so reordering the list moves both together.
    /// </summary>
    private class CardEntry
    {
        private readonly DigitalCard3 card;
        private readonly View view;

        public CardEntry(DigitalCard3 card, View view)
        {
            this.card = card;
            this.view = view;
        }

        public DigitalCard3 Card => card;

        public View View => view;
    }
}
