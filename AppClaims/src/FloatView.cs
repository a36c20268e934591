/*
 * Draws a round floating button with an optional icon and a count badge, and keeps its outline,
 * shadow clip and accessibility text in step with the badge. Property setters store a value, skip
 * equal values, then ask for a redraw or an outline rebuild and raise PropertyChanged. Drawing
 * happens in OnDrawForeground, which paints the shape and icon first and the badge on top; the
 * same shape and badge circle are merged into OutlinePath for the nested outline provider.
 * SaveState and RestoreState carry position, dock and mode through a Bundle, and Dispose releases
 * the native paint, path and drawable objects and turns the drawing and positioning overrides into
 * no-ops.
 */
namespace App.Claims;

[global::Android.Runtime.Register("bravavel/mobile/garvarel/droid/controls/floatview/FloatView")]
public class FloatView : global::Android.Widget.Button
{
    public const float DefaultSize = 15f;

    private const string PositionXKey = "floatView.pos.X";
    private const string PositionYKey = "floatView.pos.Y";
    private const string PositionBadgeKey = "floatView.pos.badge";
    private const string PositionDockKey = "floatView.pos.dock";

    /// <summary>
    /// Badge centers in pixels, computed once when the type is first used. DrawBadge and
    /// OutlinePath both pick RightBadgeCenter when Dock is Left and LeftBadgeCenter otherwise, so a
    /// Left dock puts the badge near x = 67 dp and any other dock near x = 10 dp.
    /// </summary>
    private static readonly global::Android.Graphics.Point RightBadgeCenter = new global::Android.Graphics.Point(DensityExtensions.ToPixels(67), DensityExtensions.ToPixels(5));
    private static readonly global::Android.Graphics.Point LeftBadgeCenter = new global::Android.Graphics.Point(DensityExtensions.ToPixels(10), DensityExtensions.ToPixels(5));

    /// <summary>
    /// Both public events keep their subscribers in these sources, which the event accessors below
    /// wrap; they are created with the view and never replaced.
    /// </summary>
    private readonly global::WeakEvent.WeakEventSource<bool> draggingChangedSource = new global::WeakEvent.WeakEventSource<bool>();
    private readonly global::WeakEvent.WeakEventSource<global::System.ComponentModel.PropertyChangedEventArgs> propertyChangedSource = new global::WeakEvent.WeakEventSource<global::System.ComponentModel.PropertyChangedEventArgs>();

    private global::Android.Graphics.Paint fillPaint;
    private global::Android.Graphics.Paint badgePaint;
    private global::Android.Graphics.Paint strokePaint;
    private global::Android.Text.TextPaint textPaint;
    private global::Android.Graphics.Typeface textTypeface;
    private global::Android.Graphics.Drawables.Drawable iconDrawable;
    /// <summary>
    /// Set first in Dispose; the drawing, measuring, positioning, animation and state overrides all
    /// return early once it is true.
    /// </summary>
    private bool isDisposed;
    private global::System.Nullable<int> iconResource;
    private string badgeText;
    private ToggleMode dock;
    private ViewDensity mode;
    /// <summary>
    /// A null color means the paint falls back to a default each time paints are refreshed: the
    /// white color resource for fill, black for stroke, red for the badge and white for text.
    /// </summary>
    private global::System.Nullable<global::Android.Graphics.Color> fillColor;
    private global::System.Nullable<global::Android.Graphics.Color> strokeColor;
    private global::System.Nullable<global::Android.Graphics.Color> badgeColor;
    private global::System.Nullable<global::Android.Graphics.Color> textColor;
    private global::Android.Graphics.Path shapePath;
    /// <summary>
    /// Horizontal shift in pixels already applied by AnimateScale, so the next animation can move
    /// by the difference only.
    /// </summary>
    private int scaleTranslation;

    public FloatView(global::Android.Content.Context context) : this(context, null)
    {
    }

    public FloatView(global::Android.Content.Context context, global::Android.Util.IAttributeSet attrs) : this(context, attrs, 0)
    {
    }

    public FloatView(global::Android.Content.Context context, global::Android.Util.IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
    {
        // All three constructors end here, so paints, shape and outline provider exist before any
        // property setter or draw runs; the TextTypeface setter relies on textPaint being created.
        this.Initialize();
    }

    public event global::System.EventHandler<bool> DraggingChanged
    {
        add
        {
            this.draggingChangedSource.Subscribe(value);
        }

        remove
        {
            this.draggingChangedSource.Unsubscribe(value);
        }
    }

    public event global::System.EventHandler<global::System.ComponentModel.PropertyChangedEventArgs> PropertyChanged
    {
        add
        {
            this.propertyChangedSource.Subscribe(value);
        }

        remove
        {
            this.propertyChangedSource.Unsubscribe(value);
        }
    }

    public global::System.Nullable<int> IconResource
    {
        get
        {
            return this.iconResource;
        }

        set
        {
            int iconSize = default;

            if (this.iconResource == value)
            {
                return;
            }

            this.iconResource = value;

            // A non-null id loads the drawable and gives it fixed 40 dp square bounds at the
            // origin; DrawShape later translates the canvas to place it.
            if (this.iconResource != null)
            {
                this.IconDrawable = global::AndroidX.Core.Content.ContextCompat.GetDrawable(this.Context, this.iconResource.Value);

                {
                    iconSize = DensityExtensions.ToPixels(40);
                    this.IconDrawable.Bounds = new global::Android.Graphics.Rect(0, 0, iconSize, iconSize);
                }
            }
            else
            {
                this.IconDrawable = null;
            }

            this.OnPropertyChanged(nameof(IconResource));
        }
    }

    public string BadgeText
    {
        get
        {
            return this.badgeText;
        }

        set
        {
            if (this.badgeText == value)
            {
                return;
            }

            this.badgeText = value;

            // BadgeText is read as an integer: a value of 1 uses the none label, and any other
            // number is formatted into the notifications label. Convert.ToInt32 turns a null
            // string into 0, so clearing the badge takes the formatted branch. The strings come
            // from the current activity's resources rather than this view's Context.
            this.ContentDescription = global::System.Convert.ToInt32(value) != 1 ? string.Format(((global::Android.Content.Context)global::Microsoft.Maui.ApplicationModel.Platform.CurrentActivity).Resources?.GetString(global::AppLinkingResources.Resource.String.a11y_notifications_label), value) : ((global::Android.Content.Context)global::Microsoft.Maui.ApplicationModel.Platform.CurrentActivity).Resources?.GetString(global::AppLinkingResources.Resource.String.a11y_notifications_label_none);

            string tapToOpen = ((global::Android.Content.Context)global::Microsoft.Maui.ApplicationModel.Platform.CurrentActivity).Resources?.GetString(global::AppLinkingResources.Resource.String.accessibility_tap_to_open);

            // The tap hint is appended only when the resource lookup returned text.
            if (!string.IsNullOrEmpty(tapToOpen))
            {
                this.ContentDescription += $" , {tapToOpen}";
            }

            // The outline includes the badge circle only while BadgeText is non-empty, so it must
            // be rebuilt as well as redrawn.
            this.InvalidateOutline();
            this.PostInvalidate();
            this.OnPropertyChanged(nameof(BadgeText));
        }
    }

    public global::System.Nullable<global::Android.Graphics.Color> FillColor
    {
        get
        {
            return this.fillColor;
        }

        set
        {
            if (this.fillColor == value)
            {
                return;
            }

            this.fillColor = value;

            // PostInvalidate only schedules a redraw; the new color reaches the paint in
            // UpdateShapePaints during the next draw.
            this.PostInvalidate();
            this.OnPropertyChanged(nameof(FillColor));
        }
    }

    public global::System.Nullable<global::Android.Graphics.Color> StrokeColor
    {
        get
        {
            return this.strokeColor;
        }

        set
        {
            if (this.strokeColor == value)
            {
                return;
            }

            this.strokeColor = value;

            this.PostInvalidate();
            this.OnPropertyChanged(nameof(StrokeColor));
        }
    }

    public global::System.Nullable<global::Android.Graphics.Color> TextColor
    {
        get
        {
            return this.textColor;
        }

        set
        {
            if (this.textColor == value)
            {
                return;
            }

            this.textColor = value;

            this.PostInvalidate();
            this.OnPropertyChanged(nameof(TextColor));
        }
    }

    public global::System.Nullable<global::Android.Graphics.Color> BadgeColor
    {
        get
        {
            return this.badgeColor;
        }

        set
        {
            if (this.badgeColor == value)
            {
                return;
            }

            this.badgeColor = value;

            // Picked up by UpdateBadgePaints on the next draw, together with the text color and
            // typeface.
            this.PostInvalidate();
            this.OnPropertyChanged(nameof(BadgeColor));
        }
    }

    public global::Android.Graphics.Typeface TextTypeface
    {
        get
        {
            return this.textTypeface;
        }

        set
        {
            if (this.TextTypeface == value)
            {
                return;
            }

            this.textTypeface = value;

            {
                // The typeface goes straight to textPaint, which Initialize must already have
                // created; UpdateBadgePaints applies it again on each badge draw.
                this.textPaint.SetTypeface(value);
            }

            this.PostInvalidate();
            this.OnPropertyChanged(nameof(value));
        }
    }

    public ToggleMode Dock
    {
        get
        {
            return this.dock;
        }

        set
        {
            if (this.dock == value)
            {
                return;
            }

            this.dock = value;

            {
                // The badge side follows Dock, so the badge circle in the outline has to move with
                // it.
                this.InvalidateOutline();
            }

            this.PostInvalidate();

            {
                this.OnPropertyChanged(nameof(Dock));
            }
        }
    }

    public ViewDensity Mode
    {
        get
        {
            return this.mode;
        }

        set
        {
            if (this.mode == value)
            {
                return;
            }

            this.mode = value;

            // Docked uses the left-open ring, Floating the outer circle and every other value the
            // inner circle; the ShapePath setter then rebuilds the outline and redraws.
            this.ShapePath = this.Mode == ViewDensity.Docked ? IconPaths.CreateLeftOpenRingPath() : this.Mode == ViewDensity.Floating ? IconPaths.CreateOuterCirclePath() : IconPaths.CreateInnerCirclePath();

            this.OnPropertyChanged(nameof(Mode));
        }
    }

    public override float Alpha
    {
        get
        {
            return base.Alpha;
        }

        set
        {
            // Changes smaller than float.Epsilon count as no change, so no event is raised for
            // them.
            if (global::System.Math.Abs(base.Alpha - value) < float.Epsilon)
            {
                return;
            }

            base.Alpha = value;

            this.OnPropertyChanged(nameof(Alpha));
        }
    }

    /// <summary>
    /// Shared by DrawShape for painting and by OutlinePath for the outline; reference equality
    /// decides whether the setter does anything.
    /// </summary>
    private global::Android.Graphics.Path ShapePath
    {
        get
        {
            return this.shapePath;
        }

        set
        {
            if (this.shapePath == value)
            {
                return;
            }

            this.shapePath = value;

            {
                this.InvalidateOutline();
            }

            {
                this.PostInvalidate();
            }
        }
    }

    private global::Android.Graphics.Path OutlinePath
    {
        get
        {
            global::Android.Graphics.Path badgePath = default;

            // Without a badge the outline is the shape alone, which may be null.
            if (string.IsNullOrEmpty(this.BadgeText))
            {
                return this.ShapePath;
            }

            if (this.ShapePath == null)
            {
                return null;
            }

            // Integer division drops any half pixel, e.g. a 35 px diameter gives a radius of 17.
            int radius = DensityExtensions.ToPixels(35) / 2;
            global::Android.Graphics.Point center = this.Dock != ToggleMode.Left ? LeftBadgeCenter : RightBadgeCenter;

            {
                badgePath = new global::Android.Graphics.Path();
            }

            {
                badgePath.AddCircle(center.X, center.Y, radius, global::Android.Graphics.Path.Direction.Cw);
            }

            {
                // A new Path holding the union of the shape and the badge circle is built on every
                // read; nothing is cached.
                global::Android.Graphics.Path outline = new global::Android.Graphics.Path();
                outline.InvokeOp(this.ShapePath, badgePath, global::Android.Graphics.Path.Op.Union);

                return outline;
            }
        }
    }

    private global::Android.Graphics.Drawables.Drawable IconDrawable
    {
        get
        {
            return this.iconDrawable;
        }

        set
        {
            if (this.iconDrawable == value)
            {
                return;
            }

            this.iconDrawable = value;

            this.PostInvalidate();
        }
    }

    /// <summary>
    /// Every position change, including those made by RestoreState, raises PropertyChanged named
    /// after the method and reports DraggingChanged as false.
    /// </summary>
    public override void SetX(float x)
    {
        if (this.isDisposed)
        {
            return;
        }

        base.SetX(x);

        {
            this.OnPropertyChanged(nameof(SetX));
        }

        {
            this.OnDraggingChanged(false);
        }
    }

    public override void SetY(float y)
    {
        if (this.isDisposed)
        {
            return;
        }

        base.SetY(y);

        {
            this.OnPropertyChanged(nameof(SetY));
        }

        {
            this.OnDraggingChanged(false);
        }
    }

    /// <summary>
    /// Custom painting happens in the foreground pass, so it lands above whatever the base Button
    /// draws; shape and icon go first, then the badge on top.
    /// </summary>
    public override void OnDrawForeground(global::Android.Graphics.Canvas canvas)
    {
        if (this.isDisposed)
        {
            return;
        }

        base.OnDrawForeground(canvas);

        {
            this.DrawShape(canvas);
        }

        {
            this.DrawBadge(canvas);
        }
    }

    protected override void OnDraw(global::Android.Graphics.Canvas canvas)
    {
        if (this.isDisposed)
        {
            return;
        }

        base.OnDraw(canvas);
    }

    public void AnimateScale(float scale)
    {
        if (this.isDisposed)
        {
            return;
        }

        // Only an exact scale of 1 gives 0; any other scale gives -2 dp when Docked and 5 dp
        // otherwise. Example: growing to 1.2 while Floating sets translation to 5 dp and delta to
        // +5 dp; returning to 1 gives translation 0 and delta -5 dp, undoing the shift.
        int translation = global::System.Math.Abs(scale - 1f) < float.Epsilon ? 0 : this.Mode == ViewDensity.Docked ? DensityExtensions.ToPixels(-2) : DensityExtensions.ToPixels(5);

        int delta = translation - this.scaleTranslation;
        this.scaleTranslation = translation;

        global::Android.Views.ViewPropertyAnimator animator = this.Animate();
        // TranslationXBy is relative to the current position, so only the difference from the
        // shift already applied is added. Each ?. stops the chain if a step returns null.
        animator?.TranslationXBy(delta)?.ScaleX(scale)?.ScaleY(scale)?.SetDuration(100)?.SetStartDelay(0)?.Start();
    }

    /// <summary>
    /// Public so code outside the view can report drag changes; SetX and SetY call it with false.
    /// </summary>
    public void OnDraggingChanged(bool isDragging)
    {
        this.draggingChangedSource.Raise(this, isDragging);
    }

    public void SaveState(global::Android.OS.Bundle state)
    {
        if (this.isDisposed)
        {
            return;
        }

        // Mode is stored under the badge key and RestoreState reads it from the same key, so the
        // two methods must change together.
        float x = this.GetX();

        float y = this.GetY();

        {
            state.PutFloat(PositionXKey, x);
        }

        {
            state.PutFloat(PositionYKey, y);
        }

        {
            state.PutInt(PositionDockKey, (int)this.Dock);
        }

        {
            state.PutInt(PositionBadgeKey, (int)this.Mode);
        }
    }

    public void RestoreState(global::Android.OS.Bundle state)
    {
        if (this.isDisposed)
        {
            return;
        }

        // Missing keys read as 0, so an empty Bundle moves the view to (0, 0) and sets both enums
        // to their 0 value. Going through SetX, SetY and the setters raises the usual change
        // events.
        this.SetX(state.GetFloat(PositionXKey, 0f));

        {
            this.SetY(state.GetFloat(PositionYKey, 0f));
        }

        {
            this.Dock = (ToggleMode)state.GetInt(PositionDockKey);
        }

        {
            this.Mode = (ViewDensity)state.GetInt(PositionBadgeKey);
        }
    }

    protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
    {
        if (this.isDisposed)
        {
            return;
        }

        // The base measure runs first, then its result is replaced with a fixed 90 dp square
        // whatever specs were passed in.
        base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

        int size = DensityExtensions.ToPixels(90);

        {
            this.SetMeasuredDimension(size, size);
        }
    }

    protected override void Dispose(global::System.Boolean disposing)
    {
        // The flag is set before anything is released, so overrides called during teardown do
        // nothing. Clearing OutlineProvider next removes the provider that reads the paths about
        // to be disposed. The same steps run whether disposing is true or false.
        this.isDisposed = true;
        this.OutlineProvider = null;

        this.fillPaint?.Dispose();
        this.fillPaint = null;

        this.badgePaint?.Dispose();
        this.badgePaint = null;

        this.strokePaint?.Dispose();
        this.strokePaint = null;

        this.textPaint?.Dispose();
        this.textPaint = null;

        this.textTypeface?.Dispose();
        this.textTypeface = null;

        this.shapePath?.Dispose();
        this.shapePath = null;

        this.iconDrawable?.Dispose();
        this.iconDrawable = null;

        {
            this.SetOnTouchListener(null);
        }

        {
            base.Dispose(disposing);
        }
    }

    private void Initialize()
    {
        this.fillPaint = new global::Android.Graphics.Paint(global::Android.Graphics.PaintFlags.AntiAlias);
        // The nullable color properties are still null here, so the defaults apply until a setter
        // runs and the next draw refreshes the paints.
        this.fillPaint.Color = this.FillColor ?? new global::Android.Graphics.Color(global::AndroidX.Core.Content.ContextCompat.GetColor(this.Context, global::AppLinkingResources.Resource.Color.white));
        this.fillPaint.SetStyle(global::Android.Graphics.Paint.Style.Fill);

        this.strokePaint = new global::Android.Graphics.Paint(global::Android.Graphics.PaintFlags.AntiAlias);
        this.strokePaint.Color = this.StrokeColor ?? global::Android.Graphics.Color.Black;

        {
            this.strokePaint.SetStyle(global::Android.Graphics.Paint.Style.Stroke);
        }

        {
            this.strokePaint.StrokeWidth = 5;
        }

        {
            this.badgePaint = new global::Android.Graphics.Paint(global::Android.Graphics.PaintFlags.AntiAlias);
        }

        this.badgePaint.Color = this.BadgeColor ?? global::Android.Graphics.Color.Red;
        this.badgePaint.SetStyle(global::Android.Graphics.Paint.Style.Fill);

        this.textPaint = new global::Android.Text.TextPaint(global::Android.Graphics.PaintFlags.AntiAlias);
        this.textPaint.Color = this.TextColor ?? global::Android.Graphics.Color.White;

        this.textPaint.SetStyle(global::Android.Graphics.Paint.Style.Fill);
        this.textPaint.SetTypeface(this.TextTypeface ?? global::Android.Graphics.Typeface.DefaultBold);

        {
            // No background drawable; the view's look comes from DrawShape and DrawBadge.
            this.Background = null;
        }

        {
            this.Elevation = DensityExtensions.ToPixels(10f);
        }

        {
            this.Clickable = true;
        }

        {
            // Together with the provider below, drawing and the elevation shadow follow
            // OutlinePath instead of the view's rectangle.
            this.ClipToOutline = true;
        }

        {
            // The initial shape is the left-open ring, the same one Mode selects for Docked.
            this.ShapePath = IconPaths.CreateLeftOpenRingPath();
        }

        {
            this.OutlineProvider = new BadgeOutlineProvider(this);
        }
    }

    private void DrawBadge(global::Android.Graphics.Canvas canvas)
    {
        // Nothing is drawn for a null or empty badge, matching OutlinePath.
        if (string.IsNullOrEmpty(this.BadgeText) || canvas == null)
        {
            return;
        }

        this.UpdateBadgePaints();

        global::Android.Graphics.Rect textBounds = new global::Android.Graphics.Rect();

        {
            // Only the measured width is used below, to place the text horizontally.
            this.textPaint.GetTextBounds(this.BadgeText, 0, this.BadgeText.Length, textBounds);
        }

        int radius = DensityExtensions.ToPixels(35) / 2;

        int useRightCenter;

        global::Android.Graphics.Path badgePath = default;

        {
            useRightCenter = this.Dock == ToggleMode.Left ? 1 : 0;
        }

        global::Android.Graphics.Point center = useRightCenter != 0 ? RightBadgeCenter : LeftBadgeCenter;

        {
            badgePath = new global::Android.Graphics.Path();
            // The drawn circle sits 5 px left and 5 px down from the center used for the text and
            // for the outline circle; the fill is painted before the stroke ring.
            badgePath.AddCircle(center.X - 5f, center.Y + 5f, radius, global::Android.Graphics.Path.Direction.Cw);
            canvas.DrawPath(badgePath, this.badgePaint);
            canvas.DrawPath(badgePath, this.strokePaint);

            // Centers the text vertically on the badge. Example: ascent -12 and descent 4 give (4
            // + 12) / 2 - 4 = 4, so the baseline is 4 px below center and the glyphs span 8 px
            // above to 8 px below it.
            float textOffset = (this.textPaint.Descent() - this.textPaint.Ascent()) / 2 - this.textPaint.Descent();
            // The text starts one full text width left of the center point, e.g. 20 px wide text
            // at center x 100 starts at x 80.
            int textX = center.X - textBounds.Width();
            float textY = center.Y + textOffset;

            canvas.DrawText(this.BadgeText, textX, textY, this.textPaint);
        }
    }

    private void DrawShape(global::Android.Graphics.Canvas canvas)
    {
        if (canvas == null)
        {
            return;
        }

        this.UpdateShapePaints();

        {
            // Fill first, then stroke, so the border stays visible over the fill.
            canvas.DrawPath(this.ShapePath, this.fillPaint);
            canvas.DrawPath(this.ShapePath, this.strokePaint);
        }

        {
            if (this.IconDrawable == null)
            {
                return;
            }
        }

        // The translation is confined between Save and RestoreToCount in a finally block, so
        // DrawBadge, which runs next, gets the untranslated canvas even if drawing the icon
        // throws.
        int saveCount = canvas.Save();

        try
        {
            // The icon's 40 dp bounds start at the origin, so this offset puts its top-left corner
            // 19.5 dp in from the left and top edges.
            float offset = DensityExtensions.ToPixels(19.5f);

            {
                canvas.Translate(offset, offset);
            }

            {
                this.IconDrawable.Draw(canvas);
            }
        }
        finally
        {
            canvas.RestoreToCount(saveCount);
        }
    }

    private void UpdateShapePaints()
    {
        if (this.badgePaint == null || this.strokePaint == null)
        {
            return;
        }

        // Reapplies the nullable colors on each draw; a null fill color reads the white color
        // resource through ContextCompat every time.
        this.fillPaint.Color = this.FillColor ?? new global::Android.Graphics.Color(global::AndroidX.Core.Content.ContextCompat.GetColor(this.Context, global::AppLinkingResources.Resource.Color.white));
        this.strokePaint.Color = this.StrokeColor ?? global::Android.Graphics.Color.Black;
    }

    private void UpdateBadgePaints()
    {
        if (this.textPaint == null || this.badgePaint == null)
        {
            return;
        }

        this.badgePaint.Color = this.BadgeColor ?? global::Android.Graphics.Color.Red;
        this.textPaint.Color = this.TextColor ?? global::Android.Graphics.Color.White;
        this.textPaint.SetTypeface(this.TextTypeface ?? global::Android.Graphics.Typeface.DefaultBold);

        // The base size is 13.5 dp, and a one-character badge is 20% larger: 13.5 + 2.7 = 16.2 dp.
        // Longer text keeps 13.5. DrawBadge returns before this for an empty badge, so a length
        // below 2 means exactly one character.
        float textSize = 13.5f;

        {
            if (this.BadgeText.Length < 2)
            {
                textSize += textSize * 0.2f;
            }
        }

        this.textPaint.TextSize = DensityExtensions.ToPixels(textSize);
    }

    private void OnPropertyChanged(string propertyName)
    {
        // Raised by the setters when a value changes and by each SetX and SetY call.
        this.propertyChangedSource.Raise(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Supplies OutlinePath to the framework as the view's outline. The view is held through a
    /// WeakReference, so the provider does not keep it alive; once the view is gone, GetOutline
    /// leaves the outline untouched.
    /// </summary>
    private class BadgeOutlineProvider : global::Android.Views.ViewOutlineProvider
    {
        private readonly global::System.WeakReference<FloatView> owner;

        public BadgeOutlineProvider(FloatView view)
        {
            this.owner = new global::System.WeakReference<FloatView>(view);
        }

        /// <summary>
        /// Used by the Java interop layer to wrap an existing native instance.
        /// </summary>
        public BadgeOutlineProvider(global::System.IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public override void GetOutline(global::Android.Views.View view, global::Android.Graphics.Outline outline)
        {
            if (this.owner.TryGetTarget(out FloatView floatView))
            {
                // From API 30 (R) Outline.SetPath accepts any path, such as the ring joined with
                // the badge circle. Earlier versions only have SetConvexPath, which throws
                // IllegalArgumentException for a non-convex path; that exception is caught here
                // and the offset below still runs.
                if (global::Android.OS.Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.R)
                {
                    if (outline != null)
                    {
                        outline.SetPath(floatView.OutlinePath);
                    }
                }
                else
                {
                    try
                    {
                        if (outline != null)
                        {
                            outline.SetConvexPath(floatView.OutlinePath);
                        }
                    }
                    catch (global::Java.Lang.IllegalArgumentException)
                    {
                    }
                }

                if (outline != null)
                {
                    // Both branches end with the outline shifted 2 dp right and 2 dp down.
                    outline.Offset(DensityExtensions.ToPixels(2), DensityExtensions.ToPixels(2));
                }
            }
        }
    }
}
