/*
 * Shows a list of digital cards as a stack of overlapping views inside a constraint layout: the
 * top card is shown in full and the cards below sit under it. Setting Cards rebuilds the stack
 * through UpdateCards. That method inflates one view per card, pairs each view with its card in a
 * CardSlot, and has LayoutCard constrain the views in list order, top card first. Clicking the
 * second card moves the top slot to the end and lays the views out again, with the
 * LayoutTransition animating the moves. The new top card then becomes SelectedCard, which raises
 * SelectedCardChanged. SaveState and RestoreState write and read the card list and the slot order
 * as JSON in a Bundle, and the Cards setter does nothing while a restore runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AndroidX.ConstraintLayout.Widget;
using Android.Animation;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Accessibility;
using Android.Views.Animations;
using AndroidX.Core.Content;
using AndroidX.Core.View;
using Bravavel.Mobile.GarvaRel.Droid;
using WeakEvent;
using Newtonsoft.Json;
using JetBrains.Annotations;
using Application = Android.App.Application;
using Color = Android.Graphics.Color;

namespace App.Claims
{
    /// <summary>
    /// Registers the class under this Java name so Android layouts and the runtime can refer to it.
    /// </summary>
    [Register("bravavel/mobile/garvarel/droid/controls/digitalcard/DigitalCardStack")]
    public class DigitalCardStack : ConstraintLayout, LayoutTransition.ITransitionListener
    {
        #region Fields

        private const string KeyTransitionOrder = "card.order";
        private const string KeyCardsSource = "all.cards";
        /// <summary>
        /// Applied to every inflated card; it is resolved from resources on the first inflation and
        /// reused after that.
        /// </summary>
        private Color? strokeColor;
        /// <summary>
        /// Filled by PreMeasureCard on the first inflation that finds a digital card view; until
        /// then the layout code treats a null size as 0.
        /// </summary>
        private int? cardWidth;
        private int? cardHeight;
        private int screenMargin;
        /// <summary>
        /// Computed and cached by CalculateBottomOffset on first use; no other code resets it.
        /// </summary>
        private int? bottomOffset;
        /// <summary>
        /// True only while RestoreState runs, so that the Cards setter cannot rebuild the stack in
        /// the middle of a restore.
        /// </summary>
        private bool restoring;

        /// <summary>
        /// Slots in stack order, where index 0 is the top card and the last index is the bottom
        /// card. UpdateOrder rotates this list, and ApplyCardLayout reads it to find the previous
        /// card's view id.
        /// </summary>
        private readonly List<CardSlot> cardSlots = new List<CardSlot>();

        private readonly WeakEventSource<DigitalCard2> weakEventSource = new WeakEventSource<DigitalCard2>();
        private DigitalCard2[] currentCards;
        private DigitalCard2 selected;

        #endregion

        #region Constructors

        /// <summary>
        /// Every constructor runs Initialize, so each instance starts with the two guidelines and
        /// the layout transition whichever constructor created it.
        /// </summary>
        public DigitalCardStack(IntPtr arguments, JniHandleOwnership transfer) : base(arguments, transfer)

        {
            Initialize();
        }

        public DigitalCardStack([NotNull] Context context) : base(context)
        {
            Initialize();
        }

        public DigitalCardStack([NotNull] Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public DigitalCardStack([NotNull] Context context, IAttributeSet attrs, int defStyleAttr) : base(context,
            attrs, defStyleAttr)
        {
            Initialize();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Handlers are held by a weak event source and are raised with the new top card each time
        /// SelectedCard changes.
        /// </summary>
        public event EventHandler<DigitalCard2> SelectedCardChanged
        {
            add => weakEventSource.Subscribe(value);
            remove => weakEventSource.Unsubscribe(value);
        }

        /// <summary>
        /// An array that differs by reference and by element equality tears down every card view
        /// and rebuilds the stack; an equal sequence is ignored, so the user's current order is
        /// kept. Assigning null or an empty array leaves the stack empty.
        /// </summary>
        public DigitalCard2[] Cards
        {
            get => currentCards;
            set
            {
                if (restoring)
                {
                    // State is being restored
                    return;
                }

                if (currentCards == value)
                {
                    // No change
                    return;
                }

                if (currentCards != null && value != null && currentCards.SequenceEqual(value))
                {
                    // Still no effective change
                    return;
                }

                currentCards = value;
                UpdateCards();
            }
        }

        /// <summary>
        /// The setter raises SelectedCardChanged only on a real change; UpdateSelectedCard assigns
        /// it whenever the top card changes.
        /// </summary>
        public DigitalCard2 SelectedCard
        {
            get => selected;
            set
            {
                if (selected == value)
                {
                    // No change
                    return;
                }

                selected = value;
                RaiseSelectedCardChanged();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Called by the LayoutTransition when each animation ends. When the top card's view
        /// finishes, its TranslationZ drops from the value LayoutCard gave it to 0, and its card
        /// view starts flipping and receives accessibility focus. Other views keep their elevation.
        /// </summary>
        public void EndTransition(LayoutTransition transition, ViewGroup container, View view,
            LayoutTransitionType transitionType)
        {
            CardSlot topSlot = cardSlots.FirstOrDefault();
            View topView = topSlot?.SlotView;
            if (view == topView && topView != null)
            {
                topView.TranslationZ = 0;
                ReloadAccessibility(topView);
            }
        }

        public void StartTransition(LayoutTransition transition, ViewGroup container, View view, LayoutTransitionType transitionType)
        {
        }

        /// <summary>
        /// Stores the slot order (top card first) and the Cards array as JSON strings under keys
        /// taken from ResourceStrings.
        /// </summary>
        public void SaveState(Bundle bundle)
        {
            string orderJson = JsonConvert.SerializeObject(cardSlots.Select(x => x.Card));
            string cardsJson = JsonConvert.SerializeObject(Cards);
            bundle.PutString(ResourceStrings.GetString(3039), orderJson);
            bundle.PutString(ResourceStrings.GetString(3050), cardsJson);
        }

        /// <summary>
        /// Rebuilds the slots from the stored JSON: first the card array, then the stored order,
        /// where only the first card has its number shown. On every early return the finally block
        /// still clears restoring.
        /// </summary>
        public void RestoreState(Bundle bundle)
        {
            restoring = true;
            try
            {
                if (bundle == null)
                {
                    return;
                }

                string cardsJson = bundle.GetString(ResourceStrings.GetString(3056));
                if (string.IsNullOrEmpty(cardsJson))
                {
                    return;
                }

                // Assigns the field rather than Cards, so UpdateCards does not run and does not
                // replace the stored order.
                DigitalCard2[] cards = JsonConvert.DeserializeObject<DigitalCard2[]>(cardsJson);
                currentCards = cards;
                string orderJson = bundle.GetString(ResourceStrings.GetString(3070));
                if (string.IsNullOrEmpty(orderJson))
                {
                    return;
                }

                DigitalCard2[] orderedCards =
                    JsonConvert.DeserializeObject<IEnumerable<DigitalCard2>>(orderJson)?.ToArray() ?? Array.Empty<DigitalCard2>();
                for (int i = 0; i < orderedCards.Length; i++)
                {
                    bool hideNumber = i != 0;
                    DigitalCard2 card = orderedCards.ElementAt(i);
                    View view = InflateViewHolder(card, hideNumber);
                    cardSlots.Add(new CardSlot(card, view));
                }

                // The views are new and have no parent, so passing true adds them to this layout.
                LayoutCard(cardSlots.Select(x => x.SlotView).ToList(), true);
                UpdateSelectedCard();
                // Changing stays enabled, so later reorders are animated.
                LayoutTransition?.EnableTransitionType(LayoutTransitionType.Changing);
            }
            finally
            {
                restoring = false;
            }
        }

        /// <summary>
        /// Disposes the slot views and clears the slots first, then detaches this listener before
        /// the transition is disposed, so no transition callback reaches this object afterwards.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            DisposeViewHolders();
            LayoutTransition?.RemoveTransitionListener(this);
            LayoutTransition?.Dispose();
            base.Dispose(disposing);
        }

        private void RaiseSelectedCardChanged()
        {
            weakEventSource.Raise(this, SelectedCard);
        }

        /// <summary>
        /// Transitions use the system short animation time, or 0 when Resources is null. Only
        /// Changing transitions animate, so views added or removed appear at once, while the moves
        /// made by UpdateOrder slide. The guidelines are added before any card view.
        /// </summary>
        private void Initialize()
        {
            PrepareGuidelines();
            LayoutTransition layoutTransition = new LayoutTransition();
            Resources resources = Resources;
            int transitionDuration = resources?.GetInteger(Android.Resource.Integer.ConfigShortAnimTime) ?? 0;
            layoutTransition.SetInterpolator(LayoutTransitionType.Changing,
                new DecelerateInterpolator());
            layoutTransition.SetDuration(transitionDuration);
            layoutTransition.AddTransitionListener(this);
            layoutTransition.EnableTransitionType(LayoutTransitionType.Changing);
            layoutTransition.DisableTransitionType(LayoutTransitionType.Appearing);
            layoutTransition.DisableTransitionType(LayoutTransitionType.Disappearing);
            layoutTransition.DisableTransitionType(LayoutTransitionType.ChangeAppearing);
            layoutTransition.DisableTransitionType(LayoutTransitionType.ChangeDisappearing);
            LayoutTransition = layoutTransition;
            // Added to the overlap offset computed in LayoutCard.
            screenMargin = (Context ?? Application.Context).Resources?.GetDimensionPixelSize(Resource.Dimension.screen_margin) ?? 0;
        }

        /// <summary>
        /// Adds two horizontal guidelines with fixed ids. SetReactWithTopLayout and
        /// SetReactWithBottomLayout later find them by id and constrain them to the top card and to
        /// the last card.
        /// </summary>
        private void PrepareGuidelines()
        {
            Guideline topGuideline = new Guideline(Context) { Id = Resource.Id.react_with_top };
            ConstraintLayout.LayoutParams topParams = new ConstraintLayout.LayoutParams(ConstraintLayout.LayoutParams.WrapContent,
                ConstraintLayout.LayoutParams.WrapContent)
            {
                Orientation = ConstraintLayout.LayoutParams.Horizontal
            };
            Guideline bottomGuideline = new Guideline(Context) { Id = Resource.Id.react_with_bottom };
            ConstraintLayout.LayoutParams bottomParams = new ConstraintLayout.LayoutParams(ConstraintLayout.LayoutParams.WrapContent,
                ConstraintLayout.LayoutParams.WrapContent)
            {
                Orientation = ConstraintLayout.LayoutParams.Horizontal
            };
            AddView(topGuideline, topParams);
            AddView(bottomGuideline, bottomParams);
        }

        private void UpdateCards()
        {
            // Disabled so that removing the old views and adding the new ones is not animated as
            // layout changes; it is enabled again near the end of this method.
            LayoutTransition?.DisableTransitionType(LayoutTransitionType.Changing);

            foreach (CardSlot slot in cardSlots)
            {
                RemoveView(slot.SlotView);
            }

            // DisposeViewHolders unsubscribes the clicks, disposes the removed views and empties
            // cardSlots before the list is filled again.
            DisposeViewHolders();
            if (ArrayUtil.IsNullOrEmpty(Cards))
            {
                return;
            }

            // With no default card the first card is used as the top card.
            DigitalCard2 defaultCard =
                Cards.FirstOrDefault(x => x.IsDefault) ?? Cards.First();
            View defaultView = InflateViewHolder(defaultCard, false);
            cardSlots.Add(new CardSlot(defaultCard, defaultView));
            // Example: cards A, B (default), C give the slots B, A, C.
            DigitalCard2[] restCards = Cards.Where(x => !x.IsDefault && x != defaultCard).ToArray();
            for (int i = 0; i < restCards.Length; i++)
            {
                DigitalCard2 card = restCards.ElementAt(i);
                // This flag is replaced in LayoutCard, which sets number visibility by position
                // and shows the number only on the top card.
                View view = InflateViewHolder(card, i < restCards.Length - 1);
                cardSlots.Add(new CardSlot(card, view));
            }

            LayoutCard(cardSlots.Select(x => x.SlotView).ToList(), true);

            // With one card, LayoutCard never places the bottom guideline (that happens only for
            // index 1 and above), so it is attached to this layout instead.
            if (cardSlots.Count == 1)
            {
                SetReactWithBottomLayout(this);
            }

            LayoutTransition?.EnableTransitionType(LayoutTransitionType.Changing);

            // Gives the new top card flipping and accessibility focus once the rebuild is done,
            // then publishes it as SelectedCard.
            ReloadAccessibility(defaultView);
            UpdateSelectedCard();
        }

        /// <summary>
        /// Starts flipping through the card view's own accessibility check, then sends ViewFocused
        /// so accessibility services move to the card. Nothing happens if the view has no digital
        /// card view.
        /// </summary>
        private void ReloadAccessibility(View view)
        {
            DigitalCardView digitalCardView = view?.FindViewById<DigitalCardView>(Resource.Id.digital_card);
            digitalCardView?.StartFlippingIfAccessible();
            if (digitalCardView == null)
            {
                return;
            }
            digitalCardView.SendAccessibilityEvent(EventTypes.ViewFocused);
        }

        private void StopFlipping(View itemView)
        {
            DigitalCardView digitalCardView = itemView.FindViewById<DigitalCardView>(Resource.Id.digital_card);
            if (digitalCardView == null)
            {
                return;
            }
            digitalCardView.StopFlipping();
        }

        /// <summary>
        /// Detaches the click handler before disposing each view, then empties the list; every
        /// rebuild and Dispose goes through here.
        /// </summary>
        private void DisposeViewHolders()
        {
            foreach (CardSlot slot in cardSlots)
            {
                View view = slot.SlotView;
                view.Click -= OnViewClick;
                view.Dispose();
            }

            cardSlots.Clear();
        }

        /// <summary>
        /// Lays out the card views as a stack, the first view being the top card.
        /// </summary>
        /// <param name="views">The list of views ordered from the top card to the bottom one</param>
        /// <param name="resetLayouting">Whether views without a parent are added to the stack</param>
        private void LayoutCard(IReadOnlyList<View> views, bool resetLayouting)
        {
            // Card height is 0 until PreMeasureCard runs, so the offset is then only screenMargin.
            int height = cardHeight ?? 0;
            // Example: a cardHeight of 470 and a screenMargin of 32 give 160.0 + 32 = 192.0, which
            // is truncated to 192 when passed to ApplyCardLayout as the negative top margin
            // relative to the previous card.
            float offset = 0.34042552f * height + screenMargin;
            for (int i = 0; i < views.Count; i++)
            {
                View view = views[i];
                // The handler is removed from every view before the layout is reapplied, so after
                // any number of relayouts only the view at index 1 holds exactly one subscription.
                view.Click -= OnViewClick;
                // The old parameters are disposed because each Apply method builds a new
                // LayoutParams object.
                view.LayoutParameters?.Dispose();
                bool isFirstCard = i == 0;
                SetCardNumberVisibility(view, isFirstCard);
                // Higher cards get higher elevation, so they draw above the cards below. Example:
                // three views get 6, 5 and 4.
                view.TranslationZ = (views.Count * 2) - i;
                if (isFirstCard)
                {
                    ApplyTopCardLayout(view, resetLayouting);
                    SetReactWithTopLayout(view);
                    continue;
                }

                ApplyCardLayout(view, i, resetLayouting, (int) offset);
                // Indexes 1 to 3 are visible; index 4 and up are invisible but still take up
                // layout space. The top card skips this line and keeps its current visibility.
                view.Visibility = i >= 4 ? ViewStates.Invisible : ViewStates.Visible;
                if (i == (views.Count - 1))
                {
                    SetReactWithBottomLayout(view);
                }
            }
        }

        /// <summary>
        /// Returns the cached value after the first call. Otherwise it computes how far the view
        /// extends below the overlapping part of its card: view height minus (card top + overlap)
        /// minus vertical padding. Example: 600 − (20 + 160) − 16 = 404.
        /// </summary>
        private int CalculateBottomOffset(View view)
        {
            if (bottomOffset != null)
            {
                return bottomOffset.Value;
            }

            int height = cardHeight ?? 0;
            View digitalCard = view.FindViewById(Resource.Id.digital_card);
            RectF viewSize = GetViewSize(view);
            Rect digitalCardSize = new Rect();
            digitalCard?.GetDrawingRect(digitalCardSize);
            // A drawing rect with a bottom of 0 means the card has not been laid out yet, so
            // Layout is called with the view's own bounds before the rect is read again.
            if (digitalCardSize.Bottom == 0)
            {
                view.Layout(view.Left, view.Top, view.Right, view.Bottom);
            }

            digitalCard?.GetDrawingRect(digitalCardSize);
            (view as ViewGroup)?.OffsetDescendantRectToMyCoords(digitalCard, digitalCardSize);
            int digitalCardTop = digitalCardSize.Top;
            int overlapHeight = (int) (height * 0.34042552f);
            int sumTop = digitalCardTop + overlapHeight;
            int viewHeight = (int)viewSize.Height();
            int paddingVertical = view.PaddingTop + view.PaddingBottom;
            bottomOffset = viewHeight - sumTop - paddingVertical;
            return bottomOffset.Value;

        }

        /// <summary>
        /// The card at index 1 is anchored to this layout's bottom edge with a negative margin, is
        /// clickable and is reachable by accessibility. Deeper cards are pinned by their top to the
        /// previous card's top and are hidden from accessibility.
        /// </summary>
        private void ApplyCardLayout(View view, int index, bool resetLayouting, int offset)
        {
            ConstraintLayout.LayoutParams layoutParams = new ConstraintLayout.LayoutParams(ConstraintLayout.LayoutParams.MatchParent,
                ConstraintLayout.LayoutParams.WrapContent)
            {
                StartToStart = Id,
                EndToEnd = Id
            };
            if (index == 1)
            {
                view.ImportantForAccessibility = ImportantForAccessibility.Yes;
                // The card right below the top one brings the stack round when clicked
                view.Click += OnViewClick;
                layoutParams.BottomToBottom = Id;
                int cardOffset = CalculateBottomOffset(view);
                layoutParams.BottomMargin = -cardOffset;
            }
            else
            {
                view.ImportantForAccessibility = ImportantForAccessibility.No;
                // Relies on cardSlots having the same order as the views being laid out, which
                // holds because every caller builds that list from cardSlots.
                int topPreviousCardId = cardSlots[index - 1].SlotView.Id;
                layoutParams.TopToTop = topPreviousCardId;
                layoutParams.TopMargin = -offset;
            }

            if (resetLayouting && view.Parent == null)
            {
                // Inserted at child index 0, ahead of the existing children; the TranslationZ set
                // in LayoutCard decides which card draws on top.
                AddView(view, 0, layoutParams);
                return;
            }

            // A view that already has a parent only gets its new constraints, which lets the
            // Changing transition animate the move.
            view.LayoutParameters = layoutParams;
        }

        /// <summary>
        /// Copies the guideline's current params so its horizontal orientation is kept, and then
        /// attaches the guideline below the given view.
        /// </summary>
        private void SetReactWithTopLayout(View view)
        {
            View react = FindViewById<View>(Resource.Id.react_with_top);
            if (react == null || view == null)
            {
                return;
            }

            ConstraintLayout.LayoutParams param = new ConstraintLayout.LayoutParams(react.LayoutParameters);
            param.TopToBottom = view.Id;
            react.LayoutParameters = param;
        }

        /// <summary>
        /// Copies the guideline's current params and attaches the guideline above the given view,
        /// which is the last card or, with a single card, this layout.
        /// </summary>
        private void SetReactWithBottomLayout(View view)
        {
            View react = FindViewById<View>(Resource.Id.react_with_bottom);
            if (react == null || view == null)
            {
                return;
            }

            ConstraintLayout.LayoutParams param = new ConstraintLayout.LayoutParams(react.LayoutParameters);
            param.BottomToTop = view.Id;
            react.LayoutParameters = param;
        }

        private void ApplyTopCardLayout(View view, bool resetLayouting)
        {
            ConstraintLayout.LayoutParams layoutParams = new ConstraintLayout.LayoutParams(ConstraintLayout.LayoutParams.MatchParent,
                ConstraintLayout.LayoutParams.WrapContent)
            {
                StartToStart = Id,
                EndToEnd = Id,
                TopToTop = Id
            };
            // The top card is always reset to full scale.
            view.ScaleX = 1f;
            view.ScaleY = 1f;
            if (resetLayouting && view.Parent == null)
            {
                AddView(view, layoutParams);
                return;
            }

            // If it was already shown (has parent), we just need to update the layoutParams
            view.LayoutParameters = layoutParams;
        }

        /// <summary>
        /// Uses Invisible rather than Gone, so the number keeps its space and the card height does
        /// not change.
        /// </summary>
        private void SetCardNumberVisibility(View view, bool visible)
        {
            View numberView = view.FindViewById(Resource.Id.digital_card_empty);
            if (numberView != null)
            {
                numberView.Visibility = visible ? ViewStates.Visible : ViewStates.Invisible;
            }
        }
        /// <summary>
        /// Inflates the view holding a card, sets its details and stroke color and
        /// the accessible card number text.
        /// </summary>
        /// <param name="card">The card being shown</param>
        /// <param name="hideNumber">Whether the card number text is hidden</param>
        /// <returns>The view (card) that will be shown.</returns>
        private View InflateViewHolder(DigitalCard2 card, bool hideNumber)
        {
            // Inflated without attaching to this layout; the Apply methods add the view or set its
            // parameters.
            Context context = Context ?? Application.Context;
            LayoutInflater inflater = LayoutInflater.From(context);
            var view = inflater?.Inflate(Resource.Layout.layout_card_holder, this, false);
            if (view == null)
            {
                // Returns null when no inflater or view is available.
                return null;
            }

            // Each view needs its own id, because deeper cards and the guidelines are constrained
            // to views by id.
            view.Id = ViewCompat.GenerateViewId();
            DigitalCardView digitalCard = view.FindViewById<DigitalCardView>(Resource.Id.digital_card);
            FittingTextView2 cardNumberView = view.FindViewById<FittingTextView2>(Resource.Id.digital_card_empty);
            if (digitalCard != null)
            {
                digitalCard.Details = card;
                if (strokeColor == null)
                {
                    strokeColor = new Color(ContextCompat.GetColor(context, Resource.Color.blue_60));
                }
                digitalCard.StrokeColor = strokeColor.Value;
                // The card size is measured once, from the first inflated card, and shared by all
                // later cards.
                if (cardWidth == null || cardHeight == null)
                {
                    PreMeasureCard(digitalCard);
                }
            }
            if (cardNumberView != null)
            {
                string cardNumber = card.CardNumber;
                // The accessible text is the localized title, a string from ResourceStrings, and
                // the number formatted by FormatAsSpacedNumber.
                string description = context.GetString(Resource.String.accessibility_card_number_title) + ResourceStrings.GetString(5143) + StringExtensions2.FormatAsSpacedNumber(cardNumber);
                cardNumberView.Text = description;
                cardNumberView.Visibility = hideNumber ? ViewStates.Invisible : ViewStates.Visible;
            }
            // Cards pivot on their horizontal center and top edge; the X pivot is 0 if the card
            // has not been measured.
            view.PivotX = (cardWidth ?? 0) / 2f;
            view.PivotY = 0;
            return view;
        }

        private void OnViewClick(object sender, EventArgs eventArgs)
        {
            UpdateOrder(sender as View);
        }

        /// <summary>
        /// Rotates the stack. Example: slots A, B, C with B clicked become B, C, A. The layout
        /// reuses the existing views with resetLayouting false, so the Changing transition animates
        /// the moves, and B becomes the selected card.
        /// </summary>
        private void UpdateOrder(View view)
        {
            // Removed here as well as in LayoutCard, so the clicked view cannot fire again before
            // the relayout.
            view.Click -= OnViewClick;
            // Gets the component that was first, the top one.
            CardSlot topSlot = cardSlots.FirstOrDefault();
            StopFlipping(topSlot != null ? topSlot.SlotView : null);
            SetCardSelected(topSlot, false);
            // Moves the top to the bottom
            cardSlots.Remove(topSlot);
            cardSlots.Add(topSlot);
            LayoutCard(cardSlots.Select(x => x.SlotView).ToList(), false);

            UpdateSelectedCard();
        }

        private void UpdateSelectedCard()
        {
            // Does nothing when the stack is empty. Otherwise it publishes the top card and marks
            // its view as selected; UpdateOrder has already cleared the old top card's selection.
            CardSlot topSlot = cardSlots?.FirstOrDefault();
            if (topSlot == null)
            {
                return;
            }

            DigitalCard2 topCard = topSlot.Card;
            SelectedCard = topCard;
            SetCardSelected(topSlot, true);
        }

        private void SetCardSelected(CardSlot slot, bool isSelected)
        {
            DigitalCardView digitalCard = slot.SlotView.FindViewById<DigitalCardView>(Resource.Id.digital_card);
            if (digitalCard != null)
            {
                digitalCard.Selected = isSelected;
            }
        }

        /// <summary>
        /// Measures at most the screen width minus a margin on each side, with unbounded height,
        /// and caches the result in cardWidth and cardHeight.
        /// </summary>
        private void PreMeasureCard(View digitalCardView)
        {
            Context context = Context ?? Application.Context;
            int screenWidth = ActivityExtensions.GetScreenSize(context).X;
            int offset = context.Resources?.GetDimensionPixelSize(Resource.Dimension.screen_margin) ?? 0;
            screenWidth -= offset * 2;
            digitalCardView.Measure(
                MeasureSpec.MakeMeasureSpec(screenWidth, MeasureSpecMode.AtMost),
                MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
            cardWidth = digitalCardView.MeasuredWidth;
            cardHeight = digitalCardView.MeasuredHeight;
        }

        /// <summary>
        /// Uses the measured size if both dimensions are nonzero. Otherwise it measures the view
        /// against the screen width with unbounded height.
        /// </summary>
        private RectF GetViewSize(View view)
        {
            if (view.MeasuredHeight != 0 && view.MeasuredWidth != 0)
            {
                return new RectF(0, 0, view.MeasuredWidth, view.MeasuredHeight);
            }

            Context context = Context ?? Application.Context;
            int screenWidth = ActivityExtensions.GetScreenSize(context).X;
            view.Measure(
                MeasureSpec.MakeMeasureSpec(screenWidth, MeasureSpecMode.AtMost),
                MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
            return new RectF(0, 0, view.MeasuredWidth, view.MeasuredHeight);
        }
        #endregion

        /// <summary>
        /// Pairs a card with its inflated view. Both are fixed at construction, so reordering moves
        /// whole slots.
        /// </summary>
        private class CardSlot
        {
            private readonly DigitalCard2 card;
            private readonly View slotView;

            public CardSlot(DigitalCard2 card, View slotView)
            {
                this.card = card;
                this.slotView = slotView;
            }

            public DigitalCard2 Card => card;
            public View SlotView => slotView;
        }
    }
}
