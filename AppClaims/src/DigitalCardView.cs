/*
 * Builds a membership card as a FrameLayout whose entire view tree is created in code. A
 * ConstraintLayout positioned by percentage guidelines holds a cover logo, a product name, a
 * shimmering status label, the membership and secondary numbers, and a ViewFlipper that pages
 * through member names above a thin progress bar. Setting Details passes its data to private
 * property setters. Most of them update one child view, found again through a stored generated id,
 * and then rebuild the accessibility ContentDescription. The priority mapped from the cover type
 * goes through ApplyCardPriority and sets the text colours, background, border, status text and
 * logo bitmap. OnMeasure fixes the height from the width and scales text from that height, while
 * SetExpanded, ResetBody and the flipper listeners drive the shimmer and the name paging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.AccessibilityServices;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Accessibility;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.View;

namespace App.Claims
{
    /// <summary>
    /// A view which allows a consumer to display a membership card.
    /// </summary>
    [Register("bravavel/mobile/mybupa/droid/controls/digitalcard/DigitalCard")]
    public class DigitalCardView : FrameLayout
    {
        public const float CardAspectRatio = 0.34042552f;
        private const string BoldSystemFont = "sans-serif";

        /// <summary>
        /// Cover logo without outline
        /// </summary>
        private readonly Lazy<Bitmap> _whiteDigitalCoverLogo;

        /// <summary>
        /// Cover logo with outline
        /// </summary>
        private readonly Lazy<Bitmap> _blueDigitalCoverLogo;

        /// <summary>
        /// Resolved from the framework's transparent colour; DrawName gives it to empty name slots
        /// so they take up a row without showing any text.
        /// </summary>
        private readonly Lazy<Color> _fallbackColor;

        /// <summary>
        /// Text colour returned by GetTextColor for Lowest, Low and Highest, and for any other
        /// value. GetCoverImage uses the same colour resource for the logo outline.
        /// </summary>
        private readonly Lazy<Color> _primaryColor;

        /// <summary>
        /// Text colour returned by GetTextColor for the Normal and High priorities.
        /// </summary>
        private readonly Lazy<Color> _secondaryTextColor;

        /// <summary>
        /// Card background for Lowest and Low, and the starting value in ApplyCoverType before its
        /// switch runs.
        /// </summary>
        private readonly Lazy<Color> _headerColor;

        /// <summary>
        /// Card background for the Normal and High priorities.
        /// </summary>
        private readonly Lazy<Color> _highlightColor;

        /// <summary>
        /// Card background for the Highest priority.
        /// </summary>
        private readonly Lazy<Color> _dividerColor;

        /// <summary>
        /// Colour of the 1dp border that ApplyCoverType draws for the Highest priority.
        /// </summary>
        private readonly Lazy<Color> _defaultStrokeColor;

        /// <summary>
        /// Colour of the 1dp border that ApplyCoverType draws for the Normal and High priorities.
        /// </summary>
        private readonly Lazy<Color> _altStrokeColor;

        /// <summary>
        /// Colours read from a resource typed array; CreateCardName1Layout passes them with
        /// _chartOffsets to the status label's SetShimmerColors.
        /// </summary>
        private readonly Lazy<int[]> _chartColors;

        /// <summary>
        /// Float offsets from a resource typed array, handed to SetShimmerColors together with
        /// _chartColors.
        /// </summary>
        private readonly Lazy<float[]> _chartOffsets;

        /// <summary>
        /// When true, the card height is not limited by the available height
        /// </summary>
        private bool _ignoreHeightBounds;

        /// <summary>
        /// View ID Backing field for the base layout
        /// </summary>
        private int _baseLayoutId;

        /// <summary>
        /// View ID Backing field for the cover logo
        /// </summary>
        private int _membershipCoverPictureId;

        /// <summary>
        /// View ID Backing field for the product name
        /// </summary>
        private int _membershipNameId;

        /// <summary>
        /// View ID Backing field for the status label
        /// </summary>
        private int _statusLabelId;

        /// <summary>
        /// View ID Backing field for Flipper
        /// </summary>
        private int _membershipFlipperId;

        /// <summary>
        /// View ID Backing field for Membership Number
        /// </summary>
        private int _membershipNumberId;

        /// <summary>
        /// View ID Backing field for Secondary Number
        /// </summary>
        private int _membershipSecondaryNumberId;

        /// <summary>
        /// View ID Backing field for Status Bar
        /// </summary>
        private int _membershipStatusProgressId;

        /// <summary>
        /// Resource List containing all Consumer names
        /// </summary>
        private IList<NameWithSuffix> _consumerNameList;

        /// <summary>
        /// Backing field for Secondary Number
        /// </summary>
        private string _secondaryNumber;

        /// <summary>
        /// Backing field for Secondary Label
        /// </summary>
        private string _secondaryLabel;

        /// <summary>
        /// Backing field for the card priority
        /// </summary>
        private Priority _cardPriority;

        /// <summary>
        /// Backing field for Details
        /// </summary>
        private DigitalCard3 _details;

        /// <summary>
        /// Backing field for StrokeColor
        /// </summary>
        private Color? _strokeColor;

        /// <summary>
        /// Set on the first Dispose call so that later calls return at once instead of unhooking
        /// handlers and disposing the bitmaps a second time.
        /// </summary>
        private bool _isDisposed;

        /// <summary>
        /// Gets the Cover image of the card
        /// </summary>
        /// <param name="withOutline">Whether an outline is drawn around the image.</param>
        private static Bitmap GetCoverImage(bool withOutline)
        {
            // Decodes a new bitmap on every call; each of the two Lazy logo fields calls this
            // once, so the view holds at most two decoded copies.
            var coverImage = BitmapFactory.DecodeResource(Application.Context.Resources, 2131231244);
            if (withOutline)
            {
                // A 1.5dp outline, converted to pixels and then truncated to an int when passed to
                // AddOutline.
                var outlineWidth = DisplayExtensions.DpToPixelsDouble(1.5);
                var outlineColor = new Color(ContextCompat.GetColor(Application.Context, 2131100799));
                coverImage = BitmapTinter.AddOutline(coverImage, (int)outlineWidth, outlineColor);
            }

            return coverImage;
        }

        /// <summary>
        /// Gets a colour from the application resources
        /// </summary>
        /// <param name="id">The resource identifier for the color to retrieve.</param>
        private static Color GetColor(int id)
        {
            // Resolves against Application.Context rather than the view's own Context.
            return DisplayExtensions.GetColor(Application.Context, id);
        }

        /// <inheritdoc />
        public DigitalCardView(Context context)
            : this(context, null)
        {
        }

        /// <inheritdoc />
        public DigitalCardView(Context context, IAttributeSet attrs)
            : this(context, attrs, 0)
        {
        }

        /// <inheritdoc />
        public DigitalCardView(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            // Nothing is decoded or resolved here; each Lazy runs its factory on first Value
            // access. CreateCardCoverLogo reads the blue logo during construction, so that bitmap
            // is always created.
            _whiteDigitalCoverLogo = new Lazy<Bitmap>(() => GetCoverImage(false));
            _blueDigitalCoverLogo = new Lazy<Bitmap>(() => GetCoverImage(true));
            _fallbackColor = new Lazy<Color>(() => GetColor(Android.Resource.Color.Transparent));
            _primaryColor = new Lazy<Color>(() => GetColor(2131100799));
            _secondaryTextColor = new Lazy<Color>(() => GetColor(2131099875));
            _headerColor = new Lazy<Color>(() => GetColor(2131099706));
            _highlightColor = new Lazy<Color>(() => GetColor(2131100767));
            _dividerColor = new Lazy<Color>(() => GetColor(2131099732));
            _defaultStrokeColor = new Lazy<Color>(() => GetColor(2131099876));
            _altStrokeColor = new Lazy<Color>(() => GetColor(2131100768));
            _chartColors = new Lazy<int[]>(() =>
            {
                // When Resources is null the typed array is null, `colorArray?.Length() > i`
                // compares null with an int and yields false, and the result is an empty array.
                var colorArray = Application.Context.Resources?.ObtainTypedArray(2130903049);
                var colorList = new List<int>();
                for (int i = 0; colorArray?.Length() > i; i++)
                {
                    // An entry that can't be resolved as a colour falls back to black.
                    colorList.Add((int)colorArray.GetColor(i, (int)Color.Black));
                }

                return colorList.ToArray();
            });

            _chartOffsets = new Lazy<float[]>(() =>
            {
                var offsetArray = Application.Context.Resources?.ObtainTypedArray(2130903050);
                var offsetList = new List<float>();
                for (int i = 0; offsetArray?.Length() > i; i++)
                {
                    // An entry that can't be read as a float falls back to 0.
                    offsetList.Add(offsetArray.GetFloat(i, 0f));
                }

                return offsetList.ToArray();
            });

            // Runs after all Lazy fields are assigned, because building the layout reads the logo,
            // colours and shimmer arrays through them.
            IntializeCardAttributes(attrs);
        }

        ///<inheritdoc/>
        protected DigitalCardView(nint handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
            // Used when the runtime wraps an existing Java object. It sets up the same Lazy
            // resources and builds the same layout, with no XML attributes available.
            _whiteDigitalCoverLogo = new Lazy<Bitmap>(() => GetCoverImage(false));
            _blueDigitalCoverLogo = new Lazy<Bitmap>(() => GetCoverImage(true));
            _fallbackColor = new Lazy<Color>(() => GetColor(Android.Resource.Color.Transparent));
            _primaryColor = new Lazy<Color>(() => GetColor(2131100799));
            _secondaryTextColor = new Lazy<Color>(() => GetColor(2131099875));
            _headerColor = new Lazy<Color>(() => GetColor(2131099706));
            _highlightColor = new Lazy<Color>(() => GetColor(2131100767));
            _dividerColor = new Lazy<Color>(() => GetColor(2131099732));
            _defaultStrokeColor = new Lazy<Color>(() => GetColor(2131099876));
            _altStrokeColor = new Lazy<Color>(() => GetColor(2131100768));
            _chartColors = new Lazy<int[]>(() =>
            {
                var colorArray = Application.Context.Resources?.ObtainTypedArray(2130903049);
                var colorList = new List<int>();
                for (int i = 0; colorArray?.Length() > i; i++)
                {
                    colorList.Add((int)colorArray.GetColor(i, (int)Color.Black));
                }

                return colorList.ToArray();
            });

            _chartOffsets = new Lazy<float[]>(() =>
            {
                var offsetArray = Application.Context.Resources?.ObtainTypedArray(2130903050);
                var offsetList = new List<float>();
                for (int i = 0; offsetArray?.Length() > i; i++)
                {
                    offsetList.Add(offsetArray.GetFloat(i, 0f));
                }

                return offsetList.ToArray();
            });

            // With no attributes, _ignoreHeightBounds keeps its default of false, so OnMeasure
            // limits the card to the available height.
            IntializeCardAttributes(null);
        }

        /// <summary>
        /// Gets or sets the card details shown by the view
        /// </summary>
        public DigitalCard3 Details
        {
            get => _details;
            set
            {
                // Skips all the work when the new details equal the current non-null ones. Setting
                // null while the field is already null still runs the setters below.
                if (_details != null && _details.Equals(value))
                {
                    return;
                }

                _details = value;
                // A missing MembershipId still writes 0 into the label; the next line hides that
                // label so the 0 is not shown.
                MembershipNumber = value?.MembershipId ?? 0L;
                // IsMembershipNumberVisible makes the label Invisible rather than Gone, so the
                // space it takes in the constraint layout is kept.
                IsMembershipNumberVisible = value != null && value.MembershipId.HasValue;
                DigitalCardNameList = value?.Suffixes;
                SecondaryLabel = value?.SecondaryLabel;
                SecondaryNumber = value?.SecondaryValue;
                // Clearing Details resets the styling to Priority.Lowest; otherwise
                // CoverTypeMapper picks the priority that ApplyCardPriority applies.
                CardPriority = value != null ? CoverTypeMapper.ToPriority(value.CoverType) : Priority.Lowest;
                ProductName = value?.ProductName;
            }
        }

        /// <summary>
        /// Gets whether the names are currently flipping
        /// </summary>
        public bool IsFlipping
        {
            get
            {
                // A flipper with zero or one page always reports false, whatever ViewFlipper's own
                // flag says.
                var flipper = FindViewById<ViewFlipper>(_membershipFlipperId);
                if (flipper == null || flipper.ChildCount <= 1)
                {
                    return false;
                }

                return flipper.IsFlipping;
            }
        }

        /// <summary>
        /// Gets or sets the border colour used by the card
        /// </summary>
        public Color? StrokeColor
        {
            get => _strokeColor;
            set
            {
                // Lifted nullable comparison: null equals null, and two colours compare by value.
                if (_strokeColor == value)
                {
                    return;
                }

                _strokeColor = value;
                // Reapplies the whole priority styling because ApplyCoverType reads _strokeColor.
                // The custom border only appears for Lowest and Low, since the other priorities
                // draw their own fixed 1dp stroke.
                ApplyCardPriority(CardPriority);
            }
        }

        /// <inheritdoc/>
        public override bool Selected
        {
            get => base.Selected;
            set
            {
                if (base.Selected == value)
                {
                    return;
                }

                // Selection changes the description: RefreshContentDescription adds an extra
                // string only when the card is not selected.
                base.Selected = value;
                RefreshContentDescription();
            }
        }

        /// <summary>
        /// Backing Field for Membership Number
        /// </summary>
        private long MembershipNumber
        {
            get
            {
                // Reads the number back from the label text. When the view is missing or the text
                // can't be parsed as a long, the result is 0.
                var membershipLabelView = FindViewById<AutoSizeTextView>(_membershipNumberId);
                if (membershipLabelView != null && long.TryParse(membershipLabelView.Text, out var result))
                {
                    return result;
                }

                return 0L;
            }

            set
            {
                var membershipLabelView = FindViewById<AutoSizeTextView>(_membershipNumberId);
                // The format string comes from ResourceStrings, and the formatted text is built
                // even when the label view can't be found.
                var formattedNumber = value.ToString(ResourceStrings.GetString(2147));
                if (membershipLabelView != null)
                {
                    membershipLabelView.Text = formattedNumber;
                }

                RefreshContentDescription();
            }
        }

        private IList<NameWithSuffix> DigitalCardNameList
        {
            get => _consumerNameList;
            set
            {
                // Static object.Equals returns true for the same reference or for two nulls.
                // Otherwise the list type's own Equals decides, so a new list with equal items may
                // still cause a redraw.
                if (Equals(_consumerNameList, value))
                {
                    return;
                }

                _consumerNameList = value;
                // The flipper pages are rebuilt before the description, though the description
                // reads the list itself rather than the views.
                RefreshNameView();
                RefreshContentDescription();
            }
        }

        private string SecondaryNumber
        {
            get => _secondaryNumber;
            set
            {
                // Ordinal string equality; null and empty count as different values.
                if (_secondaryNumber == value)
                {
                    return;
                }

                _secondaryNumber = value;
                // SecondaryLabel and SecondaryNumber share one label, so each setter rewrites the
                // combined text.
                RefreshSecondaryNumber();
                RefreshContentDescription();
            }
        }

        private string SecondaryLabel
        {
            get => _secondaryLabel;
            set
            {
                if (_secondaryLabel == value)
                {
                    return;
                }

                _secondaryLabel = value;
                RefreshSecondaryNumber();
                RefreshContentDescription();
            }
        }

        private bool IsMembershipNumberVisible
        {
            get
            {
                // Returns false when the view can't be found as well as when it is hidden.
                var membershipNumberView = FindViewById(_membershipNumberId);
                return membershipNumberView != null && membershipNumberView.Visibility == ViewStates.Visible;
            }

            set
            {
                var membershipNumberView = FindViewById(_membershipNumberId);
                if (membershipNumberView == null)
                {
                    return;
                }

                // Invisible keeps the layout space of the number; RefreshContentDescription then
                // leaves the number out of the spoken text.
                membershipNumberView.Visibility = value ? ViewStates.Visible : ViewStates.Invisible;
                RefreshContentDescription();
            }
        }

        private Priority CardPriority
        {
            get => _cardPriority;
            // No equality check: every assignment, including one with the same value, restyles the
            // whole card through ApplyCardPriority.
            set => ApplyCardPriority(value);
        }

        private string ProductName
        {
            set
            {
                // Write-only. The text lives only in the product name view, and
                // RefreshContentDescription reads it back from there.
                SetProductName(value);
                RefreshContentDescription();
            }
        }

        /// <summary>
        /// Starts the status shimmer and, when expanded, the flipping of the names
        /// </summary>
        public void SetExpanded(bool expanded)
        {
            // The shimmer starts whether or not the card is expanded; only the name paging depends
            // on the flag.
            var statusLabel = FindViewById<ShimmerTextView>(_statusLabelId);
            statusLabel?.StartShimmer();

            if (expanded)
            {
                // Paging may still not start: StartFlippingIfAccessible returns without flipping
                // when there is only one page or when a spoken-feedback service is enabled.
                StartFlippingIfAccessible();
            }
        }

        /// <summary>
        /// Stops the status shimmer and the flipping of the names
        /// </summary>
        public void ResetBody()
        {
            var statusLabel = FindViewById<ShimmerTextView>(_statusLabelId);
            statusLabel?.StopShimmer();

            StopFlipping();
        }

        /// <summary>
        /// Starts the Flipping Transition of child resources
        /// unless a spoken accessibility service is enabled
        /// </summary>
        public void StartFlippingIfAccessible()
        {
            var primaryNameView = FindViewById<ViewFlipper>(_membershipFlipperId);
            // With zero or one page there is nothing to flip, so no timer is started.
            if (primaryNameView == null || primaryNameView.ChildCount <= 1)
            {
                return;
            }

            // Looks the system service up by a name held in ResourceStrings and casts the Java
            // object to AccessibilityManager. If the lookup gives null, the check is skipped and
            // flipping starts.
            var accessibilityManager = Context?.GetSystemService(ResourceStrings.GetString(2168))?.JavaCast<AccessibilityManager>();
            if (accessibilityManager != null)
            {
                if (accessibilityManager.IsEnabled)
                {
                    // Only services that give spoken feedback count. When one is enabled the pages
                    // stay still, and the ContentDescription lists every name anyway.
                    var enabledAccessibilityServices = accessibilityManager.GetEnabledAccessibilityServiceList(FeedbackFlags.Spoken);
                    var isScreenReaderEnabled = enabledAccessibilityServices != null && enabledAccessibilityServices.Any();
                    if (isScreenReaderEnabled)
                    {
                        return;
                    }
                }
            }

            // Starts the automatic page timer (the interval is set in CreateCardFlipper). Each
            // change runs the slide animations, whose end updates the progress bar.
            primaryNameView.StartFlipping();
        }

        /// <summary>
        /// Stops Any kind of animation transition
        /// </summary>
        public void StopFlipping()
        {
            // Stops only the automatic timer; the page shown and its animations stay as they are.
            var primaryNameView = FindViewById<ViewFlipper>(_membershipFlipperId);
            if (primaryNameView == null)
            {
                return;
            }

            primaryNameView.StopFlipping();
        }

        /// <summary>
        /// Clears the animation transition and returns to the first page
        /// </summary>
        public void ResetAnimations()
        {
            var primaryNameView = FindViewById<ViewFlipper>(_membershipFlipperId);
            if (primaryNameView == null)
            {
                return;
            }

            // After the animations are cleared, later page changes don't slide, and
            // OnAllAnimationsCompleted, which hangs off those animation objects, no longer runs to
            // move the progress bar.
            primaryNameView.InAnimation = null;
            primaryNameView.OutAnimation = null;
            primaryNameView.DisplayedChild = 0;
        }

        /// <inheritdoc/>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // Only the sizes of the specs are read, not their modes. For example, a width of 1000
            // gives a desired height of Convert.ToInt32(630.6) = 631.
            var layoutWidth = MeasureSpec.GetSize(widthMeasureSpec);
            var layoutHeight = MeasureSpec.GetSize(heightMeasureSpec);
            var desiredHeight = Convert.ToInt32(layoutWidth * 0.6306f);

            int newWidth, newHeight;
            // When the height is bounded and too small, the width shrinks to keep the ratio. For
            // example, width 1000 and height 500 give desired 631 > 500, so the result is 793 ×
            // 500, because 500 / 0.6306 ≈ 792.9 rounds to 793.
            if (!_ignoreHeightBounds && desiredHeight > layoutHeight)
            {
                newWidth = Convert.ToInt32(layoutHeight / 0.6306f);
                newHeight = layoutHeight;
            }
            else
            {
                newWidth = layoutWidth;
                newHeight = desiredHeight;
            }

            // If the product name is added
            if (_membershipNameId != 0)
            {
                var productNameView = FindViewById<FittingTextView2>(_membershipNameId);
                if (productNameView != null)
                {
                    // All product name sizes scale with the final height. At height 500: max
                    // height 100.8 → 100, min width 53.15 → 53, base text size 37.2 → 37 (each
                    // truncated by the int cast).
                    var maxHeight = newHeight * 0.2016f;
                    var minWidth = newHeight * 0.1063f;
                    var baseTextSize = newHeight * 0.07446808f;
                    productNameView.BaseTextSize = (int)baseTextSize;
                    productNameView.MaxHeight = (int)maxHeight;
                    productNameView.MinWidth = (int)minWidth;
                }
            }

            // If the status label is added
            if (_statusLabelId != 0)
            {
                TextView statusLabelView = FindViewById<ShimmerTextView>(_statusLabelId);
                var statusLayoutParams = statusLabelView?.LayoutParameters as ConstraintLayout.LayoutParams;
                if (statusLayoutParams != null)
                {
                    // The margin above the status label and its pixel text size also follow the
                    // height. At height 500 they are 10 px (10.6 truncated) and about 29.3 px.
                    statusLayoutParams.TopMargin = (int)(newHeight * 0.0212f);
                }

                var statusTextSize = newHeight * 0.05851064f;
                statusLabelView?.SetTextSize(ComplexUnitType.Px, statusTextSize);
            }

            // Set the measurements
            base.OnMeasure(
                MeasureSpec.MakeMeasureSpec(newWidth, MeasureSpecMode.Exactly),
                MeasureSpec.MakeMeasureSpec(newHeight, MeasureSpecMode.Exactly)
            );
            PostInvalidate();
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            // Dispose can run more than once (explicitly and from the base class), so everything
            // after the guard must run only the first time.
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;

            // Reaching the Java peers of the flipper or its animations can throw
            // ObjectDisposedException once they are already torn down. That exception is swallowed
            // so the bitmaps and base disposal below still run.
            try
            {
                var flipper = FindViewById<ViewFlipper>(_membershipFlipperId);

                if (flipper != null)
                {
                    flipper.Click -= OnClicked;
                    if (flipper.InAnimation != null)
                    {
                        flipper.InAnimation.AnimationEnd -= OnAllAnimationsCompleted;
                    }

                    if (flipper.OutAnimation != null)
                    {
                        flipper.OutAnimation.AnimationEnd -= OnAllAnimationsCompleted;
                    }
                }
            }
            catch (System.ObjectDisposedException)
            {
                // Ignore object disposes exceptions
            }

            // The two logo bitmaps are owned by this view and are released here before the base
            // peer is disposed.
            _whiteDigitalCoverLogo.Value.Dispose();
            _blueDigitalCoverLogo.Value.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Initializes the card attributes and creates the layout
        /// </summary>
        /// <param name="attrs">Should be null if is not coming from XML.</param>
        private void IntializeCardAttributes(IAttributeSet attrs)
        {
            // Only views inflated from XML carry attributes; code-built instances keep the default
            // for _ignoreHeightBounds.
            if (attrs != null)
            {
                using var typedArray = Resources?.ObtainAttributes(attrs, Bravavel.Mobile.MyBravavel.Droid.Resource.Styleable.DigitalCard);
                if (typedArray != null)
                {
                    try
                    {
                        // Index 0 of the DigitalCard styleable decides whether OnMeasure may grow
                        // taller than the available height.
                        _ignoreHeightBounds = typedArray.GetBoolean(0, false);
                    }
                    finally
                    {
                        typedArray.Recycle();
                    }
                }
            }

            // The layout must exist before ApplyCoverType, which finds the base layout by id and
            // returns early without it.
            CreateDigitalCardLayout();
            // No details are set yet, so the background and border come from the default value of
            // _cardPriority.
            ApplyCoverType(CardPriority);
        }

        /// <summary>
        /// Creates the Digital Card basic layout
        /// </summary>
        private void CreateDigitalCardLayout()
        {
            // The card is focusable as a whole, which lets accessibility services read its
            // ContentDescription, but it does not take focus on touch.
            Focusable = true;
            FocusableInTouchMode = false;
            // Every child id is generated at runtime and kept in a field; all later lookups go
            // through FindViewById with these stored ids.
            _baseLayoutId = ViewCompat.GenerateViewId();

            var baseLayout = new ConstraintLayout(Context ?? Application.Context)
            {
                Id = _baseLayoutId
            };

            FrameLayout.LayoutParams containerLayoutParams = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            // The base layout is attached to the card before its children are built, so
            // FindViewById calls on the card made during construction (for example for the
            // progress bar in DrawPrimaryName) already reach them.
            AddView(baseLayout, containerLayoutParams);

            // Five percentage guidelines frame the content: vertical ones at 5.6% and 94.4% of the
            // width, and horizontal ones at 8.5%, 91.5% and 9.5% of the height for the top, bottom
            // and logo edges.
            var leftGuideline = new Guideline(Context)
            {
                Id = ViewCompat.GenerateViewId()
            };
            ConstraintLayout.LayoutParams leftLayoutParams = new ConstraintLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
            {
                Orientation = (int)Orientation.Vertical,
                GuidePercent = 0.056f
            };

            var rightGuideline = new Guideline(Context)
            {
                Id = ViewCompat.GenerateViewId()
            };
            ConstraintLayout.LayoutParams rightLayoutParams = new ConstraintLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
            {
                Orientation = (int)Orientation.Vertical,
                GuidePercent = 0.944f
            };

            var topGuideline = new Guideline(Context)
            {
                Id = ViewCompat.GenerateViewId()
            };
            ConstraintLayout.LayoutParams topLayoutParams = new ConstraintLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
            {
                Orientation = (int)Orientation.Horizontal,
                GuidePercent = 0.085f
            };

            var bottomGuideline = new Guideline(Context)
            {
                Id = ViewCompat.GenerateViewId()
            };
            ConstraintLayout.LayoutParams bottomLayoutParams = new ConstraintLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
            {
                Orientation = (int)Orientation.Horizontal,
                GuidePercent = 0.915f
            };

            var logoGuideline = new Guideline(Context)
            {
                Id = ViewCompat.GenerateViewId()
            };
            ConstraintLayout.LayoutParams logoLayoutParams = new ConstraintLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
            {
                Orientation = (int)Orientation.Horizontal,
                GuidePercent = 0.095f
            };

            baseLayout.AddView(leftGuideline, leftLayoutParams);
            baseLayout.AddView(rightGuideline, rightLayoutParams);
            baseLayout.AddView(topGuideline, topLayoutParams);
            baseLayout.AddView(bottomGuideline, bottomLayoutParams);
            baseLayout.AddView(logoGuideline, logoLayoutParams);

            // Order matters: the flipper is built last because DrawPrimaryName looks up the
            // progress bar created within it.
            CreateCardCoverLogo(baseLayout, logoGuideline.Id, rightGuideline.Id);
            CreateCardName1Layout(baseLayout, topGuideline.Id, leftGuideline.Id);
            CreateCardSecondaryNumberLayout(baseLayout, bottomGuideline.Id, rightGuideline.Id);
            CreateCardFlipper(baseLayout, bottomGuideline.Id, leftGuideline.Id);
        }

        /// <summary>
        /// Creates the Digital Card Cover Logo Layout
        /// </summary>
        /// <param name="baseLayout">Layout to add the new view to</param>
        /// <param name="topViewId">View identifier to add new view</param>
        /// <param name="rightViewId">View identifier to add new view</param>
        private void CreateCardCoverLogo(IViewManager baseLayout, int topViewId, int rightViewId)
        {
            _membershipCoverPictureId = ViewCompat.GenerateViewId();
            var coverView = new ImageView(Context)
            {
                Id = _membershipCoverPictureId
            };
            coverView.SetScaleType(ImageView.ScaleType.FitCenter);
            // The outlined logo is shown first; SetProductType switches to the white one for
            // priorities other than Lowest and Low.
            coverView.SetImageBitmap(_blueDigitalCoverLogo.Value);
            // A zero size means match constraints. The logo's height is 20.9% of the card, and its
            // width follows from a dimension ratio string; it is pinned to the logo guideline at
            // the top and the right guideline at the right.
            ConstraintLayout.LayoutParams logoLayoutParams = new ConstraintLayout.LayoutParams(0, 0)
            {
                TopToTop = topViewId,
                RightToRight = rightViewId,
                ConstrainedWidth = true,
                ConstrainedHeight = true,
                MatchConstraintPercentHeight = 0.209f,
                DimensionRatio = ResourceStrings.GetString(2206)
            };
            baseLayout.AddView(coverView, logoLayoutParams);
        }

        /// <summary>
        /// Creates the product name and status label
        /// </summary>
        /// <param name="baseLayout">Layout to add the new views to</param>
        /// <param name="topViewId">View identifier to add new view</param>
        /// <param name="leftViewId">View identifier to add new view</param>
        private void CreateCardName1Layout(IViewManager baseLayout, int topViewId, int leftViewId)
        {
            _membershipNameId = ViewCompat.GenerateViewId();
            // The typeface family name comes from ResourceStrings, and the bold style is set on
            // the created typeface.
            var boldTypeface = Typeface.Create(ResourceStrings.GetString(2247), TypefaceStyle.Bold);
            var productNameTextView = new FittingTextView2(Context ?? Application.Context)
            {
                Id = _membershipNameId,
                Text = Details?.ProductName,
                MaxLines = 2
            };
            productNameTextView.SetTypeface(boldTypeface, TypefaceStyle.Normal);
            productNameTextView.SetTextColor(GetTextColor(CardPriority));
            productNameTextView.SetIncludeFontPadding(true);

            _statusLabelId = ViewCompat.GenerateViewId();
            var statusLabelView = new ShimmerTextView(Context)
            {
                Id = _statusLabelId,
                Text = Context?.GetString(2131953582),
                Gravity = GravityFlags.Top
            };
            // Uses the same alpha rule as SetLogoType: 0.5 for Normal and High, full opacity
            // otherwise.
            var shimmerAlpha = CardPriority == Priority.Normal || CardPriority == Priority.High ? 0.5f : 1f;
            statusLabelView.SetShimmerColors(_chartColors.Value, _chartOffsets.Value, shimmerAlpha);
            var regularTypeface = Typeface.Create(ResourceStrings.GetString(2247), TypefaceStyle.Normal);
            statusLabelView.SetTypeface(regularTypeface, TypefaceStyle.Normal);
            statusLabelView.SetTextColor(GetTextColor(CardPriority));
            statusLabelView.SetIncludeFontPadding(false);
            statusLabelView.Gravity = GravityFlags.Top;

            // The product name sits below the top guideline at the left edge, 59.3% of the card
            // wide; its height is later limited in OnMeasure.
            baseLayout.AddView(productNameTextView, new ConstraintLayout.LayoutParams(0, 0)
            {
                LeftToLeft = leftViewId,
                TopToBottom = topViewId,
                ConstrainedHeight = true,
                ConstrainedWidth = true,
                MatchConstraintPercentWidth = 0.593f
            });

            // The status label wraps its height and hangs directly under the product name, at the
            // same width.
            baseLayout.AddView(statusLabelView, new ConstraintLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent)
            {
                LeftToLeft = leftViewId,
                TopToBottom = _membershipNameId,
                ConstrainedHeight = true,
                ConstrainedWidth = true,
                MatchConstraintPercentWidth = 0.593f
            });
        }

        /// <summary>
        /// Creates the Digital Card Secondary Number and Membership Number layout
        /// </summary>
        private void CreateCardSecondaryNumberLayout(IViewManager containerLayoutParams, int bottomViewId, int rightViewId)
        {
            _membershipSecondaryNumberId = ViewCompat.GenerateViewId();
            // During construction SecondaryLabel and SecondaryNumber are still null, and
            // concatenating null adds nothing, so only the separator is shown until
            // RefreshSecondaryNumber runs.
            var secondaryNumberView = new AutoSizeTextView(Context)
            {
                Id = _membershipSecondaryNumberId,
                Text = SecondaryLabel + ResourceStrings.GetString(2857) + SecondaryNumber,
                TextColor = GetTextColor(CardPriority),
                FontTypeface = Typeface.DefaultBold
            };
            secondaryNumberView.SetForegroundGravity(GravityFlags.Bottom);
            // Anchored to the bottom and right guidelines, 25.3% of the width by 5.8% of the
            // height.
            containerLayoutParams.AddView(secondaryNumberView,
            new ConstraintLayout.LayoutParams(0, 0)
            {
                ConstrainedWidth = true,
                ConstrainedHeight = true,
                RightToRight = rightViewId,
                BottomToBottom = bottomViewId,
                MatchConstraintPercentWidth = 0.253f,
                MatchConstraintPercentHeight = 0.058f
            });

            _membershipNumberId = ViewCompat.GenerateViewId();
            var membershipNumberView = new AutoSizeTextView(Context)
            {
                Id = _membershipNumberId,
                TextColor = GetTextColor(CardPriority),
                FontTypeface = Typeface.DefaultBold
            };
            membershipNumberView.SetForegroundGravity(GravityFlags.Top);
            // The membership number stacks directly above the secondary number, right-aligned with
            // it, at 20.9% by 12.7% of the card.
            containerLayoutParams.AddView(membershipNumberView,
            new ConstraintLayout.LayoutParams(0, 0)
            {
                ConstrainedWidth = true,
                ConstrainedHeight = true,
                RightToRight = secondaryNumberView.Id,
                BottomToTop = secondaryNumberView.Id,
                MatchConstraintPercentWidth = 0.209f,
                MatchConstraintPercentHeight = 0.127f
            });
        }

        /// <summary>
        /// Creates the Card Flipper holding the member names and its progress bar
        /// </summary>
        /// <param name="containerLayoutParams">Container layout to be added within</param>
        /// <param name="bottomViewId">View identifier to add new view</param>
        /// <param name="leftViewId">View identifier to add new view</param>
        private void CreateCardFlipper(IViewManager containerLayoutParams, int bottomViewId, int leftViewId)
        {
            // AutoStart is false, so pages only change when StartFlippingIfAccessible runs or the
            // flipper is clicked.
            _membershipFlipperId = ViewCompat.GenerateViewId();
            var membershipTransitionView = new ViewFlipper(Context)
            {
                Id = _membershipFlipperId,
                AutoStart = false
            };

            // Pages change every 2000 ms while flipping, using the framework's slide-in-left and
            // slide-out-right animations.
            membershipTransitionView.SetFlipInterval(2000);
            membershipTransitionView.SetInAnimation(Context ?? Application.Context, Android.Resource.Animation.SlideInLeft);
            membershipTransitionView.SetOutAnimation(Context ?? Application.Context, Android.Resource.Animation.SlideOutRight);
            // Unhooked again in Dispose.
            membershipTransitionView.Click += OnClicked;

            _membershipStatusProgressId = ViewCompat.GenerateViewId();
            // The progress colour is taken once here from the initial priority.
            var progressBarColorTint = GetTextColor(CardPriority);

            var progressBar = new ProgressBar(Context ?? Application.Context, null, Android.Resource.Style.WidgetProgressBarHorizontal)
            {
                Id = _membershipStatusProgressId,
                Progress = 0,
                Indeterminate = false,
                ProgressTintList = Android.Content.Res.ColorStateList.ValueOf(progressBarColorTint)
            };
            progressBar.ProgressBackgroundTintList = Android.Content.Res.ColorStateList.ValueOf(DisplayExtensions.GetColor(Context ?? Application.Context, 2131100802));
            progressBar.ProgressDrawable = ContextCompat.GetDrawable(Context ?? Application.Context, 17301612);

            // Both animations report the end of a page change to OnAllAnimationsCompleted, which
            // moves the progress bar; Dispose removes these handlers.
            if (membershipTransitionView.InAnimation != null && membershipTransitionView.OutAnimation != null)
            {
                membershipTransitionView.InAnimation.AnimationEnd += OnAllAnimationsCompleted;
                membershipTransitionView.OutAnimation.AnimationEnd += OnAllAnimationsCompleted;
            }

            // The names area spans from 46.8% of the height down to the progress bar, and from the
            // left guideline to a vertical guideline at 66.68% of the width.
            var verticalGuideline = new Guideline(Context ?? Application.Context)
            {
                Id = ViewCompat.GenerateViewId()
            };
            ConstraintLayout.LayoutParams verticalGuidelineLayoutParams = new ConstraintLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
            {
                Orientation = (int)Orientation.Vertical,
                GuidePercent = 0.6668f
            };
            containerLayoutParams.AddView(verticalGuideline, verticalGuidelineLayoutParams);

            var horizontalGuideline = new Guideline(Context ?? Application.Context)
            {
                Id = ViewCompat.GenerateViewId()
            };
            ConstraintLayout.LayoutParams horizontalGuidelineLayoutParams = new ConstraintLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
            {
                Orientation = (int)Orientation.Horizontal,
                GuidePercent = 0.468f
            };
            containerLayoutParams.AddView(horizontalGuideline, horizontalGuidelineLayoutParams);

            var barrier = new AndroidX.ConstraintLayout.Widget.Barrier(Context ?? Application.Context)
            {
                Id = ViewCompat.GenerateViewId()
            };
            ConstraintLayout.LayoutParams barrierLayoutParams = new ConstraintLayout.LayoutParams(0, 0)
            {
                LeftToLeft = leftViewId,
                RightToLeft = verticalGuideline.Id
            };
            containerLayoutParams.AddView(barrier, barrierLayoutParams);

            FrameLayout framelayout = new FrameLayout(Context ?? Application.Context)
            {
                Id = ViewCompat.GenerateViewId(),
            };
            // The Height assignment overrides the 0 passed to the constructor, giving a 1dp strip
            // that rests on the bottom guideline under the names.
            ConstraintLayout.LayoutParams flipperLayoutParams = new ConstraintLayout.LayoutParams(0, 0)
            {
                Height = DisplayExtensions.DpToPixelsInt(1),
                LeftToLeft = leftViewId,
                BottomToBottom = bottomViewId,
                TopMargin = 18,
                GoneTopMargin = 0,
                RightToLeft = verticalGuideline.Id
            };
            containerLayoutParams.AddView(framelayout, flipperLayoutParams);

            var progressBarLayoutParams = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            framelayout.AddView(progressBar, progressBarLayoutParams);

            // The flipper fills the space between the horizontal guideline and the top of the
            // progress strip.
            ConstraintLayout.LayoutParams membershipTransitionLayout1 = new ConstraintLayout.LayoutParams(0, 0)
            {
                TopToBottom = horizontalGuideline.Id,
                LeftToLeft = leftViewId,
                BottomToTop = framelayout.Id,
                RightToLeft = verticalGuideline.Id
            };

            containerLayoutParams.AddView(membershipTransitionView, membershipTransitionLayout1);
            // At construction the name list is still null, so this returns at once. Pages are
            // really built later through RefreshNameView.
            DrawPrimaryName(membershipTransitionView);
        }

        /// <summary>
        /// Sets the names relative to the flipper
        /// </summary>
        /// <param name="membershipTransitionView">The Flipper view which will contain all the name data</param>
        private void DrawPrimaryName(IViewManager membershipTransitionView)
        {
            // A null name list leaves the flipper empty; the click and progress bar states set
            // below are left unchanged.
            if (DigitalCardNameList == null || membershipTransitionView == null)
            {
                return;
            }

            var memberName = DigitalCardNameList.ToList();

            // Names are ordered by suffix and capped at 14, so no more than 14 ever appear on the
            // card.
            var sortedNames = memberName.OrderBy(name => name.Suffix).Take(14);
            var wrapNMax = 7;
            var memberNameCollapse = sortedNames as NameWithSuffix[] ?? sortedNames.ToArray();
            // Rows per page depend on the count: 11 or 12 names give 6, 10 or fewer give 5, and 13
            // or 14 keep 7.
            if (memberNameCollapse.Length <= 12)
            {
                wrapNMax = 6;
            }

            if (memberNameCollapse.Length <= 10)
            {
                wrapNMax = 5;
            }

            // For example, 11 names give 6 rows per page and 11 / 6 + 1 = 2 pages; 3 names fit in
            // one page of 5 rows.
            var indexList = memberNameCollapse.Length > wrapNMax ? (memberNameCollapse.Length / wrapNMax) + 1 : 1;

            if (membershipTransitionView is ViewFlipper viewFlipper)
            {
                // Clicking only pages through when there is more than one page.
                viewFlipper.Clickable = indexList > 1;
            }

            var progressBar = FindViewById(_membershipStatusProgressId);
            if (progressBar != null)
            {
                // The progress strip is Gone for a single page, and the flipper's bottom
                // constraint then attaches to the collapsed strip.
                progressBar.Visibility = indexList > 1 ? ViewStates.Visible : ViewStates.Gone;
            }

            DrawPrimaryNameTransition(membershipTransitionView, indexList, wrapNMax, memberNameCollapse);
        }

        /// <summary>
        /// Adds one page of names to the flipper for each page
        /// </summary>
        private void DrawPrimaryNameTransition(IViewManager membershipTransitionView, int indexList, int wrapNMax, IReadOnlyCollection<NameWithSuffix> memberNameCollapse)
        {
            for (var i = 0; i < indexList; i++)
            {
                // WeightSum equals the row count and each row has weight 1, so every row gets an
                // equal share of the page height.
                var linearLayout = new LinearLayout(Context)
                {
                    Orientation = Android.Widget.Orientation.Vertical,
                    WeightSum = wrapNMax,
                    Id = ViewCompat.GenerateViewId()
                };

                membershipTransitionView.AddView(linearLayout, new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
                DrawName(i, linearLayout, wrapNMax, memberNameCollapse);
            }
        }

        /// <summary>
        /// Fills one page of the flipper with names
        /// </summary>
        private void DrawName(int page, LinearLayout linearLayout, int wrapNMax, IReadOnlyCollection<NameWithSuffix> memberNameCollapse)
        {
            for (int j = 0; j < wrapNMax; j++)
            {
                // For example, on page 1 with 6 rows per page the indices run from 6 to 11; with
                // 11 names, index 11 has no entry.
                int index = page * wrapNMax + j;
                var info = memberNameCollapse.ElementAtOrDefault(index);
                // Missing entries on the first page are skipped because the placeholders below
                // fill that page. On later pages a missing entry becomes an empty transparent row
                // so the page keeps the same row height.
                if (info == null && page == 0)
                {
                    continue;
                }

                // A row with no name, or an empty name, is drawn in the fallback colour so it
                // stays invisible.
                var nameColors = info != null && !string.IsNullOrEmpty(info.Name)
                    ? GetTextColor(CardPriority)
                    : _fallbackColor.Value;

                var nameLayout = CreateNameLayout(info?.Suffix, info?.Name, nameColors);
                linearLayout.AddView(nameLayout, new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent)
                {
                    Weight = 1f,
                    Gravity = GravityFlags.Start | GravityFlags.Bottom
                });
                // Bottom gravity pushes the rows to the bottom of the page.
                linearLayout.SetVerticalGravity(GravityFlags.Bottom);
            }

            // Only a single, short first page gets here. For example, 3 names with 5 rows add 2
            // placeholders, each inserted at index 0, so the real names stay on the bottom three
            // rows.
            if (memberNameCollapse.Count < wrapNMax)
            {
                var missingCount = wrapNMax - memberNameCollapse.Count;
                for (var k = 0; k < missingCount; k++)
                {
                    var placeholder = CreateNameLayout(null, string.Empty, _fallbackColor.Value);
                    linearLayout.AddView(placeholder, 0, new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent)
                    {
                        Weight = 1f,
                        Gravity = GravityFlags.Start | GravityFlags.Bottom
                    });
                }
            }
        }

        /// <summary>
        /// Redraws the names inside the flipper
        /// </summary>
        private void RefreshNameView()
        {
            var viewFlipper = FindViewById<ViewFlipper>(_membershipFlipperId);
            // All pages are removed before DrawPrimaryName adds the new set, so the page count
            // always matches the current list.
            viewFlipper?.RemoveAllViews();

            DrawPrimaryName(viewFlipper);
        }

        /// <summary>
        /// Updates the secondary number display
        /// </summary>
        private void RefreshSecondaryNumber()
        {
            if (FindViewById<AutoSizeTextView>(_membershipSecondaryNumberId) is not { } membershipSecondaryNumberLabel)
            {
                return;
            }

            // Replaces the text shown at construction with the current label and number joined by
            // a separator from ResourceStrings.
            membershipSecondaryNumberLabel.Text = SecondaryLabel + ResourceStrings.GetString(2873) + SecondaryNumber;
        }

        #region State

        /// <summary>
        /// Sets the current priority and updates colours, border, status and logo
        /// </summary>
        private void ApplyCardPriority(Priority priority)
        {
            // The field is stored first because GetTextColor callers elsewhere read CardPriority.
            // Each step then finds its own view and returns early when it is missing.
            _cardPriority = priority;
            SetTextColors(priority);
            ApplyCoverType(priority);
            SetLogoType(priority);
            SetProductType(priority);
        }

        /// <summary>
        /// Sets the text colour of all text views within the card
        /// </summary>
        private void SetTextColors(Priority priority)
        {
            var digitalCardLayout = FindViewById<ConstraintLayout>(_baseLayoutId);
            if (digitalCardLayout == null)
            {
                return;
            }

            var textColor = GetTextColor(priority);
            // Recolours every text view below the base layout, including the names on all flipper
            // pages.
            ApplyTextColor(digitalCardLayout, textColor);
        }

        private void ApplyTextColor(ViewGroup viewGroup, Color textColor)
        {
            if (viewGroup == null)
            {
                return;
            }

            // Recursive descent: text views get the colour, other view groups are walked, and
            // views of any other kind, such as the logo, are left alone.
            var childCount = viewGroup.ChildCount;
            for (var i = 0; i < childCount; i++)
            {
                var child = viewGroup.GetChildAt(i);
                if (child is TextView textView)
                {
                    textView.SetTextColor(textColor);
                }
                else if (child is AutoSizeTextView2 nameView)
                {
                    nameView.TextColor = textColor;
                }
                else if (child is AutoSizeTextView labelView)
                {
                    labelView.TextColor = textColor;
                }
                else if (child is ViewGroup childGroup)
                {
                    ApplyTextColor(childGroup, textColor);
                }
            }
        }

        /// <summary>
        /// Sets the product name
        /// </summary>
        /// <param name="product"></param>
        private void SetProductName(string product)
        {
            if (FindViewById<FittingTextView2>(_membershipNameId) is not { } productNameTextView)
            {
                return;
            }

            productNameTextView.Text = product;
        }

        /// <summary>
        /// Sets the text and shimmer of the status label.
        /// </summary>
        /// <param name="priority">The priority which determines the status text.</param>
        private void SetLogoType(Priority priority)
        {
            // Every branch keeps the label to one line; only the text resource changes by
            // priority.
            var statusLabelView = FindViewById<ShimmerTextView>(_statusLabelId);
            if (statusLabelView == null)
            {
                return;
            }

            // Starts with the same text as Lowest, Normal and High, so a priority not listed in
            // the switch also shows it.
            var textResource = 2131953582;
            switch (priority)
            {
                case Priority.Lowest:
                case Priority.Normal:
                case Priority.High:
                    statusLabelView.SetMaxLines(1);
                    textResource = 2131953582;
                    break;
                case Priority.Low:
                    statusLabelView.SetMaxLines(1);
                    textResource = 2131952117;
                    break;
                case Priority.Highest:
                    statusLabelView.SetMaxLines(1);
                    textResource = 2131952490;
                    break;
            }

            statusLabelView.Text = Context?.GetString(textResource);

            // The shimmer is dimmed to 0.5 for Normal and High and fully opaque otherwise,
            // matching the value used when the label is created.
            var alpha = priority == Priority.Normal || priority == Priority.High ? 0.5f : 1f;
            statusLabelView.SetShimmerAlpha(alpha);
        }

        /// <summary>
        /// Sets the background and border of the card according to the priority.
        /// </summary>
        /// <param name="priority">The priority to apply.</param>
        private void ApplyCoverType(Priority priority)
        {
            var digitalCardLayout = FindViewById<ConstraintLayout>(_baseLayoutId);
            if (digitalCardLayout == null)
            {
                return;
            }

            // The header colour is the starting value, so a priority not listed in the switch gets
            // the same background as Lowest and Low.
            var backgroundColor = _headerColor.Value;
            switch (priority)
            {
                case Priority.Normal:
                case Priority.High:
                    backgroundColor = _highlightColor.Value;
                    break;
                case Priority.Lowest:
                case Priority.Low:
                    backgroundColor = _headerColor.Value;
                    break;
                case Priority.Highest:
                    backgroundColor = _dividerColor.Value;
                    break;
            }

            // Both gradient stops use the same colour, so the result is a flat fill; the
            // GradientDrawable is used for its rounded corners and stroke.
            var border = new GradientDrawable(GradientDrawable.Orientation.TrBl, new[] { (int)backgroundColor, (int)backgroundColor });
            // Uses the dimension resource for the corner radius, or 12dp when Resources is null.
            var radius = Application.Context.Resources?.GetDimension(2131165418) ?? DisplayExtensions.DpToPixelsDouble(12d);
            border.SetCornerRadius((float)radius);

            // Highest and Normal/High always get their fixed 1dp strokes. Only Lowest and Low can
            // show the 2dp StrokeColor, and without one they have no border.
            if (priority == Priority.Highest)
            {
                border.SetStroke((int)DisplayExtensions.DpToPixels(1f), _defaultStrokeColor.Value);
            }
            else if (priority == Priority.Normal || priority == Priority.High)
            {
                border.SetStroke((int)DisplayExtensions.DpToPixels(1f), _altStrokeColor.Value);
            }
            else if (_strokeColor.HasValue)
            {
                border.SetStroke((int)DisplayExtensions.DpToPixels(2f), _strokeColor.Value);
            }

            digitalCardLayout.Background = border;
        }

        /// <summary>
        /// Sets the cover logo according to the priority.
        /// </summary>
        private void SetProductType(Priority priority)
        {
            var imageView = FindViewById<ImageView>(_membershipCoverPictureId);
            if (imageView == null)
            {
                return;
            }

            // Lowest and Low show the outlined (blue) logo; every other priority shows the plain
            // white one.
            if (priority == Priority.Lowest || priority == Priority.Low)
            {
                imageView.SetImageBitmap(_blueDigitalCoverLogo.Value);
                return;
            }

            imageView.SetImageBitmap(_whiteDigitalCoverLogo.Value);
        }

        /// <summary>
        /// Creates the name layout
        /// </summary>
        private AutoSizeTextView2 CreateNameLayout(int? suffix, string name, Color colorId)
        {
            // The suffix goes into Value, separate from the name text; empty rows pass a null
            // suffix.
            return new AutoSizeTextView2(Context)
            {
                FontFamily = ResourceStrings.GetString(2917),
                Value = suffix,
                Text = name,
                TextColor = colorId
            };
        }

        /// <summary>
        /// Gets the text colour for the priority
        /// </summary>
        private Color GetTextColor(Priority priority)
        {
            // Primary colour by default; only Normal and High switch to the secondary text colour.
            var textColor = _primaryColor.Value;
            switch (priority)
            {
                case Priority.Normal:
                case Priority.High:
                    textColor = _secondaryTextColor.Value;
                    break;
                case Priority.Lowest:
                case Priority.Low:
                case Priority.Highest:
                    textColor = _primaryColor.Value;
                    break;
            }

            return textColor;
        }

        #endregion

        #region Content Description

        /// <summary>
        /// Refresh the card description for the AccessibilityService
        /// </summary>
        private void RefreshContentDescription()
        {
            // Builds one spoken description from the visible state, one item per line, and
            // replaces ContentDescription at the end.
            var stringBuilder = new StringBuilder();
            var context = Context ?? Application.Context;
            // A hidden membership number, for example one cleared because Details had no
            // MembershipId, is left out of the spoken text.
            if (IsMembershipNumberVisible)
            {
                // MembershipNumber parses the label text back to a number, so this uses whatever
                // the label shows. Joining the characters with a separator makes the digits read
                // one by one.
                var primaryNumber = MembershipNumber.ToString(ResourceStrings.GetString(2928));
                primaryNumber = string.Join(ResourceStrings.GetString(2937), primaryNumber.ToCharArray());
                var format = string.Format(context.GetString(2131951774), primaryNumber);
                stringBuilder.Append(format);
                stringBuilder.AppendLine();
            }

            var productNameView = FindViewById<FittingTextView2>(_membershipNameId);
            if (productNameView != null && !string.IsNullOrEmpty(productNameView.Text))
            {
                stringBuilder.Append(productNameView.Text);
                stringBuilder.AppendLine();
            }

            // Reads the status label text as currently set by SetLogoType, so the description
            // follows the priority.
            var statusLabelView = FindViewById<TextView>(_statusLabelId);
            if (statusLabelView != null && !string.IsNullOrEmpty(statusLabelView.Text))
            {
                var statusLabel = string.Format(context.GetString(2131952773), statusLabelView.Text);
                stringBuilder.Append(statusLabel);
                stringBuilder.AppendLine();
            }

            // Both parts must be non-empty; a label without a number, or a number without a label,
            // is not spoken.
            if (!string.IsNullOrEmpty(SecondaryLabel) && !string.IsNullOrEmpty(SecondaryNumber))
            {
                stringBuilder.Append($"{SecondaryLabel}{ResourceStrings.GetString(2943)}{SecondaryNumber}");
                stringBuilder.AppendLine();
            }

            // A blank line separates the card details from the list of names.
            stringBuilder.AppendLine();

            // Reads the full list, not the pages, so names beyond the 14 shown in the flipper are
            // still spoken, each with its suffix read digit by digit.
            if (DigitalCardNameList != null)
            {
                foreach (var digitalCardNameData in DigitalCardNameList)
                {
                    var suffix = digitalCardNameData.Suffix;
                    var numberDetails = suffix.ToString(ResourceStrings.GetString(2946));
                    numberDetails = string.Join(ResourceStrings.GetString(2937), numberDetails.ToCharArray());
                    var format = string.Format(context.GetString(2131952754), digitalCardNameData.Name, numberDetails);
                    stringBuilder.Append(format);
                    stringBuilder.AppendLine();
                }
            }

            // Unselected cards get an extra string at the end; the Selected setter refreshes this
            // text when the state changes.
            if (!Selected)
            {
                stringBuilder.Append(context.GetString(2131953590));
            }

            ContentDescription = stringBuilder.ToString();
        }

        #endregion

        #region Listeners

        /// <summary>
        /// Triggered when the flipper is clicked
        /// </summary>
        private void OnClicked(object sender, EventArgs e)
        {
            if (!(sender is ViewFlipper flipper))
            {
                return;
            }

            // A click stops automatic paging before moving on, so the card stays on the page the
            // user chose until flipping is started again.
            flipper.StopFlipping();
            // ShowNext wraps from the last page back to the first, and its animations end in
            // OnAllAnimationsCompleted.
            flipper.ShowNext();
        }

        /// <summary>
        /// Triggered when the transition animation has ended
        /// </summary>
        private void OnAllAnimationsCompleted(object sender, Animation.AnimationEndEventArgs e)
        {
            var membershipTransitionView = FindViewById<ViewFlipper>(_membershipFlipperId);
            var progressBar = FindViewById<ProgressBar>(_membershipStatusProgressId);
            // Either view can be missing, for example after teardown; then the progress bar is
            // left as it is.
            if (membershipTransitionView == null || progressBar == null)
            {
                return;
            }

            // The page count is the maximum and the shown page plus one is the progress. For
            // example, the second of 2 pages gives 2 of 2, and a wrap back to the first gives 1 of
            // 2.
            progressBar.Max = membershipTransitionView.ChildCount;
            var position = membershipTransitionView.DisplayedChild;
            progressBar.SetProgress(position + 1, true);
        }

        #endregion
    }
}
