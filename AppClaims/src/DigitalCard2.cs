/*
 * Builds and drives a self-contained Android card view. The card shows a logo, a product name, a
 * shimmering heading, a zero-padded membership number, a secondary label/value line and a paged
 * carousel of name/number entries with a progress bar. The whole child tree is created once in
 * code from the constructor, and each child's runtime-generated id is kept in a field. All later
 * updates find their child through those ids. Assigning `Data` pushes each value through private
 * property setters, which refresh the affected views and rebuild the spoken `ContentDescription`.
 * `CoverType` selects the colours, background, stroke, logo and heading text as one set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.AccessibilityServices;
using Android.Content;
using Android.Content.Res;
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
using Resource = Bravavel.Mobile.MyBravavel.Droid.Resource;
using Orientation = Android.Widget.Orientation;
using Application = Android.App.Application;

namespace App.Claims
{
    [global::Android.Runtime.Register("bravavel/mobile/mybupa/droid/controls/digitalcard/DigitalCard")]
    public class DigitalCard2 : FrameLayout
    {
        public const float ArtworkRatio = 0.34042552f;
        private const string FedraRegular = "sans-serif";
        /// <summary>
        /// Lazy so the bitmaps are decoded only when first used. The padded variant is the one used
        /// for the default and Outlined styles.
        /// </summary>
        private readonly Lazy<Bitmap> _whiteBravavelLogo;
        private readonly Lazy<Bitmap> _blueBravavelLogo;
        /// <summary>
        /// Each colour is read from resources on first access. Constructing the view therefore does
        /// not touch these colours until a style needs them.
        /// </summary>
        private readonly Lazy<Color> _defaultColour;
        private readonly Lazy<Color> _brandColour;
        private readonly Lazy<Color> _mutedColour;
        private readonly Lazy<Color> _dividerColour;
        private readonly Lazy<Color> _accentColour;
        private readonly Lazy<Color> _highlightColour;
        private readonly Lazy<Color> _shadowColour;
        private readonly Lazy<Color> _borderColour;
        /// <summary>
        /// Colour stops and their positions for the heading shimmer, loaded from two typed-array
        /// resources. The two arrays are passed together to `SetShimmerColors`.
        /// </summary>
        private readonly Lazy<int[]> _controlPointIndicatorColours;
        private readonly Lazy<float[]> _controlPointIndicatorAngles;

        /// <summary>
        /// Read from the first attribute of the `DigitalCard` styleable. When true, `OnMeasure`
        /// keeps the width-derived height and never shrinks the card to fit a smaller parent
        /// height.
        /// </summary>
        private bool _addDebugBorder;
        /// <summary>
        /// These child ids are generated at runtime in `CreateLayoutView`. Every later lookup goes
        /// through `FindViewById` with one of them, so an id still zero finds nothing and the
        /// update is skipped.
        /// </summary>
        private int _containerId;
        private int _logoId;
        private int _subTitleTextId;
        private int _headingTextId;
        private int _flipperId;
        private int _memberSinceTextId;
        private int _descriptionId;
        private int _progressBarId;
        /// <summary>
        /// Backing store for `Suffixes`. Reference equality decides whether the carousel is
        /// rebuilt.
        /// </summary>
        private IList<NameWithSuffix> _benefitProviders;
        /// <summary>
        /// Backing store for `SecondaryValue`.
        /// </summary>
        private string _subTitleText;
        /// <summary>
        /// Backing store for `SecondaryLabel`.
        /// </summary>
        private string _pointsText;
        private CardStyle _coverType;
        private DigitalCard3 _data;
        /// <summary>
        /// Optional extra border. `UpdateBackground` draws it only for styles that do not already
        /// get their own stroke.
        /// </summary>
        private Color? _strokeColor;
        /// <summary>
        /// Makes `Dispose` run its cleanup at most once.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Loads the card logo, optionally padded with a coloured border
        /// </summary>
        private static Bitmap GetCardsLogo(bool addPadding)
        {
            // Decodes a new bitmap on each call. Each Lazy field therefore owns its own instance,
            // and `Dispose` releases both.
            Bitmap image = BitmapFactory.DecodeResource(Application.Context.Resources, Resource.Drawable.logo);

            if (addPadding)
            {
                // A 1.5 dp border converted to pixels, so the padding looks the same on screens of
                // different density.
                int strokeWidth = (int)DensityExtensions.ToPixels(1.5);

                Color strokeColor =
                    new Color(AndroidX.Core.Content.ContextCompat.GetColor(Application.Context, 2131100795));

                image = BitmapExtensions.AddColoredPadding(image, strokeWidth, strokeColor);
            }

            return image;
        }

        private static Color GetColor(int colourId) =>
            DisplayExtensions.GetColor(Application.Context, colourId);

        private static int[] LoadStopColors()
        {
            // If `Resources` is null, `typedArray` is null. The loop test then compares against a
            // null length and is false, so an empty array is returned.
            var typedArray = Application.Context.Resources?.ObtainTypedArray(2130903049);
            var colours = new List<int>();

            for (var index = 0; index < typedArray?.Length(); index++)
            {
                // An entry that cannot be read as a colour falls back to opaque black. Each value
                // is stored as a packed ARGB int.
                colours.Add(typedArray.GetColor(index, Color.Black.ToArgb()).ToArgb());
            }

            return colours.ToArray();
        }

        private static float[] LoadStopOffsets()
        {
            // Same pattern as `LoadStopColors`. Missing resources give an empty array, and
            // unreadable entries become 0f.
            var typedArray = Application.Context.Resources?.ObtainTypedArray(2130903050);
            var offsets = new List<float>();

            for (var index = 0; index < typedArray?.Length(); index++)
            {
                offsets.Add(typedArray.GetFloat(index, 0f));
            }

            return offsets.ToArray();
        }

        /// <summary>
        /// Code-only constructor. It chains down to the three-argument constructor with no
        /// attributes and no default style.
        /// </summary>
        public DigitalCard2(Context context) : this(context, null)
        {
        }

        public DigitalCard2(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        /// <summary>
        /// Sets up the lazy resources before `SetupViews`, because building the child views reads
        /// the card colours and shimmer stops.
        /// </summary>
        public DigitalCard2(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            _whiteBravavelLogo = new Lazy<Bitmap>(() => GetCardsLogo(false));
            _blueBravavelLogo = new Lazy<Bitmap>(() => GetCardsLogo(true));
            _defaultColour = new Lazy<Color>(() => GetColor(Android.Resource.Color.Transparent));
            _brandColour = new Lazy<Color>(() => GetColor(2131100795));
            _mutedColour = new Lazy<Color>(() => GetColor(2131099872));
            _dividerColour = new Lazy<Color>(() => GetColor(2131099706));
            _accentColour = new Lazy<Color>(() => GetColor(2131100764));
            _highlightColour = new Lazy<Color>(() => GetColor(2131099732));
            _shadowColour = new Lazy<Color>(() => GetColor(2131099873));
            _borderColour = new Lazy<Color>(() => GetColor(2131100765));
            _controlPointIndicatorColours = new Lazy<int[]>(() => LoadStopColors());
            _controlPointIndicatorAngles = new Lazy<float[]>(() => LoadStopOffsets());

            SetupViews(attrs);
        }

        /// <summary>
        /// Used when the Java peer is wrapped from native code. No XML attributes are available
        /// here, so the debug-border flag stays false.
        /// </summary>
        protected DigitalCard2(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            _whiteBravavelLogo = new Lazy<Bitmap>(() => GetCardsLogo(false));
            _blueBravavelLogo = new Lazy<Bitmap>(() => GetCardsLogo(true));
            _defaultColour = new Lazy<Color>(() => GetColor(Android.Resource.Color.Transparent));
            _brandColour = new Lazy<Color>(() => GetColor(2131100795));
            _mutedColour = new Lazy<Color>(() => GetColor(2131099872));
            _dividerColour = new Lazy<Color>(() => GetColor(2131099706));
            _accentColour = new Lazy<Color>(() => GetColor(2131100764));
            _highlightColour = new Lazy<Color>(() => GetColor(2131099732));
            _shadowColour = new Lazy<Color>(() => GetColor(2131099873));
            _borderColour = new Lazy<Color>(() => GetColor(2131100765));
            _controlPointIndicatorColours = new Lazy<int[]>(() => LoadStopColors());
            _controlPointIndicatorAngles = new Lazy<float[]>(() => LoadStopOffsets());

            SetupViews(null);
        }

        /// <summary>
        /// Holds the last assigned card data object.
        /// </summary>
        public DigitalCard3 Data
        {
            get => _data;
            set
            {
                // An equal value leaves the view alone. Otherwise every derived property below is
                // reassigned, and each setter refreshes its own view.
                if (_data?.Equals(value) == true)
                {
                    return;
                }

                _data = value;

                // A missing membership id is shown as eighteen zeros. `HasMembershipId` then hides
                // that text while keeping its space.
                MembershipId = value?.MembershipId ?? 0;
                HasMembershipId = value?.MembershipId != null;
                Suffixes = value?.Suffixes;
                SecondaryLabel = value?.SecondaryLabel;
                SecondaryValue = value?.SecondaryValue;
                // Null data resets the style to the enum default, which rebuilds colours,
                // background, heading and logo.
                CoverType = value != null ? CategoryExtensions.ToCategory(value.CoverType) : default(CardStyle);
                // Assigned last, so the final `UpdateContentDescription` call sees every other
                // field already updated.
                ProductName = value?.ProductName;
            }
        }

        /// <summary>
        /// Reports false whenever there is no flipper or it holds a single page, even if its
        /// flipping flag is set.
        /// </summary>
        public bool IsCarouselFlipping
        {
            get
            {
                var flipper = FindViewById<ViewFlipper>(_flipperId);
                if (flipper == null || flipper.ChildCount <= 1)
                {
                    return false;
                }

                return flipper.IsFlipping;
            }
        }

        /// <summary>
        /// Changing the stroke re-applies the current style. That rebuilds the background drawable
        /// so the new stroke takes effect.
        /// </summary>
        public Color? StrokeColor
        {
            get => _strokeColor;
            set
            {
                if (_strokeColor == value)
                {
                    return;
                }

                _strokeColor = value;
                SetCoverType(CoverType);
            }
        }

        /// <summary>
        /// Overridden so a change in selection rebuilds the content description. That description
        /// ends with an extra phrase while the card is not selected.
        /// </summary>
        public override bool Selected
        {
            get => base.Selected;

            set
            {
                if (Selected == value)
                {
                    return;
                }

                base.Selected = value;
                UpdateContentDescription();
            }
        }

        /// <summary>
        /// The value is read back from the displayed text rather than stored. A missing view or
        /// unparsable text gives 0.
        /// </summary>
        private long MembershipId
        {
            get
            {
                var memberSinceView = FindViewById<AutoSizeTextView>(_memberSinceTextId);

                if (memberSinceView == null
                    || !long.TryParse(memberSinceView.Text, out long memberSince))
                {
                    return 0L;
                }

                return memberSince;
            }

            set
            {
                var memberSinceView = FindViewById<AutoSizeTextView>(_memberSinceTextId);
                // Example: 42 becomes "000000000000000042".
                var memberSinceText = value.ToString("D18"); // Fill with 0's to 18 places

                if (memberSinceView != null)
                {
                    memberSinceView.Text = memberSinceText;
                }

                UpdateContentDescription();
            }
        }

        /// <summary>
        /// Assigning a different list object clears and rebuilds every carousel page.
        /// </summary>
        private IList<NameWithSuffix> Suffixes
        {
            get => _benefitProviders;

            set
            {
                if (Equals(_benefitProviders, value))
                {
                    return;
                }

                _benefitProviders = value;
                ReloadCarouselContents();
                UpdateContentDescription();
            }
        }

        /// <summary>
        /// Shown after `SecondaryLabel`, separated by two spaces, in the bottom-right text view.
        /// </summary>
        private string SecondaryValue
        {
            get => _subTitleText;

            set
            {
                if (_subTitleText == value)
                {
                    return;
                }

                _subTitleText = value;
                ReConfigureViewsForChanges();
                UpdateContentDescription();
            }
        }

        /// <summary>
        /// Paired with `SecondaryValue`. The description includes the pair only when both are
        /// non-empty.
        /// </summary>
        private string SecondaryLabel
        {
            get => _pointsText;

            set
            {
                if (_pointsText == value)
                {
                    return;
                }

                _pointsText = value;
                ReConfigureViewsForChanges();
                UpdateContentDescription();
            }
        }

        /// <summary>
        /// Visibility of the number view doubles as the stored flag. Invisible rather than Gone
        /// keeps the layout space when the id is absent.
        /// </summary>
        private bool HasMembershipId
        {
            get
            {
                var memberSinceView = FindViewById(_memberSinceTextId);
                if (memberSinceView == null)
                {
                    return false;
                }

                return memberSinceView.Visibility == ViewStates.Visible;
            }

            set
            {
                var memberSinceView = FindViewById(_memberSinceTextId);
                if (memberSinceView == null)
                {
                    return;
                }

                memberSinceView.Visibility = value ? ViewStates.Visible : ViewStates.Invisible;
                UpdateContentDescription();
            }
        }

        /// <summary>
        /// The setter always runs the full `SetCoverType` refresh, with no equality check.
        /// </summary>
        private CardStyle CoverType
        {
            get => _coverType;
            set => SetCoverType(value);
        }

        /// <summary>
        /// Write-only. The value lives in the product name view's `FittingText`, which
        /// `UpdateContentDescription` reads back.
        /// </summary>
        private string ProductName
        {
            set
            {
                ChangeProductName(value);
                UpdateContentDescription();
            }
        }

        /// <summary>
        /// The heading shimmer starts whatever the argument. Page flipping starts only when
        /// `isEnabled` is true, and then only if `StartFlipping` allows it.
        /// </summary>
        public void SetFlippingEnabled(bool isEnabled)
        {
            var headingView = FindViewById<ShimmerTextView>(_headingTextId);
            if (headingView != null)
            {
                headingView.StartShimmer();
            }

            if (isEnabled)
            {
                StartFlipping();
            }
        }

        /// <summary>
        /// Stops both the heading shimmer and the carousel, undoing `SetFlippingEnabled`.
        /// </summary>
        public void PauseFlipping()
        {
            var headingView = FindViewById<ShimmerTextView>(_headingTextId);
            if (headingView != null)
            {
                headingView.StopShimmer();
            }

            StopFlipping();
        }

        /// <summary>
        /// Auto-advance is pointless with one page or none.
        /// </summary>
        public void StartFlipping()
        {
            var flipper = FindViewById<ViewFlipper>(_flipperId);
            if (flipper == null || flipper.ChildCount <= 1)
                return;

            var context = Context;
            var accessibilityManager = context == null
                ? null
                : context.GetSystemService(Context.AccessibilityService).JavaCast<AccessibilityManager>();
            // While any spoken-feedback accessibility service is enabled, such as a screen reader,
            // the carousel is not auto-advanced. Pages then change only when the user taps.
            if (accessibilityManager != null && accessibilityManager.IsEnabled)
            {
                var enabledServices = accessibilityManager.GetEnabledAccessibilityServiceList(FeedbackFlags.Spoken);
                if (enabledServices?.Any() == true)
                    return;
            }

            flipper.StartFlipping();
        }

        public void StopFlipping()
        {
            var flipper = FindViewById<ViewFlipper>(_flipperId);
            if (flipper == null)
            {
                return;
            }

            flipper.StopFlipping();
        }

        /// <summary>
        /// With both animations cleared, later page changes happen without sliding.
        /// `OnAnimationEnd`, which is attached to those animation objects, no longer updates the
        /// progress bar.
        /// </summary>
        public void ResetAnimations()
        {
            var flipper = FindViewById<ViewFlipper>(_flipperId);
            if (flipper == null)
            {
                return;
            }

            flipper.InAnimation = null;
            flipper.OutAnimation = null;
            // Reset back to the main view
            flipper.DisplayedChild = 0;
        }

        /// <summary>
        /// The card height is 0.6306 of the width. Example: width 1000 px gives height 631. If the
        /// parent's height is bounded at 500, the card becomes 793 × 500 instead, so it fits while
        /// keeping the ratio.
        /// </summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var width = MeasureSpec.GetSize(widthMeasureSpec);

            var parentHeight = MeasureSpec.GetSize(heightMeasureSpec);

            var calculatedWidth = Convert.ToInt32(width * 0.6306f);

            int newWidth, newHeight;

            // An unspecified height mode means the parent gives no height to respect. The debug
            // flag also disables the fit-to-height branch.
            if (!_addDebugBorder && MeasureSpec.GetMode(heightMeasureSpec) != MeasureSpecMode.Unspecified
                && calculatedWidth > parentHeight)
            {
                newWidth = Convert.ToInt32(parentHeight / 0.6306f);
                newHeight = parentHeight;
            }
            else
            {
                newWidth = width;
                newHeight = calculatedWidth;
            }

            // Text metrics scale with the final height. For a 500 px card: height limit 100,
            // minimum height 53 and base text size 37, each truncated to an int.
            if (_subTitleTextId != 0)
            {
                var productNameView = FindViewById<FittingTextView2>(_subTitleTextId);

                if (productNameView != null)
                {
                    var heightLimit = newHeight * 0.2016f;
                    var minimumHeight = newHeight * 0.1063f;
                    var baseTextSize = newHeight * 0.07446808f;

                    productNameView.BaseTextSize = (int)baseTextSize;
                    productNameView.HeightLimit = (int)heightLimit;
                    productNameView.MinimumHeight = (int)minimumHeight;
                }
            }

            // For a 500 px card the heading gets a 10 px top margin and a text size of about 29.3
            // px.
            if (_headingTextId != 0)
            {
                TextView headingView = FindViewById<ShimmerTextView>(_headingTextId);

                if (headingView?.LayoutParameters is ConstraintLayout.LayoutParams layoutParams)
                {
                    layoutParams.TopMargin = (int)(newHeight * 0.0212f);
                }

                // Calc the heading size in relation to the height of the card.
                var descriptionTextSize = newHeight * 0.05851064f;
                headingView?.SetTextSize(ComplexUnitType.Px, descriptionTextSize);
            }

            // Both dimensions are forced to Exactly, so the children are measured against the
            // computed card size and not the parent's offer.
            base.OnMeasure(MeasureSpec.MakeMeasureSpec(newWidth, MeasureSpecMode.Exactly),
                MeasureSpec.MakeMeasureSpec(newHeight, MeasureSpecMode.Exactly));
            PostInvalidate();
        }

        /// <summary>
        /// Detaches the click and animation-end handlers before the base dispose, then releases
        /// both logo bitmaps.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            disposed = true;

            try
            {
                // The Java peer may already be gone during teardown. The resulting
                // ObjectDisposedException is caught so disposal can continue.
                var flipper = FindViewById<ViewFlipper>(_flipperId);
                if (flipper != null)
                {
                    flipper.Click -= OnCardFlipperClick;

                    if (flipper.InAnimation != null)
                    {
                        flipper.InAnimation.AnimationEnd -= OnAnimationEnd;
                    }

                    if (flipper.OutAnimation != null)
                    {
                        flipper.OutAnimation.AnimationEnd -= OnAnimationEnd;
                    }
                }
            }
            catch (ObjectDisposedException)
            {
                // Swallow exception
            }

            _whiteBravavelLogo.Value.Dispose();
            _blueBravavelLogo.Value.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// The debug-border flag must be read before measuring. The layout is then built and given
        /// the background for the current, still default, style.
        /// </summary>
        private void SetupViews(IAttributeSet attrs)
        {
            if (attrs != null)
            {
                using var attributes = Resources?.ObtainAttributes(attrs, Resource.Styleable.DigitalCard);
                if (attributes != null)
                {
                    try
                    {
                        _addDebugBorder = attributes.GetBoolean(0, false);
                    }
                    finally
                    {
                        // The typed array is recycled in `finally`, so it is returned even if
                        // reading the attribute throws.
                        attributes.Recycle();
                    }
                }
            }

            CreateLayoutView();
            UpdateBackground(CoverType);
        }

        /// <summary>
        /// The card is focusable as a single unit so accessibility focus lands on it and reads the
        /// combined `ContentDescription`.
        /// </summary>
        private void CreateLayoutView()
        {
            Focusable = true;
            FocusableInTouchMode = false;

            _containerId = ViewCompat.GenerateViewId();
            // The root `ConstraintLayout` fills the card. Its id is what the style and colour
            // updates look up.
            var layout = new ConstraintLayout(Context ?? Application.Context) { Id = this._containerId };

            AddView(layout, new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));

            // Vertical guides at 5.6 % and 94.4 % of the width form the left and right margins.
            // Horizontal guides at 8.5 %, 9.5 % and 91.5 % of the height set the top and bottom
            // anchors.
            var guideTextContainerLeft = new Guideline(Context)
            {
                Id = ViewCompat.GenerateViewId()
            };
            var layoutParamsGuideTextContainerLeft = new ConstraintLayout.LayoutParams(
                ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
            {
                Orientation = ConstraintLayout.LayoutParams.Vertical,
                GuidePercent = 0.056f
            };

            var guideVertical = new Guideline(Context)
            {
                Id = ViewCompat.GenerateViewId()
            };
            var layoutParamsGuideVertical = new ConstraintLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent,
                ViewGroup.LayoutParams.WrapContent)
            {
                Orientation = ConstraintLayout.LayoutParams.Vertical,
                GuidePercent = 0.944f
            };

            var guideProductNameTop = new Guideline(Context)
            {
                Id = ViewCompat.GenerateViewId()
            };
            var layoutParamsGuideProductNameTop = new ConstraintLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent,
                ViewGroup.LayoutParams.WrapContent)
            {
                Orientation = ConstraintLayout.LayoutParams.Horizontal,
                GuidePercent = 0.085f
            };

            var guideTextContainerTop = new Guideline(Context)
            {
                Id = ViewCompat.GenerateViewId()
            };
            var layoutParamsGuideTextContainerTop = new ConstraintLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent,
                ViewGroup.LayoutParams.WrapContent)
            {
                Orientation = ConstraintLayout.LayoutParams.Horizontal,
                GuidePercent = 0.915f
            };

            var guideHorizontal = new Guideline(Context)
            {
                Id = ViewCompat.GenerateViewId()
            };
            var layoutParamsGuideHorizontal = new ConstraintLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent,
                ViewGroup.LayoutParams.WrapContent)
            {
                Orientation = ConstraintLayout.LayoutParams.Horizontal,
                GuidePercent = 0.095f
            };

            // The guides are added before the content that references their ids.
            layout.AddView(guideTextContainerLeft, layoutParamsGuideTextContainerLeft);
            layout.AddView(guideVertical, layoutParamsGuideVertical);
            layout.AddView(guideProductNameTop, layoutParamsGuideProductNameTop);
            layout.AddView(guideTextContainerTop, layoutParamsGuideTextContainerTop);
            layout.AddView(guideHorizontal, layoutParamsGuideHorizontal);

            // The logo sits at the 9.5 % top guide and the right margin. The product name and
            // heading start at the 8.5 % guide on the left margin.
            AddBravavelLogo(layout, guideHorizontal.Id, guideVertical.Id);
            AddMembershipHeadingTextView(layout, guideProductNameTop.Id, guideTextContainerLeft.Id);
            // The membership number block and the carousel both rest on the 91.5 % guide, on
            // opposite sides.
            AddMembershipNumberLayout(layout, guideTextContainerTop.Id, guideVertical.Id);
            AddOfferViewFlipperView(layout, guideTextContainerTop.Id, guideTextContainerLeft.Id);
        }

        private void AddBravavelLogo(IViewManager layout, int topMarginId, int rightMarginId)
        {
            // The card starts with the padded logo, matching what `UpdateLogo` picks for the
            // default style.
            _logoId = ViewCompat.GenerateViewId();

            var imageView = new ImageView(Context) { Id = this._logoId };
            imageView.SetScaleType(ImageView.ScaleType.FitCenter);
            imageView.SetImageBitmap(_blueBravavelLogo.Value);

            // A size of zero means match constraints. The height is 20.9 % of the card, and ratio
            // "h,1" keeps the box square; FitCenter scales the bitmap inside it.
            var layoutParams = new ConstraintLayout.LayoutParams(0, 0)
            {
                TopToTop = topMarginId,
                RightToRight = rightMarginId,
                ConstrainedWidth = true,
                ConstrainedHeight = true,
                MatchConstraintPercentHeight = 0.209f,
                DimensionRatio = "h,1"
            };
            layout.AddView(imageView, layoutParams);
        }

        private void AddMembershipHeadingTextView(IViewManager layout, int topMarginId, int leftMarginId)
        {
            // `Data` is still null while the constructor builds views, so the product name starts
            // empty until `Data` is assigned.
            _subTitleTextId = ViewCompat.GenerateViewId();

            Typeface medium = Typeface.Create("sans-serif", TypefaceStyle.Bold);

            // Limited to two lines. `OnMeasure` later sets its text size and height bounds from
            // the card height.
            var productNameView = new FittingTextView2(Context ?? Application.Context)
            {
                Id = this._subTitleTextId,
                FittingText = Data?.ProductName,
                LineLimit = 2
            };
            productNameView.SetTypeface(medium, TypefaceStyle.Normal);
            productNameView.SetTextColor(GetCardColour(CoverType));
            productNameView.SetIncludeFontPadding(true);

            _headingTextId = ViewCompat.GenerateViewId();

            var memberHeadingTextView = new ShimmerTextView(Context)
            {
                Id = _headingTextId
            };
            memberHeadingTextView.Text = Context?.GetString(2131953528);
            memberHeadingTextView.Gravity = GravityFlags.Top;
            // Elevated and Tinted cards get the shimmer at half strength, matching
            // `UpdateHeadingView`.
            var alpha = (CoverType == CardStyle.Elevated || CoverType == CardStyle.Tinted) ? 0.5f : 1f;
            memberHeadingTextView.SetShimmerColors(_controlPointIndicatorColours.Value, _controlPointIndicatorAngles.Value, alpha);

            Typeface regular = Typeface.Create("sans-serif", TypefaceStyle.Normal);
            memberHeadingTextView.SetTypeface(regular, TypefaceStyle.Normal);
            memberHeadingTextView.SetTextColor(GetCardColour(CoverType));
            memberHeadingTextView.SetIncludeFontPadding(false);
            memberHeadingTextView.Gravity = GravityFlags.Top;

            // Both text views take 59.3 % of the card width from the left margin. The heading is
            // chained directly below the product name.
            var productNameLayout = new ConstraintLayout.LayoutParams(0, 0)
            {
                LeftToLeft = leftMarginId,
                TopToBottom = topMarginId,
                ConstrainedHeight = true,
                ConstrainedWidth = true,
                MatchConstraintPercentWidth = 0.593f
            };
            layout.AddView(productNameView, productNameLayout);

            layout.AddView(memberHeadingTextView, new ConstraintLayout.LayoutParams(0, ConstraintLayout.LayoutParams.WrapContent)
            {
                LeftToLeft = leftMarginId,
                TopToBottom = this._subTitleTextId,
                ConstrainedHeight = true,
                ConstrainedWidth = true,
                MatchConstraintPercentWidth = 0.593f,
            });
        }

        /// <summary>
        /// Builds the lower-right block: the label/value line on the bottom guide and the
        /// membership number stacked on top of it.
        /// </summary>
        private void AddMembershipNumberLayout(IViewManager layout, int bottomMarginId, int rightMarginId)
        {
            _descriptionId = ViewCompat.GenerateViewId();

            // The label and value are joined with two spaces, the same format
            // `ReConfigureViewsForChanges` uses.
            var memberSinceViewReplica = new AutoSizeTextView(Context)
            {
                Id = _descriptionId,
                Text = SecondaryLabel + "  " + SecondaryValue,
                TextColor = GetCardColour(CoverType),
                FontTypeface = Typeface.DefaultBold,
            };
            memberSinceViewReplica.SetForegroundGravity(GravityFlags.Bottom);

            // 25.3 % of the width and 5.8 % of the height, anchored to the right margin and the
            // 91.5 % guide.
            var memberSinceViewLayout = new ConstraintLayout.LayoutParams(0, 0)
            {
                ConstrainedWidth = true,
                ConstrainedHeight = true,
                RightToRight = rightMarginId,
                BottomToBottom = bottomMarginId,
                MatchConstraintPercentWidth = 0.253f,
                MatchConstraintPercentHeight = 0.058f
            };

            layout.AddView(memberSinceViewReplica, memberSinceViewLayout);

            _memberSinceTextId = ViewCompat.GenerateViewId();

            var memberSinceView = new AutoSizeTextView(Context)
            {
                Id = _memberSinceTextId,
                TextColor = GetCardColour(CoverType),
                FontTypeface = Typeface.DefaultBold,
            };
            memberSinceView.SetForegroundGravity(GravityFlags.Top);

            // Positioned relative to the label/value view: right edges aligned and sitting just
            // above it. It takes 20.9 % of the width and 12.7 % of the height.
            var memberSinceDescriptionViewLayout = new ConstraintLayout.LayoutParams(0, 0)
            {
                ConstrainedWidth = true,
                ConstrainedHeight = true,
                RightToRight = memberSinceViewReplica.Id,
                BottomToTop = memberSinceViewReplica.Id,
                MatchConstraintPercentWidth = 0.209f,
                MatchConstraintPercentHeight = 0.127f
            };

            layout.AddView(memberSinceView, memberSinceDescriptionViewLayout);
        }

        private void AddOfferViewFlipperView(IViewManager layout, int bottomMarginId, int leftMarginId)
        {
            _flipperId = ViewCompat.GenerateViewId();

            // `AutoStart` is false so pages do not advance until `StartFlipping` is called. The
            // interval between pages is 2000 ms.
            var flipper = new ViewFlipper(Context)
            {
                Id = _flipperId,
                AutoStart = false
            };
            flipper.SetFlipInterval(2000);
            flipper.SetInAnimation(Context ?? Application.Context, Android.Resource.Animation.SlideInLeft);
            flipper.SetOutAnimation(Context ?? Application.Context, Android.Resource.Animation.SlideOutRight);

            // Handle user clicks to manually advance the flipper
            flipper.Click += OnCardFlipperClick;

            // Create an active progress indicator for the carousel
            this._progressBarId = ViewCompat.GenerateViewId();
            var color = GetCardColour(CoverType);
            // A determinate horizontal bar tinted with the card's text colour. `OnAnimationEnd`
            // sets its maximum and progress.
            var progressBar = new ProgressBar(Context ?? Application.Context, null, Android.Resource.Style.WidgetProgressBarHorizontal)
            {
                Id = this._progressBarId,
                Progress = 0,
                Indeterminate = false,
                ProgressTintList = ColorStateList.ValueOf(color)
            };
            progressBar.ProgressBackgroundTintList = ColorStateList.ValueOf(DisplayExtensions.GetColor(Context ?? Application.Context, 2131100798));
            progressBar.ProgressDrawable = ContextCompat.GetDrawable(Context ?? Application.Context, Android.Resource.Drawable.ProgressHorizontal);

            // The same handler runs at the end of both the slide-in and slide-out animations, so
            // the bar is refreshed after each page change.
            if (flipper.InAnimation != null && flipper.OutAnimation != null)
            {
                flipper.InAnimation.AnimationEnd += OnAnimationEnd;
                flipper.OutAnimation.AnimationEnd += OnAnimationEnd;
            }

            // The vertical guide at 66.68 % of the width is the carousel's right edge. The
            // horizontal guide at 46.8 % of the height is its top.
            var verticalGuideline = new Guideline(Context ?? Application.Context)
            {
                Id = ViewCompat.GenerateViewId()
            };
            var verticalGuidelineLayoutParams = new ConstraintLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent,
                ViewGroup.LayoutParams.WrapContent)
            {
                Orientation = ConstraintLayout.LayoutParams.Vertical,
                GuidePercent = 0.6668f
            };
            layout.AddView(verticalGuideline, verticalGuidelineLayoutParams);

            var horizontalGuideline = new Guideline(Context ?? Application.Context)
            {
                Id = ViewCompat.GenerateViewId()
            };
            var horizontalGuidelineLayoutParams = new ConstraintLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent,
                ViewGroup.LayoutParams.WrapContent)
            {
                Orientation = ConstraintLayout.LayoutParams.Horizontal,
                GuidePercent = 0.468f
            };
            layout.AddView(horizontalGuideline, horizontalGuidelineLayoutParams);

            var barrier = new AndroidX.ConstraintLayout.Widget.Barrier(Context ?? Application.Context)
            {
                Id = ViewCompat.GenerateViewId()
            };
            var barrierConstraintLayoutParams = new ConstraintLayout.LayoutParams(0, 0)
            {
                LeftToLeft = leftMarginId,
                RightToLeft = verticalGuideline.Id
            };
            layout.AddView(barrier, barrierConstraintLayoutParams);

            var container = new FrameLayout(Context ?? Application.Context)
            {
                Id = ViewCompat.GenerateViewId()
            };

            // A 1 dp strip from the left margin to the 66.68 % guide, resting on the 91.5 % guide.
            // It holds the progress bar.
            var layoutParamsProgress =
                new ConstraintLayout.LayoutParams(0, 0)
                {
                    Height = DensityExtensions.ToPixels(1),
                    LeftToLeft = leftMarginId,
                    BottomToBottom = bottomMarginId,
                    TopMargin = 18,
                    GoneTopMargin = 0,
                    RightToLeft = verticalGuideline.Id
                };

            layout.AddView(container, layoutParamsProgress);

            var layoutParams = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent,
                ViewGroup.LayoutParams.MatchParent);
            container.AddView(progressBar, layoutParams);

            // The flipper fills the space between the 46.8 % guide and the top of the progress
            // strip.
            var layoutParamsTextFlipper = new ConstraintLayout.LayoutParams(0, 0)
            {
                TopToBottom = horizontalGuideline.Id,
                LeftToLeft = leftMarginId,
                BottomToTop = container.Id,
                RightToLeft = verticalGuideline.Id
            };

            layout.AddView(flipper, layoutParamsTextFlipper);

            // `Suffixes` is still null during construction, so no pages are added here. Pages are
            // added when `Suffixes` is assigned.
            PopulateNotificationView(flipper);
        }

        /// <summary>
        /// Takes at most 14 entries, sorted by `Suffix`, and chooses the page size from the count.
        /// With 13–14 entries a page holds 7, with 11–12 it holds 6, and with 10 or fewer it holds
        /// 5.
        /// </summary>
        private void PopulateNotificationView(IViewManager viewManager)
        {
            if (Suffixes == null || viewManager == null)
            {
                return;
            }

            var items = Suffixes.ToList();
            var itemList = items.OrderBy(p => p.Suffix).Take(14).ToArray();
            var maxColumns = 7;

            if (itemList.Length <= 12)
            {
                maxColumns = 6;
            }

            if (itemList.Length <= 10)
            {
                maxColumns = 5;
            }

            // Pages are the ceiling of count divided by page size. For example 11 entries at 6 per
            // page gives 2 pages, and 5 entries at 5 per page gives 1.
            var maxRows = itemList.Length > maxColumns ? (itemList.Length + maxColumns - 1) / maxColumns : 1;

            // Tapping to advance is enabled only when there is more than one page.
            if (viewManager is ViewFlipper flipper)
                flipper.Clickable = maxRows > 1;

            // Do not show progress bar if we don't have more than one page
            var progressBar = FindViewById(_progressBarId);
            if (progressBar != null)
                progressBar.Visibility = maxRows > 1 ? ViewStates.Visible : ViewStates.Gone;

            PopulateNotificationViewInternal(viewManager, maxRows, maxColumns, itemList);
        }

        /// <summary>
        /// Adds one vertical `LinearLayout` per page to the flipper, each filling the flipper. Its
        /// weight sum equals the page size so every entry gets an equal share.
        /// </summary>
        private void PopulateNotificationViewInternal(IViewManager viewManager, int maxRows, int maxColumns,
          IReadOnlyCollection<NameWithSuffix> itemList)
        {
            // Lay out rows
            for (var rowCount = 0; rowCount < maxRows; rowCount++)
            {
                var linearLayoutColumns = new LinearLayout(Context)
                {
                    Orientation = Orientation.Vertical,
                    WeightSum = maxColumns,
                    Id = ViewCompat.GenerateViewId(),
                };

                var linearLayoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent,
                    ViewGroup.LayoutParams.MatchParent);
                viewManager.AddView(linearLayoutColumns, linearLayoutParams);

                // Lay out columns
                PopulateNotificationViewInternal(rowCount, linearLayoutColumns, maxColumns, itemList);
            }
        }

        /// <summary>
        /// The entry index is page × page size + slot. On the first page a missing entry is
        /// skipped, while later pages fill missing slots with blank, transparent-text views.
        /// </summary>
        private void PopulateNotificationViewInternal(int rowCount, LinearLayout linearLayout, int maxColumns,
            IReadOnlyCollection<NameWithSuffix> itemList)
        {
            for (var columnCount = 0; columnCount < maxColumns; columnCount++)
            {
                var itemPosition = (rowCount * maxColumns) + columnCount;
                var item = itemList.ElementAtOrDefault(itemPosition);

                if (item == null && rowCount == 0)
                {
                    continue;
                }

                // Entries with no name use the transparent default colour, so their cell takes up
                // space but shows no text.
                var textColor = !string.IsNullOrEmpty(item?.Name) ? GetCardColour(CoverType) : _defaultColour.Value;

                var textView = CreateStandardTextView(item?.Suffix, item?.Name, textColor);

                var layoutParamsText = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent,
                    ViewGroup.LayoutParams.WrapContent)
                {
                    Weight = 1,
                    Gravity = GravityFlags.Start | GravityFlags.Bottom
                };

                linearLayout.AddView(textView, layoutParamsText);
                linearLayout.SetVerticalGravity(GravityFlags.Bottom);
            }

            // Only a list smaller than one page needs padding, and that only happens when there is
            // a single page.
            if (itemList.Count >= maxColumns)
            {
                return;
            }

            // Blank views are inserted at index 0 to push the real entries to the bottom. For
            // example, 3 entries on a 5-slot page get 2 blanks above them.
            var numberOfEmptySpacesRequired = maxColumns - itemList.Count;

            // Pad the empty spaces available
            for (var column = 0; column < numberOfEmptySpacesRequired; column++)
            {
                var descriptionView = CreateStandardTextView(null, string.Empty, _defaultColour.Value);

                var layoutParamsText = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent,
                    ViewGroup.LayoutParams.WrapContent)
                {
                    Weight = 1,
                    Gravity = GravityFlags.Start | GravityFlags.Bottom
                };
                linearLayout.AddView(descriptionView, 0, layoutParamsText);
            }
        }

        /// <summary>
        /// Clearing first is required because `PopulateNotificationView` only appends pages.
        /// Without it, old pages would stay alongside the new ones.
        /// </summary>
        private void ReloadCarouselContents()
        {
            var flipper = FindViewById<ViewFlipper>(_flipperId);

            flipper?.RemoveAllViews();

            PopulateNotificationView(flipper);
        }

        private void ReConfigureViewsForChanges()
        {
            var subtleView = FindViewById<AutoSizeTextView>(_descriptionId);
            if (subtleView == null)
            {
                return;
            }

            subtleView.Text = SecondaryLabel + "  " + SecondaryValue;
        }

        /// <summary>
        /// Stores the style first, because the steps below and later lookups of `CoverType` rely on
        /// it. It then refreshes text colours, background, heading and logo together.
        /// </summary>
        private void SetCoverType(CardStyle coverState)
        {
            _coverType = coverState;

            UpdateTextColours(coverState);
            UpdateBackground(coverState);
            UpdateHeadingView(coverState);
            UpdateLogo(coverState);
        }

        private void UpdateTextColours(CardStyle coverState)
        {
            var constraintLayout = FindViewById<ConstraintLayout>(_containerId);
            if (constraintLayout == null)
            {
                return;
            }

            var textColour = GetCardColour(coverState);
            ModifyTextColour(constraintLayout, textColour);
        }

        /// <summary>
        /// Walks the tree recursively and checks each child's type in order, so the first matching
        /// branch wins. Nested groups such as the flipper's pages are descended into, so carousel
        /// entries are recoloured too.
        /// </summary>
        private void ModifyTextColour(ViewGroup viewGroup, Color textColour)
        {
            if (viewGroup == null)
            {
                return;
            }

            int viewGroupChildCount = viewGroup.ChildCount;
            for (var childCount = 0; childCount < viewGroupChildCount; childCount++)
            {
                View viewGroupChild = viewGroup.GetChildAt(childCount);

                if (viewGroupChild is TextView textView)
                {
                    textView.SetTextColor(textColour);
                }
                else if (viewGroupChild is AutoSizeTextView2 rowTextView)
                {
                    rowTextView.TextColor = textColour;
                }
                else if (viewGroupChild is AutoSizeTextView autoSizeTextView)
                {
                    autoSizeTextView.TextColor = textColour;
                }
                else if (viewGroupChild is ViewGroup viewGroupChildChild)
                {
                    ModifyTextColour(viewGroupChildChild, textColour);
                }
            }
        }

        /// <summary>
        /// Elevated and Tinted use the muted colour. Every other style, including any not listed,
        /// uses the brand colour.
        /// </summary>
        private Color GetCardColour(CardStyle coverState)
        {
            Color textColour = _brandColour.Value;

            switch (coverState)
            {
                case CardStyle.Elevated:
                case CardStyle.Tinted:
                    textColour = _mutedColour.Value;
                    break;
                case CardStyle.Solid:
                case CardStyle.Outlined:
                case CardStyle.Flat:
                    textColour = _brandColour.Value;
                    break;
            }

            return textColour;
        }

        /// <summary>
        /// Creates the background of the digital card for the given style
        /// </summary>
        private void UpdateBackground(CardStyle coverState)
        {
            var constraintLayout = FindViewById<ConstraintLayout>(_containerId);
            if (constraintLayout == null)
            {
                return;
            }

            // The divider colour is the fallback for any style outside the switch.
            var backgroundColour = _dividerColour.Value;

            switch (coverState)
            {
                case CardStyle.Elevated:
                case CardStyle.Tinted:
                    backgroundColour = _accentColour.Value;
                    break;
                case CardStyle.Solid:
                case CardStyle.Outlined:
                    backgroundColour = _dividerColour.Value;
                    break;
                case CardStyle.Flat:
                    backgroundColour = _highlightColour.Value;
                    break;
            }

            // Both gradient stops are the same colour, so the drawable paints a solid fill. It is
            // used for its rounded corners and stroke.
            var gradientDrawable = new GradientDrawable(GradientDrawable.Orientation.TrBl,
                new int[] { backgroundColour.ToArgb(), backgroundColour.ToArgb() });
            // The corner radius comes from a dimension resource. If `Resources` is null it falls
            // back to 12 dp.
            double cornerRadius = Application.Context.Resources?.GetDimension(2131165413) ?? DensityExtensions.ToPixels(12d);

            gradientDrawable.SetCornerRadius((float)cornerRadius);

            // Flat and Elevated/Tinted always get a 1 dp stroke of their own colour. Only the
            // other styles draw the optional `StrokeColor`, at 2 dp.
            if (coverState == CardStyle.Flat)
            {
                gradientDrawable.SetStroke((int)DensityExtensions.ToPixels(1f), _shadowColour.Value);
            }
            else if (coverState == CardStyle.Elevated || coverState == CardStyle.Tinted)
            {
                gradientDrawable.SetStroke((int)DensityExtensions.ToPixels(1f), _borderColour.Value);
            }
            else if (StrokeColor.HasValue)
            {
                gradientDrawable.SetStroke((int)DensityExtensions.ToPixels(2f), StrokeColor.Value);
            }

            constraintLayout.Background = gradientDrawable;
        }

        private void UpdateLogo(CardStyle coverState)
        {
            var imageView = FindViewById<ImageView>(_logoId);
            if (imageView == null)
            {
                return;
            }

            // The default style and Outlined show the padded logo. All other styles show the plain
            // one.
            if (coverState == default(CardStyle) || coverState == CardStyle.Outlined)
            {
                imageView.SetImageBitmap(_blueBravavelLogo.Value);
            }
            else
            {
                imageView.SetImageBitmap(_whiteBravavelLogo.Value);
            }
        }

        private void ChangeProductName(string productName)
        {
            var textView = FindViewById<FittingTextView2>(_subTitleTextId);
            if (textView == null)
            {
                return;
            }

            textView.FittingText = productName;
        }

        /// <summary>
        /// Every listed style limits the heading to one line. Outlined and Flat swap in their own
        /// string, and the rest keep the initial heading string.
        /// </summary>
        private void UpdateHeadingView(CardStyle coverState)
        {
            var headerView = FindViewById<ShimmerTextView>(_headingTextId);
            if (headerView == null)
            {
                return;
            }

            int headerResourceString = 2131953528;

            switch (coverState)
            {
                case CardStyle.Solid:
                case CardStyle.Elevated:
                case CardStyle.Tinted:
                    headerView.SetMaxLines(1);
                    break;
                case CardStyle.Outlined:
                    headerView.SetMaxLines(1);
                    headerResourceString = 2131952097;
                    break;
                case CardStyle.Flat:
                    headerView.SetMaxLines(1);
                    headerResourceString = 2131952463;
                    break;
            }

            headerView.Text = Context?.GetString(headerResourceString);
            // The shimmer runs at half strength on Elevated and Tinted cards, matching the initial
            // setup in `AddMembershipHeadingTextView`.
            var factor = coverState == CardStyle.Elevated || coverState == CardStyle.Tinted ?
                0.5f
                : 1f;

            headerView.SetShimmerAlpha(factor);
        }

        /// <summary>
        /// Builds one carousel cell. The numeric value goes into `Value` and the name into `Text`,
        /// and a null value is used for blank padding cells.
        /// </summary>
        private AutoSizeTextView2 CreateStandardTextView(int? values, string text, Color textColor)
        {
            return new AutoSizeTextView2(Context)
            {
                FontFamily = "digit/cardRow",
                Value = values,
                Text = text,
                TextColor = textColor
            };
        }

        /// <summary>
        /// Rebuilt from the live child views on every relevant change. The order is membership
        /// number, product name, heading, label/value, a blank line, each carousel entry, then the
        /// unselected phrase.
        /// </summary>
        private void UpdateContentDescription()
        {
            StringBuilder description = new StringBuilder();

            var context = Context ?? Application.Context;

            if (this.HasMembershipId)
            {
                var memberSince = MembershipId;

                // Space the membership number so it will be read out sensibly
                var memberSinceString = string.Join(" ", memberSince.ToString("D18").ToCharArray());

                var memberSinceText = string.Format(context.GetString(2131951765), memberSinceString);

                description.Append(memberSinceText);
                description.AppendLine();
            }

            var productNameView = FindViewById<FittingTextView2>(_subTitleTextId);
            if (productNameView != null)
            {
                if (string.IsNullOrEmpty(productNameView.FittingText) == false)
                {
                    description.Append(productNameView.FittingText);
                    description.AppendLine();
                }
            }

            var descriptionView = FindViewById<TextView>(_headingTextId);
            if (descriptionView != null)
            {
                if (string.IsNullOrEmpty(descriptionView.Text) == false)
                {
                    // The heading text is inserted into a format string resource rather than
                    // appended as is.
                    var packagesText = string.Format(context.GetString(2131952737), descriptionView.Text);
                    description.Append(packagesText);
                    description.AppendLine();
                }
            }

            if (string.IsNullOrEmpty(SecondaryLabel) == false
                && string.IsNullOrEmpty(SecondaryValue) == false)
            {
                description.Append($"{SecondaryLabel}: {SecondaryValue}");
                description.AppendLine();
            }

            // This blank line separates the card details from the carousel entries.
            description.AppendLine();

            if (Suffixes != null)
            {
                // Every entry is listed, including any beyond the 14 shown in the carousel. Each
                // number is padded to four digits and spaced, for example 7 becomes "0 0 0 7".
                foreach (var benefit in Suffixes)
                {
                    var values = benefit.Suffix.ToString("D4");

                    string pointNumber = string.Join(" ", values.ToCharArray());

                    var pointText = string.Format(context.GetString(2131952719), benefit.Name, pointNumber);

                    description.Append(pointText);
                    description.AppendLine();
                }
            }

            // The extra phrase is appended only while the card is not selected. The `Selected`
            // setter rebuilds the description when this changes.
            if (!Selected)
            {
                description.Append(context.GetString(2131953536));
            }

            this.ContentDescription = description.ToString();
        }

        /// <summary>
        /// A tap stops automatic flipping and moves forward one page. Auto-advance is not resumed
        /// here.
        /// </summary>
        private void OnCardFlipperClick(object sender, EventArgs e)
        {
            if (sender is ViewFlipper flipper)
            {
                flipper.StopFlipping();
                flipper.ShowNext();
            }
        }

        private void OnAnimationEnd(object sender, Animation.AnimationEndEventArgs e)
        {
            var flipper = FindViewById<ViewFlipper>(_flipperId);
            var progressBar = FindViewById<ProgressBar>(_progressBarId);

            if (flipper == null || progressBar == null)
            {
                return;
            }

            // For example, with three pages and the second now shown, the bar is set to 2 out of
            // 3.
            var displayedChild = flipper.DisplayedChild;

            // The progress bar's maximum is the page count, and the value is the 1-based
            // index of the page now shown.
            progressBar.Max = flipper.ChildCount;
            progressBar.SetProgress(displayedChild + 1, true);
        }
    }
}
