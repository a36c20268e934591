// Stand-in for AndroidX.AppCompat (AppCompatActivity, action bar, AlertDialog, AppCompatDialogFragment and the
// AppCompat widgets, Toolbar): the widgets are the framework stand-in views under AppCompat names.
using System;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AndroidX.AppCompat.App
{
    public partial class AppCompatActivity
    {
        private ActionBar supportActionBar;

        // Without a toolbar of its own, the activity has the window's action bar its theme gives (kept in memory).
        public ActionBar SupportActionBar => supportActionBar ??= new ActionBar(new AndroidX.AppCompat.Widget.Toolbar(this));

        public AppCompatDelegate Delegate { get; } = new AppCompatDelegate();

        public void SetSupportActionBar(AndroidX.AppCompat.Widget.Toolbar toolbar) => supportActionBar = toolbar == null ? null : new ActionBar(toolbar);

        /// <summary>
        /// Always calls OnBackPressed and returns true, unlike AppCompat, which goes up to the
        /// parent activity's intent and returns false when there is none.
        /// </summary>
        public virtual bool OnSupportNavigateUp() { OnBackPressed(); return true; }

        public override string Title
        {
            get => base.Title;
            set
            {
                base.Title = value;
                if (supportActionBar != null) supportActionBar.Title = value;
            }
        }
    }

    public partial class AppCompatDelegate : Java.Lang.Object
    {
        public const int ModeNightNo = 1;
        public const int ModeNightYes = 2;
        public const int ModeNightFollowSystem = -1;
        /// <summary>
        /// Only stored; AppCompat also reapplies the night mode to running activities when this is
        /// set.
        /// </summary>
        public static int DefaultNightMode { get; set; } = ModeNightFollowSystem;
        public int LocalNightMode { get; set; }
        public static bool CompatVectorFromResourcesEnabled { get; set; }
    }

    public partial class ActionBar : Java.Lang.Object
    {
        private readonly AndroidX.AppCompat.Widget.Toolbar toolbar;

        internal ActionBar(AndroidX.AppCompat.Widget.Toolbar toolbar) { this.toolbar = toolbar; }

        public string Title { get => toolbar.Title; set => toolbar.Title = value; }
        public string Subtitle { get => toolbar.Subtitle; set => toolbar.Subtitle = value; }
        public bool IsShowing => toolbar.Visibility == ViewStates.Visible;
        public float Elevation { get; set; }
        public void SetTitle(int resId) => Title = toolbar.Context.GetString(resId);
        /// <summary>
        /// These display options do nothing, so the navigation button and title stay as they are,
        /// unlike Android, which shows or hides them.
        /// </summary>
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { }
        public void SetDisplayShowHomeEnabled(bool showHome) { }
        public void SetDisplayShowTitleEnabled(bool showTitle) { }
        public void SetDisplayShowCustomEnabled(bool showCustom) { }
        public Android.Views.View CustomView { get; private set; }
        public void SetCustomView(Android.Views.View view) => CustomView = view;
        public void SetCustomView(int resId) => CustomView = LayoutInflater.From(toolbar.Context).Inflate(resId, null);
        public void SetHomeButtonEnabled(bool enabled) { }
        public void SetHomeAsUpIndicator(int resId) { }
        public void SetHomeAsUpIndicator(Android.Graphics.Drawables.Drawable indicator) { }
        public void SetHomeActionContentDescription(int resId) { }
        public void SetBackgroundDrawable(Android.Graphics.Drawables.Drawable d) { }
        public void Show() => toolbar.Visibility = ViewStates.Visible;
        public void Hide() => toolbar.Visibility = ViewStates.Gone;
    }

    public partial class AppCompatDialog : Android.App.Dialog
    {
        public AppCompatDialog(Context context) : base(context) { }
        public AppCompatDialog(Context context, int theme) : base(context, theme) { }
    }

    public partial class AlertDialog : Android.App.AlertDialog
    {
        protected AlertDialog(Context context) : base(context) { }
        protected AlertDialog(Context context, int themeResId) : base(context, themeResId) { }

        public new partial class Builder : Android.App.AlertDialogBuilderBase<Builder, AlertDialog>
        {
            public Builder(Context context) : base(context) { }
            /// <summary>
            /// The theme id is ignored here, while AppCompat builds the dialog with that theme.
            /// </summary>
            public Builder(Context context, int themeResId) : base(context) { }
            protected override AlertDialog NewDialog(Context context) => new AlertDialog(context);
        }
    }

    public partial class AppCompatDialogFragment : AndroidX.Fragment.App.DialogFragment
    {
        public AppCompatDialogFragment() { }
        protected AppCompatDialogFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
        public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState) => new AppCompatDialog(RequireContext(), Theme);
    }
}

namespace AndroidX.AppCompat.Widget
{
    public partial class Toolbar : ViewGroup
    {
        private readonly TextView titleView;

        public Toolbar(Context context) : this(context, null) { }

        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            titleView = new TextView(context);
            AddView(titleView);
            NavigationButton = new ImageButton(context) { Visibility = ViewStates.Gone, Id = Android.Content.Res.ResourceTable.IdOf("id", "navigation") };
            NavigationButton.Click += (s, e) => NavigationClick?.Invoke(this, new NavigationClickEventArgs());
            AddView(NavigationButton);
        }

        protected Toolbar(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        internal ImageButton NavigationButton { get; }

        public string Title { get => titleView.Text; set => titleView.Text = value; }
        /// <summary>
        /// The subtitle is only stored, with no view to show it, unlike Toolbar, which displays it
        /// under the title.
        /// </summary>
        public string Subtitle { get; set; }
        public Java.Lang.ICharSequence TitleFormatted { get => titleView.TextFormatted; set => titleView.TextFormatted = value; }
        public Android.Graphics.Drawables.Drawable NavigationIcon { get => NavigationButton.Drawable; set { NavigationButton.SetImageDrawable(value); NavigationButton.Visibility = value == null ? ViewStates.Gone : ViewStates.Visible; } }
        public string NavigationContentDescription { get => NavigationButton.ContentDescription; set => NavigationButton.ContentDescription = value; }
        public IMenu Menu { get; } = new Android.Views.Menu();
        public event EventHandler<NavigationClickEventArgs> NavigationClick;
        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;
        public void SetTitle(int resId) => Title = Context.GetString(resId);
        public void SetTitleTextColor(Android.Graphics.Color color) => titleView.SetTextColor(color);
        /// <summary>
        /// The text appearance is ignored, and so are the content insets below.
        /// </summary>
        public void SetTitleTextAppearance(Context context, int resId) { }
        public void SetSubtitle(int resId) => Subtitle = Context.GetString(resId);
        public void SetNavigationIcon(int resId) { NavigationButton.SetImageResource(resId); NavigationButton.Visibility = resId == 0 ? ViewStates.Gone : ViewStates.Visible; }
        public void SetNavigationIcon(Android.Graphics.Drawables.Drawable icon) => NavigationIcon = icon;
        public void SetNavigationContentDescription(int resId) => NavigationButton.ContentDescription = Context.GetString(resId);
        public void SetNavigationContentDescription(string description) => NavigationButton.ContentDescription = description;
        public void SetNavigationOnClickListener(View.IOnClickListener listener) => NavigationButton.SetOnClickListener(listener);
        /// <summary>
        /// Nothing is inflated, so Menu stays empty unless items are added to it directly, unlike
        /// Toolbar, which reads the menu resource.
        /// </summary>
        public void InflateMenu(int resId) { }
        public void SetContentInsetsAbsolute(int contentInsetLeft, int contentInsetRight) { }
        public bool Collapsible { get; private set; }
        public void SetCollapsible(bool collapsible) => Collapsible = collapsible;

        public partial class NavigationClickEventArgs : EventArgs
        {
        }

        public partial class MenuItemClickEventArgs : EventArgs
        {
            public MenuItemClickEventArgs(bool handled, IMenuItem item) { Handled = handled; Item = item; }
            public bool Handled { get; set; }
            public IMenuItem Item { get; }
        }

        public new partial class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public int Gravity { get; set; }
        }
    }

    public partial class AppCompatTextView : TextView
    {
        public AppCompatTextView(Context context) : base(context) { }
        public AppCompatTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AppCompatTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected AppCompatTextView(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public partial class AppCompatButton : Button
    {
        public AppCompatButton(Context context) : base(context) { }
        public AppCompatButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AppCompatButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected AppCompatButton(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public partial class AppCompatEditText : EditText
    {
        public AppCompatEditText(Context context) : base(context) { }
        public AppCompatEditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AppCompatEditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected AppCompatEditText(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public partial class AppCompatAutoCompleteTextView : AutoCompleteTextView
    {
        public AppCompatAutoCompleteTextView(Context context) : base(context) { }
        public AppCompatAutoCompleteTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AppCompatAutoCompleteTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected AppCompatAutoCompleteTextView(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public partial class AppCompatImageView : ImageView
    {
        public AppCompatImageView(Context context) : base(context) { }
        public AppCompatImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AppCompatImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected AppCompatImageView(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public partial class AppCompatImageButton : ImageButton
    {
        public AppCompatImageButton(Context context) : base(context) { }
        public AppCompatImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AppCompatImageButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected AppCompatImageButton(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public partial class AppCompatCheckBox : CheckBox
    {
        public AppCompatCheckBox(Context context) : base(context) { }
        public AppCompatCheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AppCompatCheckBox(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected AppCompatCheckBox(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public partial class AppCompatRadioButton : RadioButton
    {
        public AppCompatRadioButton(Context context) : base(context) { }
        public AppCompatRadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AppCompatRadioButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected AppCompatRadioButton(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public partial class AppCompatSpinner : Spinner
    {
        public AppCompatSpinner(Context context) : base(context) { }
        public AppCompatSpinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AppCompatSpinner(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected AppCompatSpinner(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public partial class SwitchCompat : CompoundButton
    {
        public SwitchCompat(Context context) : base(context) { }
        public SwitchCompat(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public SwitchCompat(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected SwitchCompat(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public partial class LinearLayoutCompat : LinearLayout
    {
        public LinearLayoutCompat(Context context) : base(context) { }
        public LinearLayoutCompat(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace AndroidX.AppCompat.Widget
{
    public partial class PopupMenu : Java.Lang.Object
    {
        private IOnMenuItemClickListener listener;

        /// <summary>
        /// The anchor is ignored; Inflate and Show below do nothing, so no menu appears.
        /// </summary>
        public PopupMenu(Context context, View anchor) { Context = context; }

        internal Context Context { get; }
        public IMenu Menu { get; } = new Android.Views.Menu();
        public MenuInflater MenuInflater => new MenuInflater(Context);
        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;
        public void SetOnMenuItemClickListener(IOnMenuItemClickListener l) => listener = l;
        public void Inflate(int menuRes) { }
        public void Show() { }
        public void Dismiss() { }

        internal bool Click(IMenuItem item)
        {
            var args = new MenuItemClickEventArgs(false, item);
            MenuItemClick?.Invoke(this, args);
            // MenuItemClick handlers run first, and the listener is called even when a handler has
            // already set Handled; either one can make the result true.
            return (listener?.OnMenuItemClick(item) ?? false) || args.Handled;
        }

        public partial interface IOnMenuItemClickListener : Android.Runtime.IJavaObject
        {
            bool OnMenuItemClick(IMenuItem item);
        }

        public partial class MenuItemClickEventArgs : EventArgs
        {
            public MenuItemClickEventArgs(bool handled, IMenuItem item) { Handled = handled; Item = item; }
            public bool Handled { get; set; }
            public IMenuItem Item { get; }
        }
    }
}

namespace Android.App
{
    public partial class TaskStackBuilder : Java.Lang.Object
    {
        private readonly Context context;
        private readonly System.Collections.Generic.List<Intent> intents = new System.Collections.Generic.List<Intent>();

        private TaskStackBuilder(Context context) { this.context = context; }

        public static TaskStackBuilder Create(Context context) => new TaskStackBuilder(context);
        public TaskStackBuilder AddNextIntent(Intent nextIntent) { intents.Add(nextIntent); return this; }
        /// <summary>
        /// No parent activities are added, unlike Android, which puts the manifest's parent chain
        /// in front of the intent.
        /// </summary>
        public TaskStackBuilder AddNextIntentWithParentStack(Intent nextIntent) => AddNextIntent(nextIntent);
        /// <summary>
        /// Only the last intent goes into the PendingIntent, with null when none were added,
        /// whereas Android wraps the whole stack and throws when it is empty.
        /// </summary>
        public PendingIntent GetPendingIntent(int requestCode, PendingIntentFlags flags) => PendingIntent.GetActivity(context, requestCode, intents.Count == 0 ? null : intents[intents.Count - 1], flags);
        /// <summary>
        /// Each intent is started in turn as a separate activity, not as one back stack.
        /// </summary>
        public void StartActivities() { foreach (var i in intents) context.StartActivity(i); }
    }
}

namespace Android.Text
{
    public abstract partial class Layout : Java.Lang.Object
    {
        private readonly string text;
        private readonly int width;
        private readonly Android.Graphics.Paint paint;

        protected Layout(string text, Android.Graphics.Paint paint, int width) { this.text = text ?? string.Empty; this.paint = paint; this.width = Math.Max(1, width); }

        /// <summary>
        /// For example, width 100 and TextSize 20 give 100 / 10 = 10 characters a line, so 25
        /// characters make 3 lines and Height is 3 × 20 × 1.2 = 72. Without a paint, 6 is used per
        /// character, as for text size 12.
        /// </summary>
        private int CharsPerLine => Math.Max(1, (int)(width / Math.Max(1f, paint?.TextSize * 0.5f ?? 6f)));
        public int LineCount => Math.Max(1, (text.Length + CharsPerLine - 1) / CharsPerLine);
        public int Height => (int)(LineCount * (paint?.TextSize ?? 12f) * 1.2f);
        public int Width => width;
        public int GetLineEnd(int line) => Math.Min(text.Length, (line + 1) * CharsPerLine);
        public int GetLineStart(int line) => Math.Min(text.Length, line * CharsPerLine);
        public float GetLineWidth(int line) => (GetLineEnd(line) - GetLineStart(line)) * (paint?.TextSize ?? 12f) * 0.5f;
        public int GetLineTop(int line) => (int)(line * (paint?.TextSize ?? 12f) * 1.2f);
        public void Draw(Android.Graphics.Canvas canvas) { }

        public enum Alignment
        {
            AlignNormal = 0,
            AlignOpposite = 1,
            AlignCenter = 2,
        }
    }

    public enum BreakStrategy
    {
        Simple = 0,
        HighQuality = 1,
        Balanced = 2,
    }

    /// <summary>Lines are estimated from the text size (half an em a character); nothing is drawn.</summary>
    public partial class StaticLayout : Layout
    {
        public StaticLayout(string source, TextPaint paint, int width, Alignment align, float spacingmult, float spacingadd, bool includepad) : base(source, paint, width) { }
        public StaticLayout(string source, Android.Graphics.Paint paint, int width, Alignment align, float spacingmult, float spacingadd, bool includepad) : base(source, paint, width) { }
        public StaticLayout(Java.Lang.ICharSequence source, TextPaint paint, int width, Alignment align, float spacingmult, float spacingadd, bool includepad) : base(source?.ToString(), paint, width) { }

        public partial class Builder : Java.Lang.Object
        {
            private readonly string text;
            private readonly TextPaint paint;
            private readonly int width;

            private Builder(string text, TextPaint paint, int width) { this.text = text; this.paint = paint; this.width = width; }

            public static Builder Obtain(string source, int start, int end, TextPaint paint, int width) => new Builder(source?.Substring(start, end - start), paint, width);
            public static Builder Obtain(Java.Lang.ICharSequence source, int start, int end, TextPaint paint, int width) => Obtain(source?.ToString(), start, end, paint, width);
            /// <summary>
            /// These setters ignore their values, and Build always uses AlignNormal with no line
            /// limit or ellipsis, unlike Android, which applies each setting.
            /// </summary>
            public Builder SetAlignment(Alignment alignment) => this;
            public Builder SetLineSpacing(float spacingAdd, float spacingMult) => this;
            public Builder SetIncludePad(bool includePad) => this;
            public Builder SetMaxLines(int maxLines) => this;
            public Builder SetEllipsize(TextUtils.TruncateAt ellipsize) => this;
            public Builder SetBreakStrategy(BreakStrategy breakStrategy) => this;
            public StaticLayout Build() => new StaticLayout(text, paint, width, Alignment.AlignNormal, 1f, 0f, true);
        }
    }
}

namespace AndroidX.Core.Hardware.Fingerprint
{
    /// <summary>The device has a fingerprint sensor with one finger enrolled (AndroidX.Biometric's prompt asks for it).</summary>
    public partial class FingerprintManagerCompat : Java.Lang.Object
    {
        public static FingerprintManagerCompat From(Context context) => new FingerprintManagerCompat();
        public bool IsHardwareDetected => true;
        public bool HasEnrolledFingerprints => true;
    }
}
