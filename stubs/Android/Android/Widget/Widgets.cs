// Stand-in for Android.Widget's views: layouts, images, compound buttons, progress, spinners, toasts.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public partial class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        /// <summary>
        /// The defStyleAttr and defStyleRes arguments are dropped here, so no default style is
        /// applied, unlike Android, which reads its attributes from them.
        /// </summary>
        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs) { }
        protected FrameLayout(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public new partial class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, GravityFlags gravity) : base(width, height) { Gravity = gravity; }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public GravityFlags Gravity { get; set; }
        }
    }

    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1,
    }

    public partial class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs) { }
        protected LinearLayout(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public Orientation Orientation { get; set; }
        public float WeightSum { get; set; }
        /// <summary>
        /// The three gravity setters do nothing in this stub, unlike LinearLayout, which stores the
        /// gravity and places children by it.
        /// </summary>
        public void SetGravity(GravityFlags gravity) { }
        public void SetHorizontalGravity(GravityFlags gravity) { }
        public void SetVerticalGravity(GravityFlags gravity) { }

        public new partial class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public float Weight { get; set; }
            public GravityFlags Gravity { get; set; }
        }
    }

    public enum LayoutRules
    {
        LeftOf = 0, RightOf = 1, Above = 2, Below = 3, AlignBaseline = 4, AlignLeft = 5, AlignTop = 6, AlignRight = 7, AlignBottom = 8,
        AlignParentLeft = 9, AlignParentTop = 10, AlignParentRight = 11, AlignParentBottom = 12, CenterInParent = 13, CenterHorizontal = 14,
        CenterVertical = 15, StartOf = 16, EndOf = 17, AlignStart = 18, AlignEnd = 19, AlignParentStart = 20, AlignParentEnd = 21,
    }

    public partial class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs) { }
        protected RelativeLayout(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public void SetGravity(GravityFlags gravity) { }

        public new partial class LayoutParams : ViewGroup.MarginLayoutParams
        {
            private readonly Dictionary<LayoutRules, int> rules = new Dictionary<LayoutRules, int>();
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public void AddRule(LayoutRules verb) => rules[verb] = -1;
            public void AddRule(LayoutRules verb, int subject) => rules[verb] = subject;
            public void RemoveRule(LayoutRules verb) => rules.Remove(verb);
            /// <summary>
            /// Only the values of rules that were added come back, in insertion order, unlike
            /// Android, which returns an array indexed by verb with 0 for each unset rule; for
            /// example, AddRule(Below, 5) alone gives [5], not an array of 22 entries.
            /// </summary>
            public int[] GetRules() => rules.Values.ToArray();
        }
    }

    public partial class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected ScrollView(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public bool SmoothScrollingEnabled { get; set; }
        /// <summary>
        /// ScrollChange is never raised in this stub, while Android raises it whenever the scroll
        /// position changes.
        /// </summary>
        public event EventHandler<ScrollChangeEventArgs> ScrollChange;
        /// <summary>
        /// The position is stored as given, without clamping to the child's size as ScrollView
        /// does; SmoothScrollTo jumps there at once instead of animating.
        /// </summary>
        public void ScrollTo(int x, int y) { ScrollX = x; ScrollY = y; }
        public void SmoothScrollTo(int x, int y) => ScrollTo(x, y);
        /// <summary>
        /// Returns true without scrolling, whereas Android moves to the top or bottom edge of the
        /// content.
        /// </summary>
        public bool FullScroll(FocusSearchDirection direction) => true;
    }

    public partial class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context) : base(context) { }
        public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public void SmoothScrollTo(int x, int y) { ScrollX = x; ScrollY = y; }
    }

    public enum FocusSearchDirection
    {
        Backward = 1,
        Forward = 2,
        Left = 17,
        Up = 33,
        Right = 66,
        Down = 130,
    }

    public partial class ScrollChangeEventArgs : EventArgs
    {
    }

    public partial class Space : View
    {
        public Space(Context context) : base(context) { }
        public Space(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public partial class ViewFlipper : FrameLayout
    {
        public ViewFlipper(Context context) : base(context) { }
        public ViewFlipper(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public int DisplayedChild { get; set; }
        public Android.Views.Animations.Animation InAnimation { get; set; }
        public Android.Views.Animations.Animation OutAnimation { get; set; }
        public bool IsFlipping { get; private set; }
        public int FlipInterval { get; set; }
        public bool AutoStart { get; set; }
        public void SetFlipInterval(int milliseconds) => FlipInterval = milliseconds;
        public void SetInAnimation(Context context, int resourceId) => InAnimation = Android.Views.Animations.AnimationUtils.LoadAnimation(context, resourceId);
        public void SetOutAnimation(Context context, int resourceId) => OutAnimation = Android.Views.Animations.AnimationUtils.LoadAnimation(context, resourceId);
        /// <summary>
        /// Only the flag changes; no timer advances the children, unlike ViewFlipper, which shows
        /// the next child every FlipInterval.
        /// </summary>
        public void StartFlipping() => IsFlipping = true;
        public void StopFlipping() => IsFlipping = false;
        /// <summary>
        /// These stop at the ends instead of wrapping around as ViewAnimator does; with no
        /// children, ShowNext gives Math.Min(1, -1) = -1. Setting DisplayedChild changes no child's
        /// visibility.
        /// </summary>
        public void ShowNext() => DisplayedChild = Math.Min(DisplayedChild + 1, ChildCount - 1);
        public void ShowPrevious() => DisplayedChild = Math.Max(DisplayedChild - 1, 0);
    }

    public partial class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs) { }
        protected ImageView(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public Drawable Drawable { get; private set; }
        private ScaleType scaleType;
        public Android.Graphics.Matrix ImageMatrix { get; set; } = new Android.Graphics.Matrix();
        public virtual Android.Graphics.ColorFilter ColorFilter { get; set; }
        public virtual void SetScaleType(ScaleType scaleType) => this.scaleType = scaleType;
        public virtual ScaleType GetScaleType() => scaleType;
        public virtual void SetAdjustViewBounds(bool adjustViewBounds) => AdjustViewBounds = adjustViewBounds;
        public virtual void SetColorFilter(Android.Graphics.ColorFilter cf) => ColorFilter = cf;
        public Android.Content.Res.ColorStateList ImageTintList { get; set; }
        public bool AdjustViewBounds { get; set; }
        public int ImageResourceId { get; private set; }
        /// <summary>
        /// The drawable is a placeholder ColorDrawable tagged with the id rather than one loaded
        /// from resources, as Android would load.
        /// </summary>
        public virtual void SetImageResource(int resId) { ImageResourceId = resId; Drawable = resId == 0 ? null : new ColorDrawable { ResourceId = resId }; }
        public virtual void SetImageDrawable(Drawable drawable) { Drawable = drawable; ImageResourceId = drawable?.ResourceId ?? 0; }
        public virtual void SetImageBitmap(Android.Graphics.Bitmap bitmap) => Drawable = new BitmapDrawable(null, bitmap);
        /// <summary>
        /// The URI is ignored and an empty BitmapDrawable is set, whereas Android loads the image
        /// from it.
        /// </summary>
        public void SetImageURI(Android.Net.Uri uri) => Drawable = new BitmapDrawable();
        /// <summary>
        /// These overloads and ClearColorFilter do nothing and leave ColorFilter unchanged, unlike
        /// ImageView, which sets or clears a tint filter.
        /// </summary>
        public void SetColorFilter(Android.Graphics.Color color) { }
        public void SetColorFilter(Android.Graphics.Color color, Android.Graphics.PorterDuffMode mode) { }
        public void ClearColorFilter() { }

        public enum ScaleType
        {
            Matrix = 0,
            FitXy = 1,
            FitStart = 2,
            FitCenter = 3,
            FitEnd = 4,
            Center = 5,
            CenterCrop = 6,
            CenterInside = 7,
        }
    }

    public partial class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { Clickable = true; }
        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; }
        public ImageButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { Clickable = true; }
        public ImageButton(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs) { Clickable = true; }
        protected ImageButton(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public partial interface ICheckable : Android.Runtime.IJavaObject
    {
        bool Checked { get; set; }
        void Toggle();
    }

    public abstract partial class CompoundButton : Button, ICheckable
    {
        private bool isChecked;
        private IOnCheckedChangeListener listener;

        protected CompoundButton(Context context) : base(context) { }
        protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected CompoundButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected CompoundButton(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public virtual bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                listener?.OnCheckedChanged(this, value);
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                (Parent as RadioGroup)?.ChildChecked(this);
            }
        }

        public Android.Content.Res.ColorStateList ButtonTintList { get; set; }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public void SetOnCheckedChangeListener(IOnCheckedChangeListener l) => listener = l;

        public virtual void Toggle() => Checked = !Checked;

        /// <summary>
        /// Both SetButtonDrawable overloads do nothing, unlike Android, which replaces the button
        /// graphic.
        /// </summary>
        public void SetButtonDrawable(int resId) { }

        public void SetButtonDrawable(Drawable drawable) { }

        public override bool PerformClick()
        {
            if (this is RadioButton) Checked = true; else Toggle();
            base.PerformClick();
            return true;
        }

        public partial interface IOnCheckedChangeListener : Android.Runtime.IJavaObject
        {
            void OnCheckedChanged(CompoundButton buttonView, bool isChecked);
        }

        public partial class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }
    }

    public partial class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public CheckBox(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected CheckBox(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public partial class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context) { }
        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RadioButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected RadioButton(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public partial class Switch : CompoundButton
    {
        public Switch(Context context) : base(context) { }
        public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Switch(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected Switch(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
        public string TextOn { get; set; }
        public string TextOff { get; set; }
    }

    public partial class RadioGroup : LinearLayout
    {
        public RadioGroup(Context context) : base(context) { }
        public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected RadioGroup(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public int CheckedRadioButtonId { get; private set; } = NoId;

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        private IOnCheckedChangeListener listener;

        public void SetOnCheckedChangeListener(IOnCheckedChangeListener l) => listener = l;

        public void Check(int id)
        {
            if (FindViewById(id) is CompoundButton b) b.Checked = true;
            else SetChecked(id);
        }

        public void ClearCheck()
        {
            foreach (var b in Walk().OfType<RadioButton>()) b.Checked = false;
            SetChecked(NoId);
        }

        internal void ChildChecked(CompoundButton button)
        {
            if (!button.Checked) return;
            foreach (var other in Walk().OfType<RadioButton>().Where(b => b != button)) other.Checked = false;
            SetChecked(button.Id);
        }

        private void SetChecked(int id)
        {
            if (CheckedRadioButtonId == id) return;
            CheckedRadioButtonId = id;
            listener?.OnCheckedChanged(this, id);
            CheckedChange?.Invoke(this, new CheckedChangeEventArgs(id));
        }

        public partial interface IOnCheckedChangeListener : Android.Runtime.IJavaObject
        {
            void OnCheckedChanged(RadioGroup group, int checkedId);
        }

        public partial class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(int checkedId) { CheckedId = checkedId; }
            public int CheckedId { get; }
        }
    }

    public partial class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }
        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected ProgressBar(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
        /// <summary>
        /// Progress is stored as given, unlike Android, which clamps it to Min..Max; SetProgress
        /// ignores animate.
        /// </summary>
        public int Progress { get; set; }
        public int Max { get; set; } = 100;
        public int Min { get; set; }
        public bool Indeterminate { get; set; }
        public Android.Content.Res.ColorStateList IndeterminateTintList { get; set; }
        public Android.Content.Res.ColorStateList ProgressTintList { get; set; }
        public Android.Content.Res.ColorStateList ProgressBackgroundTintList { get; set; }
        public Drawable ProgressDrawable { get; set; }
        public void SetProgress(int progress, bool animate) => Progress = progress;
    }

    public partial class DatePicker : FrameLayout
    {
        public DatePicker(Context context) : base(context) { }
        public DatePicker(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public int Year { get; private set; } = DateTime.Today.Year;
        public int Month { get; private set; } = DateTime.Today.Month - 1;
        public int DayOfMonth { get; private set; } = DateTime.Today.Day;
        public long MinDate { get; set; }
        public long MaxDate { get; set; }
        public void UpdateDate(int year, int month, int dayOfMonth) { Year = year; Month = month; DayOfMonth = dayOfMonth; }
        public DateTime DateTime => new DateTime(Year, Month + 1, DayOfMonth);
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    public partial class Toast : Java.Lang.Object
    {
        /// <summary>
        /// The context is not kept.
        /// </summary>
        public Toast(Context context) { }

        public string Text { get; private set; }
        public ToastLength Duration { get; set; }
        public View View { get; set; }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(context) { Text = text, Duration = duration };
        public static Toast MakeText(Context context, Java.Lang.ICharSequence text, ToastLength duration) => MakeText(context, text?.ToString(), duration);
        public static Toast MakeText(Context context, int resId, ToastLength duration) => MakeText(context, context.GetString(resId), duration);

        public void SetText(string text) => Text = text;
        /// <summary>
        /// The string is looked up in the system resources, not in the app's resources through the
        /// toast's context as Android does.
        /// </summary>
        public void SetText(int resId) => Text = Android.Content.Res.Resources.System.GetString(resId);
        /// <summary>
        /// Gravity and offsets are ignored, and Cancel does nothing.
        /// </summary>
        public void SetGravity(GravityFlags gravity, int xOffset, int yOffset) { }
        public void Show() => Android.App.ActivityThread.ShowToast(Text ?? (View as TextView)?.Text ?? string.Empty);
        public void Cancel() { }
    }
}
